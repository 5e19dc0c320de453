// The main menu's reward screens: daily login rewards, daily missions and the completed-mission dialog,
// the wheel of fortune, energy recharge, the terms dialog and the subscription's daily diamonds.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A reward icon prefab: an Image with the amount in a child Text.</summary>
    static GameObject RewardIcon(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Image>();
        SceneFiller.Part(SceneFiller.Child(go, "Text"), typeof(Text));
        return Engine.MakePrefab(go);
    }

    static partial void RewardScreens(SceneFiller scene)
    {
        var t = scene.Table;
        foreach (var owner in new[] { "DailyMissionEntry", "DailyMissionCompletedDialog" })
        {
            foreach (var kind in new[] { "Money", "Diamonds", "Boosters" })
                t[owner + ".Reward" + kind + "Prefab"] = _ => RewardIcon("Reward" + kind);
            t[owner + ".RewardContainer"] = c => SceneFiller.Child(c.gameObject, "RewardContainer");
        }
        // The daily rewards dialog holds one entry per day of the server's login rewards (a week).
        t["MainMenuController.DailyRewardsDialog"] = _ =>
        {
            var dialog = scene.Controller<DailyRewardsController>();
            if (dialog.GetComponentsInChildren<DailyRewardEntry>(true).Length == 0)
                for (int day = 0; day < 7; day++) scene.Add(SceneFiller.Child(dialog.gameObject, "Day" + (day + 1)), typeof(DailyRewardEntry));
            return dialog;
        };
        t["DailyRewardsController.ButtonClaim"] = c => SceneFiller.Part(SceneFiller.Child(c.gameObject, "ButtonClaim"), typeof(Button)).gameObject;
        // The missions panel shows the profile's daily missions, one row each (three, as the battle screen's list).
        t["DailyMissionsController.DailyMissions"] = c => new List<DailyMissionEntry>(SceneFiller.Many(3,
            i => (DailyMissionEntry)scene.Add(SceneFiller.Child(c.gameObject, "Mission" + (i + 1)), typeof(DailyMissionEntry))));
        // The wheel: eight slots on a turning container, each filled with a reward icon.
        foreach (var kind in new[] { "Money", "Diamonds", "Boosters", "Accessory" })
            t["WheelOfFortuneDialogController.WheelReward" + kind + "Prefab"] = _ => RewardIcon("WheelReward" + kind);
        t["WheelOfFortuneDialogController.SlotsContainer"] = c => SceneFiller.Child(c.gameObject, "SlotsContainer");
        t["WheelOfFortuneDialogController.WheelSlotRewards"] = c => new List<GameObject>(SceneFiller.Many(8,
            i => SceneFiller.Child(((WheelOfFortuneDialogController)c).SlotsContainer, "Slot" + (i + 1))));
    }
}
