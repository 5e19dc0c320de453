// The MainMenu scene's settings, promo-code, profile, gift, VIP and achievement screens: what the
// generic filler cannot guess for them (tab lists, dropdown options, slider ranges, list-row prefabs,
// the inspector's nested display groups, avatar images with their effect, helmet preview prefabs).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void MenuDialogs(SceneFiller scene)
    {
        var t = scene.Table;

        // Settings: options as the scene's dropdowns list them (languages in Utils' order), slider ranges.
        t["SettingsController.LanguageDropdown"] = c => DialogOptions(c, "LanguageDropdown", "English", "Russian");
        t["SettingsController.DropdownChatRegion"] = c => DialogOptions(c, "DropdownChatRegion", "Europe", "Asia", "America");
        t["SettingsController.DropdownGraphicsQuality"] = c => DialogOptions(c, "DropdownGraphicsQuality", "Low", "Medium", "High");
        t["SettingsController.SliderAimingZoom"] = c => DialogRange(c, "SliderAimingZoom", 0.1f, 2f, false);
        t["SettingsController.SliderAimingNoZoom"] = c => DialogRange(c, "SliderAimingNoZoom", 0.1f, 2f, false);
        t["SettingsController.sliderMaxZoom"] = c => DialogRange(c, "sliderMaxZoom", 4, 12, true);
        var settings = scene.Controller<SettingsController>();
        DialogTabs(settings.gameObject, DialogTab(settings, "GameTab"), DialogTab(settings, "ControlsTab"), DialogTab(settings, "NotificationsTab"), DialogTab(settings, "AccountTab"));
        t["PromoCodeRewardsController.prefabReward"] = _ => DialogIconRow("PromoCodeReward");

        // Profile: stats, weapons (the weapons screen is the second tab's panel), battles and squads tabs.
        t["UserInfoController.Tabs"] = c =>
        {
            var weapons = scene.Controller<UserProfileWeaponsController>().gameObject;
            weapons.transform.SetParent(c.transform, false);
            return DialogTabs(c.gameObject, DialogTab(c, "StatsTab"), weapons, DialogTab(c, "BattlesTab"), DialogTab(c, "SquadsTab"));
        };
        t["UserInfoController.Avatar"] = c => DialogAvatar(c.gameObject, "Avatar");
        t["UserInfoController.ButtonFriendUnfriend"] = c => DialogButton(c.gameObject, "ButtonFriendUnfriend");
        // The join request's status and its accept and reject buttons stand in the request area.
        t["UserInfoController.RequestInviteStatusText"] = c => SceneFiller.Part(SceneFiller.Child(((UserInfoController)c).SquadRequestInviteArea, "RequestInviteStatusText"), typeof(Text));
        t["UserInfoController.ButtonInvite"] = c => DialogButton(((UserInfoController)c).SquadRequestInviteArea, "ButtonInvite");
        t["UserInfoController.ButtonRejectRequest"] = c => DialogButton(((UserInfoController)c).SquadRequestInviteArea, "ButtonRejectRequest");
        t["UserInfoController.SingleEventAwards"] = c => DialogGroup<UserInfoController.EventAwardsDisplay>(c, "SingleEventAwards");
        t["UserInfoController.SquadEventAwards"] = c => DialogGroup<UserInfoController.EventAwardsDisplay>(c, "SquadEventAwards");
        t["UserInfoController.PlayerBattleEntryPrefab"] = _ => scene.Prefab("PlayerBattleEntry", typeof(PlayerBattleEntry));
        t["UserInfoController.SquadHistoryEntryPrefab"] = _ => scene.Prefab("SquadHistoryEntry", typeof(SquadHistoryEntry));
        t["UserProfileWeaponsController.ButtonWeaponsList"] = c => DialogButton(c.gameObject, "ButtonWeaponsList");
        t["UserProfileWeaponsController.UserWeaponEntryPrefab"] = _ => scene.Prefab("UserWeaponEntry", typeof(UserProfileWeaponEntry));
        t["UserProfileWeaponsController.WeaponStats"] = c => DialogGroup<UserProfileWeaponsController.UserProfileWeaponStatsDisplay>(c, "WeaponStats");
        t["UserProfileWeaponsController.HelmetStats"] = c => DialogGroup<UserProfileWeaponsController.UserProfileHelmetStatsDisplay>(c, "HelmetStats");
        // (The gun previews the weapons tab shows are the armoury's, Scenes.Armoury.cs.)
        Resources.Register("Prefabs/HelmetPreviews/", (path, type) => Engine.MakePrefab(new GameObject(path, typeof(RectTransform))));
        t["RanksInfoController.RankInfoItemPrefab"] = _ => DialogIconRow("RankInfoItem");

        // Editing the profile: the avatar image and the avatar popup's tiles.
        t["EditProfileFormController.ImageAvatar"] = c => DialogAvatar(c.gameObject, "ImageAvatar");
        t["PopupSelectAvatar.PrefabIconEntry"] = _ =>
        {
            var go = new GameObject("SelectIconEntry", typeof(RectTransform));
            var entry = go.AddComponent<SelectIconEntry>();
            entry.ImageIcon = DialogAvatar(go, "ImageIcon");
            entry.ImageSelected = (Image)SceneFiller.Part(SceneFiller.Child(go, "ImageSelected"), typeof(Image));
            return Engine.MakePrefab(go);
        };
        t["PopupSelectAvatar.PrefabGoToAvatarShop"] = _ => scene.Prefab("GoToAvatarShop", typeof(GoToAvatarShop));

        // Achievements: the VIP tab first (own profile only), the achievements list second.
        t["AchievementsController.Tabs"] = c =>
        {
            var vip = scene.Controller<VipAwardsController>().gameObject;
            vip.transform.SetParent(c.transform, false);
            return DialogTabs(c.gameObject, vip, DialogTab(c, "AchievementsTab"));
        };
        t["AchievementsController.VipContentArea"] = _ => scene.Controller<VipAwardsController>().ContentArea;
        t["AchievementsController.AchievementEntryPrefab"] = _ => scene.Prefab("AchievementEntry", typeof(AchievementEntry));
        t["AchievementEntry.CurrentVipReward"] = c => DialogFilled(scene, SceneFiller.Child(c.gameObject, "CurrentVipReward").AddComponent<VipRewardDisplay>());
        t["AchievementEntry.NextVipReward"] = c => DialogFilled(scene, SceneFiller.Child(c.gameObject, "NextVipReward").AddComponent<VipRewardDisplay>());
        t["AchievementEntry.ButtonClaimReward"] = c => DialogImageButton(c.gameObject, "ButtonClaimReward");
        t["VipAwardsController.VipRewardEntryPrefab"] = _ => scene.Prefab("VipRewardEntry", typeof(VipRewardEntry));
        t["VipRewardEntry.VipStageCurrent"] = c => DialogGroup<VipStageDisplay>(c, "VipStageCurrent");
        t["VipRewardEntry.VipStageNext"] = c => DialogGroup<VipStageDisplay>(c, "VipStageNext");
        t["VipRewardEntry.ButtonClaimReward"] = c => DialogImageButton(c.gameObject, "ButtonClaimReward");
    }

    /// <summary>A component of a prefab's own (not the scene's one instance), filled like a scene object.</summary>
    static T DialogFilled<T>(SceneFiller scene, T component) where T : Component
    {
        scene.Fill(component);
        return component;
    }

    static GameObject DialogTab(Component owner, string name)
    {
        var panel = SceneFiller.Child(owner.gameObject, name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>A TabsController on its own child of the screen, one tab (a button with its image) per panel, in order.</summary>
    static TabsController DialogTabs(GameObject owner, params GameObject[] panels)
    {
        var tabs = SceneFiller.Child(owner, "Tabs").AddComponent<TabsController>();
        tabs.Tabs = new List<TabEntry>();
        foreach (var panel in panels)
            tabs.Tabs.Add(new TabEntry { TabName = panel.name, TabButton = DialogImageButton(tabs.gameObject, "Button" + panel.name), TabPanel = panel });
        return tabs;
    }

    static Button DialogImageButton(GameObject owner, string name)
    {
        var go = SceneFiller.Child(owner, name);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static Button DialogButton(GameObject owner, string name)
    {
        var button = DialogImageButton(owner, name);
        SceneFiller.Part(SceneFiller.Child(button.gameObject, "Text"), typeof(Text));
        return button;
    }

    static Image DialogAvatar(GameObject owner, string name)
    {
        var image = (Image)SceneFiller.Part(SceneFiller.Child(owner, name), typeof(Image));
        image.gameObject.AddComponent<UIEffectsController>();
        return image;
    }

    static Dropdown DialogOptions(Component owner, string name, params string[] options)
    {
        var dropdown = (Dropdown)SceneFiller.Part(SceneFiller.Child(owner.gameObject, name), typeof(Dropdown));
        foreach (var option in options) dropdown.options.Add(new Dropdown.OptionData { text = option });
        return dropdown;
    }

    static Slider DialogRange(Component owner, string name, float min, float max, bool whole)
    {
        var slider = (Slider)SceneFiller.Part(SceneFiller.Child(owner.gameObject, name), typeof(Slider));
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = whole;
        return slider;
    }

    /// <summary>A list-row prefab with an icon and a text (reward and rank rows).</summary>
    static GameObject DialogIconRow(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        SceneFiller.Part(SceneFiller.Child(go, "Icon"), typeof(Image));
        SceneFiller.Part(SceneFiller.Child(go, "Text"), typeof(Text));
        return Engine.MakePrefab(go);
    }

    /// <summary>An inspector group (a [Serializable] class of UI references): each UI field gets its own child of the owner, each sprite a placeholder.</summary>
    static T DialogGroup<T>(Component owner, string name) where T : new()
    {
        var group = new T();
        foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(group, SceneFiller.Child(owner.gameObject, name + "." + f.Name));
            else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(group, SceneFiller.Part(SceneFiller.Child(owner.gameObject, name + "." + f.Name), f.FieldType));
            else if (f.FieldType == typeof(Sprite)) f.SetValue(group, new Sprite { name = f.Name });
        }
        return group;
    }
}
