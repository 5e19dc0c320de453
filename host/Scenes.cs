// The host's scene builders: each creates a scene's root objects with the game's components and fills
// their fields as the scene file would (SceneFiller), with a short table of what cannot be guessed.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject WithText(GameObject panel)
    {
        SceneFiller.Part(SceneFiller.Child(panel, "Text"), typeof(Text));
        return panel;
    }

    public static void Authorization()
    {
        var scene = new SceneFiller();
        scene.Shown.UnionWith(new[] { typeof(AuthorizationController), typeof(AuthorizationFormController) });
        scene.Table["AuthorizationController.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        scene.Table["AuthorizationController.bannedMessagePanel"] = c => WithText(scene.Panel(c, "BannedMessagePanel"));
        scene.Table["AuthorizationController.UpdateRequiredPanel"] = c => scene.Panel(c, "UpdateRequiredPanel", typeof(UpdateRequired));
        var form = scene.Controller<AuthorizationFormController>();
        var auth = form.authController;
        // One login panel and one pair of sign-up fields serve both scripts.
        auth.LoginPanel = form.LoginPanel;
        auth.Username = form.SignupUsernameInput;
        auth.Password = form.SignupPasswordInput;
        // The loading panel's animation loads the main menu when it has played.
        var loading = auth.LoadingPanel.AddComponent<AnimationEvent>();
        loading.Target = auth;
        loading.Method = nameof(AuthorizationController.LoadMainMenu);
    }

    /// <summary>The admin tool: the connector logs in to the "Administrator" zone; its button reloads the server's data files.</summary>
    public static void Administration()
    {
        var scene = new SceneFiller();
        scene.Shown.Add(typeof(AdministrationServerConnector));
        scene.Table["AdministrationServerConnector.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        scene.Controller<AdministrationServerConnector>();
    }

    /// <summary>The art the Resources folder holds under folders the game lists with LoadAll (named as the server data names it).</summary>
    static void RegisterIcons()
    {
        foreach (var name in new[] { "avatar_1", "avatar_2", "avatar_3" }) Resources.Register("Icons/Avatars/" + name, new Sprite { name = name });
        foreach (var name in new[] { "emblem_1", "emblem_2" }) Resources.Register("Icons/Emblems/" + name, new Sprite { name = name });
    }

    static System.Collections.Generic.List<Sprite> Sprites(string name, int count)
    {
        return new System.Collections.Generic.List<Sprite>(SceneFiller.Many(count, i => new Sprite { name = name + "_" + i }));
    }

    public static void MainMenu()
    {
        RegisterIcons();
        var scene = new SceneFiller();
        scene.Shown.UnionWith(new[] { typeof(MainMenuController), typeof(MainMenuSwitcher), typeof(MainMenuServerConnector), typeof(ComponentGetter),
            typeof(IconRepository), typeof(UIColors), typeof(Purchaser), typeof(MainMenuCharacterModel), typeof(MusicController), typeof(VolumeControl),
            typeof(AppNotifications), typeof(MainMenuPopupMessagesController), typeof(TouchControlModelRotator) });
        var t = scene.Table;
        foreach (var list in new[] { "FlagIcons", "RankIcons", "VipIcons", "EmblemIcons", "SquadLevelEmblemIcons" })
            t["IconRepository." + list] = _ => Sprites(list, 12);
        // The icon and colour holders start first, as the scene's script order has them.
        scene.Controller<IconRepository>();
        scene.Controller<UIColors>();
        scene.Controller<Purchaser>();
        scene.Controller<VolumeControl>();
        scene.Controller<AppNotifications>();
        // The menu music's ambient sound is switched off in the scene until MusicController turns it on.
        t["MusicController.musicSource"] = c =>
        {
            var music = SceneFiller.Child(c.gameObject, "Music").AddComponent<DarkTonic.MasterAudio.AmbientSound>();
            music.enabled = false;
            return music;
        };
        scene.Controller<MusicController>();
        t["MainMenuServerConnector.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        // The screens each panel of the menu carries.
        t["MainMenuSwitcher.playerCharacter3D"] = _ =>
        {
            var model = scene.Controller<MainMenuCharacterModel>().gameObject;
            scene.Add(SceneFiller.Child(model, "Rotator"), typeof(TouchControlModelRotator));
            return model;
        };
        t["MainMenuSwitcher.mainMenuPanel"] = c => scene.Panel(c, "MainMenuPanel", typeof(MainMenuPopupMessagesController));
        t["MainMenuSwitcher.achivementsPanel"] = scene.ObjectOf<AchievementsController>();
        t["MainMenuSwitcher.chatPanel"] = scene.ObjectOf<ChatRoomController>();
        t["MainMenuSwitcher.settingsPanel"] = scene.ObjectOf<SettingsController>();
        t["MainMenuSwitcher.eventPanels"] = _ => new System.Collections.Generic.List<GameObject> { scene.Controller<EventDescriptionController>().gameObject, scene.Controller<SquadEventDescriptionController>().gameObject };
        t["MainMenuSwitcher.duelGameRoomPanel"] = scene.ObjectOf<DuelDialogController>();
        t["MainMenuSwitcher.partyGameRoomPanel"] = scene.ObjectOf<PartyDialogController>();
        t["MainMenuSwitcher.profilePanel"] = scene.ObjectOf<UserInfoController>();
        t["MainMenuSwitcher.squadPanel"] = scene.ObjectOf<SquadInfoController>();
        t["MainMenuSwitcher.searchSquadPanel"] = scene.ObjectOf<FindJoinSquadMenuController>();
        t["MainMenuSwitcher.createSquadPanel"] = scene.ObjectOf<CreateSquadFormController>();
        t["MainMenuSwitcher.accessoriesPanel"] = scene.ObjectOf<PopupAccessoriesController>();
        t["MainMenuSwitcher.dailyMissionsPanel"] = scene.ObjectOf<DailyMissionsController>();
        t["MainMenuSwitcher.shopPanel"] = scene.ObjectOf<ShopController>();
        t["MainMenuSwitcher.upgradeWeaponPanel"] = scene.ObjectOf<ArmouryWeaponUpgradeController>();
        t["ComponentGetter.PopupSelectAvatar"] = scene.ObjectOf<PopupSelectAvatar>();
        t["ComponentGetter.PopupViewAdReward"] = scene.ObjectOf<AdRewardPopupController>();
        t["ComponentGetter.PanelUserProfile"] = scene.ObjectOf<UserInfoController>();
        t["ComponentGetter.PanelEditUserProfile"] = scene.ObjectOf<EditProfileFormController>();
        t["ComponentGetter.PanelRankInfo"] = scene.ObjectOf<RanksInfoController>();
        t["ComponentGetter.PanelNotifications"] = scene.ObjectOf<SystemMessagesPanelController>();
        t["ComponentGetter.PanelPromoCodeRewards"] = scene.ObjectOf<PromoCodeRewardsController>();
        t["MainMenuController.RankMessageDialog"] = c => scene.Panel(c, "RankMessageDialog", typeof(SimpleMessageDialog)).GetComponent<SimpleMessageDialog>();
        t["MainMenuController.LoadingPanel"] = c => scene.Panel(c, "LoadingPanel", typeof(LoadingScreenMapInfo));
        MenuScreens(scene);
        MenuDialogs(scene);
        RewardScreens(scene);
        ArmouryScreens(scene);
        SocialScreens(scene);
        GameRoomScreens(scene);
        scene.Controller<MainMenuController>();
        scene.Controller<ComponentGetter>();
        scene.Controller<MainMenuSwitcher>();
        // Dialogs that only the menu's buttons open (MainMenuSwitcher.OpenPanelWitoutClosingCurrent), hidden until then.
        scene.Controller<WheelOfFortuneDialogController>();
        scene.Controller<EnergyRechargeDialog>();
    }

    // Each group of menu screens adds its table entries and objects (Scenes.*.cs).
    static partial void MenuScreens(SceneFiller scene);
    static partial void MenuDialogs(SceneFiller scene);
    static partial void RewardScreens(SceneFiller scene);
    static partial void ArmouryScreens(SceneFiller scene);
    static partial void SocialScreens(SceneFiller scene);
    static partial void GameRoomScreens(SceneFiller scene);

    /// <summary>Registers a builder for each map scene (Scenes.Map.cs).</summary>
    public static void RegisterMaps() { MapScenes(); }

    static partial void MapScenes();
}
