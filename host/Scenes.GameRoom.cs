// The MainMenu scene's game-room screens: the duel and party rooms with their seats, the invite dialog,
// the map panel with its tiles, the received-invitation dialog, and the menu gun and charm models the
// rooms' 3D seats hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void GameRoomScreens(SceneFiller scene)
    {
        var t = scene.Table;

        // Seats, map displays and avatars are each their own object, not the scene's one instance of the type.
        Func<GameObject, string, Type, Component> own = (parent, name, type) =>
        {
            var part = SceneFiller.Child(parent, name).AddComponent(type);
            scene.Fill(part);
            return part;
        };
        // A seat's 3D model; its helmet is a plain mesh.
        Func<GameObject, MainMenuCharacterModel> model = parent =>
        {
            var m = SceneFiller.Child(parent, "UserModel").AddComponent<MainMenuCharacterModel>();
            m.MeshHelmet = SceneFiller.Child(m.gameObject, "MeshHelmet").AddComponent<MeshRenderer>();
            m.MeshHelmet.gameObject.AddComponent<MeshFilter>();
            scene.Fill(m);
            return m;
        };
        // A play button: its image is tinted and its text tells the energy state.
        Func<Component, Button> playButton = c =>
        {
            var go = WithText(SceneFiller.Child(c.gameObject, "ButtonPlay"));
            go.AddComponent<Image>();
            return (Button)SceneFiller.Part(go, typeof(Button));
        };
        Func<Component, string, GameObject> hiddenWithText = (c, name) =>
        {
            var go = WithText(SceneFiller.Child(c.gameObject, name));
            go.SetActive(false);
            return go;
        };

        t["GameRoomUserDisplay.Avatar"] = c =>
        {
            var image = SceneFiller.Part(SceneFiller.Child(c.gameObject, "Avatar"), typeof(Image));
            scene.Fill(image.gameObject.AddComponent<UIEffectsController>());
            return image;
        };
        t["GameRoomMapSelector.ButtonSelectMap"] = c => SceneFiller.Part(WithText(SceneFiller.Child(c.gameObject, "ButtonSelectMap")), typeof(Button));

        // Duel room: two seats with their stance animators.
        Func<Component, DuelDialogController.UserSlot> duelSeat = c =>
        {
            var seat = SceneFiller.Child(c.gameObject, "Seat");
            return new DuelDialogController.UserSlot
            {
                UserDisplay = (GameRoomUserDisplay)own(seat, "UserDisplay", typeof(GameRoomUserDisplay)),
                UserModel = model(seat),
                ModelAnimator = (Animator)SceneFiller.Part(SceneFiller.Child(seat, "Model"), typeof(Animator)),
                ButtonPlay = playButton(seat.transform),
                ButtonWaiting = (Button)SceneFiller.Part(SceneFiller.Child(seat, "ButtonWaiting"), typeof(Button)),
                ObjectReady = SceneFiller.Child(seat, "ObjectReady"),
            };
        };
        t["DuelDialogController.OwnerSlot"] = duelSeat;
        t["DuelDialogController.InvitedSlot"] = duelSeat;
        t["DuelDialogController.stanceAnimationControllers"] = _ => new List<RuntimeAnimatorController>
        {
            new RuntimeAnimatorController { name = "StanceA" }, new RuntimeAnimatorController { name = "StanceD" },
        };

        // Party room: four seats and the game type (party, team party).
        t["PartyDialogController.UserSlots"] = c => new List<GameRoomUserSlot>(SceneFiller.Many(4, i => (GameRoomUserSlot)own(c.gameObject, "Seat" + i, typeof(GameRoomUserSlot))));
        t["GameRoomUserSlot.InfoDisplay"] = c => own(c.gameObject, "InfoDisplay", typeof(GameRoomUserDisplay));
        t["GameRoomUserSlot.UserModel"] = c => model(c.gameObject);
        t["GameRoomUserSlot.ButtonPlay"] = playButton;
        t["PartyDialogController.GameTypeDropdown"] = c =>
        {
            var dropdown = (Dropdown)SceneFiller.Part(SceneFiller.Child(c.gameObject, "GameTypeDropdown"), typeof(Dropdown));
            dropdown.options.Add(new Dropdown.OptionData { text = "Party" });
            dropdown.options.Add(new Dropdown.OptionData { text = "Team party" });
            return dropdown;
        };

        foreach (var room in new[] { "DuelDialogController", "PartyDialogController" })
        {
            t[room + ".MapSelector"] = c => own(c.gameObject, "MapSelector", typeof(GameRoomMapSelector));
            t[room + ".ButtonInvite"] = c => SceneFiller.Child(c.gameObject, "ButtonInvite");
            t[room + ".ButtonTimeout"] = c => hiddenWithText(c, "ButtonTimeout");
            t[room + ".PanelInvitePlayerDialog"] = scene.ObjectOf<InvitePlayerDialogController>();
        }

        // Invite dialog: friends and squad tabs, one row per player.
        t["InvitePlayerDialogController.InvitePlayerEntryPrefab"] = _ => scene.Prefab("InvitePlayerEntry", typeof(InvitePlayerEntry));
        var invite = scene.Controller<InvitePlayerDialogController>();
        var tabs = SceneFiller.Child(invite.gameObject, "Tabs").AddComponent<TabsController>();
        tabs.Tabs = new List<TabEntry>();
        foreach (var view in new[] { invite.InviteablePlayersFriendsView, invite.InviteablePlayersSquadView })
        {
            var tabButton = SceneFiller.Child(tabs.gameObject, view.name + "Tab");
            tabButton.AddComponent<Image>();
            tabs.Tabs.Add(new TabEntry { TabButton = tabButton.AddComponent<Button>(), TabPanel = view.gameObject });
        }

        // Map panel: more tiles than the server has maps.
        t["ComponentGetter.PanelSelectMap"] = c =>
        {
            var panel = scene.Panel(c, "PanelSelectMap");
            for (int i = 0; i < 3; i++) own(panel, "Map" + i, typeof(GameRoomMapSelector));
            return panel;
        };

        // The menu gun a seat's model holds (the stance-D pose moves it) and the charm hung on it.
        var gun = scene.Prefab("Gun_MainMenu", typeof(MainMenuWeaponModel), typeof(GunCharmModel), typeof(GunCamouflageTexture));
        Resources.Register("Prefabs/Guns/MainMenu/", (path, type) => type == typeof(GameObject) ? gun : null);
        var charm = new GameObject("Charm_mesh");
        SceneFiller.Part(SceneFiller.Child(charm, "Mesh"), typeof(SkinnedMeshRenderer));
        charm = Engine.MakePrefab(charm);
        Resources.Register("Prefabs/Talismans/", (path, type) => type == typeof(GameObject) ? charm : null);
    }
}
