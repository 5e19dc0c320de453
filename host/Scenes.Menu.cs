// The main menu's own screens: the header and the dialogs MainMenuController shows, the system messages panel.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void MenuScreens(SceneFiller scene)
    {
        var t = scene.Table;
        // Each entry of the system messages list shows its message in a text.
        t["SystemMessagesPanelController.PrefabSystemMessage"] = _ => scene.Prefab("SystemMessage", typeof(Text));
        // The battle stats dialog's medals: a title, an icon and a description each.
        foreach (var medal in new[] { "MedalLeader", "MedalPunisher", "MedalSharpshooter", "MedalProfessional" })
            t["BattleStatsDialogController." + medal] = c =>
            {
                var go = SceneFiller.Child(c.gameObject, medal);
                return new Medal
                {
                    Title = (Text)SceneFiller.Part(SceneFiller.Child(go, "Title"), typeof(Text)),
                    Icon = (Image)SceneFiller.Part(SceneFiller.Child(go, "Icon"), typeof(Image)),
                    Description = (Text)SceneFiller.Part(SceneFiller.Child(go, "Description"), typeof(Text)),
                };
            };
        // The daily reward dialog's claim button (its reward list is the daily rewards' own, J17).
        t["DailyRewardsController.ButtonClaim"] = c => { var go = SceneFiller.Child(c.gameObject, "ButtonClaim"); go.AddComponent<Button>(); return go; };
        // The rank images carry their rank's name in a text.
        t["BattleStatsDialogController.CurRank"] = c => WithText(SceneFiller.Child(c.gameObject, "CurRank")).AddComponent<Image>();
        t["BattleStatsDialogController.NextRank"] = c => WithText(SceneFiller.Child(c.gameObject, "NextRank")).AddComponent<Image>();
        t["BattleStatsDialogController.ExtraRankReward"] = c => WithText(SceneFiller.Child(c.gameObject, "ExtraRankReward"));
        // The rank-up and level-up dialogs' reward slots: each an object named for its reward, holding its amount's text.
        foreach (var reward in new[] { "RewardWheelSpins", "RewardRubies", "RewardMoney", "RewardBoosters" })
            t["RankUpDialogController." + reward] = c => new RankUpDialogController.Reward { ObjectReward = RewardSlot(c, reward, out var value), TextValue = value };
        foreach (var reward in new[] { "RewardEnergy", "RewardRubies", "RewardMoney", "RewardOneShot", "RewardAdrenaline", "RewardTracker" })
            t["LevelUpDialogController." + reward] = c => new LevelUpDialogController.LevelUpReward { ObjectReward = RewardSlot(c, reward, out var value), TextValue = value };
    }

    static GameObject RewardSlot(Component dialog, string name, out Text value)
    {
        var slot = SceneFiller.Child(dialog.gameObject, name);
        value = (Text)SceneFiller.Part(SceneFiller.Child(slot, "Value"), typeof(Text));
        return slot;
    }
}
