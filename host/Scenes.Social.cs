// The MainMenu scene's squad, chat, event, friends and ranking screens: their prefabs, tabs and controls.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A scene button as the scene files make them: with an Image (its colour and tab sprite) and a label.</summary>
    static Button SocialButton(GameObject parent, string name)
    {
        // The child gets its Image first, then a "Text" child for the label, and the Button last;
        // only the Button is returned, so callers that need the object use its gameObject.
        var go = SceneFiller.Child(parent, name);
        go.AddComponent<Image>();
        SceneFiller.Part(SceneFiller.Child(go, "Text"), typeof(Text));
        return go.AddComponent<Button>();
    }

    /// <summary>An avatar image carrying its effect holder (UIEffectsController), as the avatar images in the rows do.</summary>
    static Image SocialAvatar(GameObject parent, string name)
    {
        // Part hands back a Component, cast here to Image; the effect holder goes on the same
        // object, not on a child.
        var image = (Image)SceneFiller.Part(SceneFiller.Child(parent, name), typeof(Image));
        image.gameObject.AddComponent<UIEffectsController>();
        return image;
    }

    static Dropdown SocialDropdown(GameObject parent, string name, int options)
    {
        // The dropdown keeps any options it already has; this loop appends more.
        var dropdown = (Dropdown)SceneFiller.Part(SceneFiller.Child(parent, name), typeof(Dropdown));
        // Placeholder labels are numbered from zero: a count of 3 adds "Option 0", "Option 1" and
        // "Option 2".
        for (int i = 0; i < options; i++) dropdown.options.Add(new Dropdown.OptionData { text = "Option " + i });
        return dropdown;
    }

    static partial void SocialScreens(SceneFiller scene)
    {
        // Each key is "Type.field"; its function takes the component being filled and returns the
        // field's value.
        var t = scene.Table;

        // Squad screen: its own tab set (members, donations, upgrade, requests, settings); the action
        // tabs are the upgrade, requests and settings tab buttons (any member, officer, vice commander).
        TabsController squadTabs = null;
        // Captured by squadTabSet and read by the four squad tab entries below; they stay null
        // until one of those entries first runs.
        GameObject requestsTab = null, settingsTab = null;
        Button[] actionTabs = null;
        // Builds the whole squad tab set at once, because four different fields need pieces of it
        // and must see the same objects.
        Action<Component> squadTabSet = c =>
        {
            // Later calls return at once, so the buttons and panels are made a single time. The
            // component passed on later calls is ignored: everything hangs under the first one.
            if (squadTabs != null) return;
            var go = c.gameObject;
            // The order here matters: indexes 0, 1 and 2 are used below for the upgrade, requests
            // and settings tabs.
            actionTabs = new[] { SocialButton(go, "TabUpgrade"), SocialButton(go, "TabRequests"), SocialButton(go, "TabSettings") };
            // Only the upgrade tab's panel carries a controller; the requests and settings panels
            // are bare children.
            var upgrade = scene.Panel(c, "UpgradePanel", typeof(SquadUpgradeController));
            requestsTab = SceneFiller.Child(go, "RequestsPanel");
            settingsTab = SceneFiller.Child(go, "SettingsPanel");
            // squadTabs is set before its Tabs list is filled, so a call made during the build
            // would already return early.
            squadTabs = SceneFiller.Child(go, "Tabs").AddComponent<TabsController>();
            // List order is the tab order: members, donations, upgrade, requests, settings.
            squadTabs.Tabs = new System.Collections.Generic.List<TabEntry>
            {
                new TabEntry { TabName = "Squad/tab_members", TabButton = SocialButton(go, "TabMembers"), TabPanel = SceneFiller.Child(go, "MembersPanel") },
                new TabEntry { TabName = "Squad/tab_donations", TabButton = SocialButton(go, "TabDonations"), TabPanel = SceneFiller.Child(go, "DonationsPanel") },
                new TabEntry { TabName = "Squad/tab_upgrade", TabButton = actionTabs[0], TabPanel = upgrade },
                new TabEntry { TabName = "Squad/tab_requests", TabButton = actionTabs[1], TabPanel = requestsTab },
                new TabEntry { TabName = "Squad/tab_settings", TabButton = actionTabs[2], TabPanel = settingsTab },
            };
        };
        // Each of these entries runs squadTabSet before reading its value, so whichever field is
        // filled first, the captured objects are already in place.
        t["SquadInfoController.Tabs"] = c => { squadTabSet(c); return squadTabs; };
        t["SquadInfoController.TabRequests"] = c => { squadTabSet(c); return requestsTab; };
        t["SquadInfoController.TabSettings"] = c => { squadTabSet(c); return settingsTab; };
        t["SquadInfoController.SquadActionTabs"] = c => { squadTabSet(c); return actionTabs; };
        // The foreach variable is new on each pass, so each lambda keeps its own button name, e.g.
        // the ButtonLeave entry looks for a child named "ButtonLeave".
        foreach (var button in new[] { "ButtonJoin", "ButtonBattle", "ButtonLeave", "ButtonEdit" })
            t["SquadInfoController." + button] = c => SocialButton(c.gameObject, button);
        // One option per squad type, three in all, as in the edit and create forms below.
        t["SquadInfoController.DropdownSquadType"] = c => SocialDropdown(c.gameObject, "DropdownSquadType", 3);
        // Panel gives the GameObject, so GetComponent fetches the popup script it added; the type
        // and emblem pickers share this script and differ only in their child name.
        t["SquadInfoController.PopupSelectSquadType"] = c => scene.Panel(c, "PopupSelectSquadType", typeof(PopupSelectSquadSetting)).GetComponent<PopupSelectSquadSetting>();
        t["SquadInfoController.PopupSelectSquadEmblem"] = c => scene.Panel(c, "PopupSelectSquadEmblem", typeof(PopupSelectSquadSetting)).GetComponent<PopupSelectSquadSetting>();
        // Entry prefabs come from scene.Prefab with a name and the row's component type.
        t["SquadInfoController.MemberEntryPrefab"] = _ => scene.Prefab("SquadMemberEntry", typeof(SquadMemberEntry));
        t["SquadInfoController.RequestEntryPrefab"] = _ => scene.Prefab("SquadRequestEntry", typeof(SquadRequestEntry));
        t["SquadInfoController.SquadDonationEntryPrefab"] = _ => scene.Prefab("SquadDonationEntry", typeof(SquadDonationEntry));
        t["SquadInfoController.SquadDonationTotalEntryPrefab"] = _ => scene.Prefab("SquadDonationTotalEntry", typeof(SquadDonationTotalEntry));
        t["SquadInfoController.SquadMemberEditEntryPrefab"] = _ => scene.Prefab("SquadMemberEditEntry", typeof(SquadMemberEditEntry));
        t["SquadMemberEntry.Avatar"] = c => SocialAvatar(c.gameObject, "Avatar");
        t["SquadMemberEditEntry.Avatar"] = c => SocialAvatar(c.gameObject, "Avatar");
        // One option per squad rank (1 to 5).
        t["SquadMemberEditEntry.DropdownRank"] = c => SocialDropdown(c.gameObject, "DropdownRank", 5);
        t["SquadUpgradeController.SquadUpgradeLevelDescriptionPrefab"] = _ => scene.Prefab("SquadUpgradeLevelEntry", typeof(SquadUpgradeLevelEntry));
        t["EditSquadFormController.SquadTypeDropdown"] = c => SocialDropdown(c.gameObject, "SquadTypeDropdown", 3);
        t["EditSquadFormController.EditSquadEmblemEntryPrefab"] = _ => scene.Prefab("EditSquadEmblemEntry", typeof(EditSquadEmblemEntry));
        t["CreateSquadFormController.SquadTypeDropdown"] = c => SocialDropdown(c.gameObject, "SquadTypeDropdown", 3);
        t["FindJoinSquadMenuController.SquadEntryPrefab"] = _ => scene.Prefab("SquadEntryItem", typeof(SquadEntryItem));
        // This entry is the function ObjectOf returns, not a lambda written here.
        t["FindJoinSquadMenuController.SquadInfoPanel"] = scene.ObjectOf<SquadInfoController>();
        t["FindSquadController.SquadEntryPrefab"] = _ => scene.Prefab("SquadSearchEntry", typeof(SquadSearchEntryController));
        t["InvitationsPanelController.PrefabInvitation"] = _ => scene.Prefab("SquadInviteEntry", typeof(SquadInviteEntry));
        // The shared emblem and award pickers: one tile per emblem or award, then the emblem shop link.
        Func<Component, object> iconTile = _ =>
        {
            // This tile is built by hand rather than through scene.Prefab, so its ImageIcon and
            // ImageSelected fields are set here directly.
            var go = new GameObject("SelectIconEntry", typeof(RectTransform));
            var entry = go.AddComponent<SelectIconEntry>();
            entry.ImageIcon = (Image)SceneFiller.Part(SceneFiller.Child(go, "ImageIcon"), typeof(Image));
            entry.ImageSelected = (Image)SceneFiller.Part(SceneFiller.Child(go, "ImageSelected"), typeof(Image));
            // Each call builds a fresh GameObject, so the two picker keys that share this function
            // each get their own prefab.
            return Engine.MakePrefab(go);
        };
        // The icon and award pickers both use iconTile.
        t["PopupSelectSquadIcon.PrefabIconEntry"] = iconTile;
        t["PopupSelectSquadAward.PrefabIconEntry"] = iconTile;
        t["PopupSelectSquadIcon.PrefabGoToEmblemShop"] = _ => scene.Prefab("GoToEmblemShop", typeof(GoToEmblemShop));

        // Chat.
        t["ChatRoomController.TabGlobal"] = c => SocialButton(c.gameObject, "TabGlobal");
        t["ChatRoomController.TabSquad"] = c => SocialButton(c.gameObject, "TabSquad");
        t["ChatRoomController.MessageEntryPrefab"] = _ => scene.Prefab("ChatMessageEntry", typeof(ChatMessageEntry));
        t["SquadChatController.MessageEntryPrefab"] = _ => scene.Prefab("SquadChatMessageEntry", typeof(SquadChatMessageEntry));

        // Events.
        t["EventRankingsController.Avatar"] = c => SocialAvatar(c.gameObject, "Avatar");
        t["EventRankingsController.EventRankingUserItemPrefab"] = _ => scene.Prefab("EventRankingUserItem", typeof(EventRankingUserItem));
        t["EventRankingUserItem.ImageAvatar"] = c => SocialAvatar(c.gameObject, "ImageAvatar");
        t["SquadEventRankingsController.SquadEventRankingItemPrefab"] = _ => scene.Prefab("SquadEventRankingItem", typeof(SquadEventRankingItem));
        t["SquadEventRewardsController.ScoreRewardItemPrefab"] = _ => scene.Prefab("ScoreRewardItem", typeof(ScoreRewardItem));
        t["SquadEventRewardsController.RankingRewardItemPrefab"] = _ => scene.Prefab("RankingRewardItem", typeof(RankingRewardItem));
        t["PopupRankingRewardDetailsController.RewardsContainer"] = c => SceneFiller.Child(c.gameObject, "RewardsContainer");
        t["PopupRankingRewardDetailsController.RewardEntryPrefab"] = _ =>
        {
            // The reward entry is a plain object with no script: an "Icon" Image and a "Value"
            // Text child.
            var entry = new GameObject("RewardEntry", typeof(RectTransform));
            SceneFiller.Part(SceneFiller.Child(entry, "Icon"), typeof(Image));
            SceneFiller.Part(SceneFiller.Child(entry, "Value"), typeof(Text));
            return Engine.MakePrefab(entry);
        };

        // Friends and rankings.
        t["FriendsController.PrefabFriendEntry"] = _ => scene.Prefab("FriendEntry", typeof(FriendEntry));
        // Both ranking controllers use a prefab of the same name and component type.
        t["FriendRankingController.PersonalRankingEntryPrefab"] = _ => scene.Prefab("RankingPersonalEntryItem", typeof(RankingPersonalEntryItem));
        t["PersonalRankingController.PersonalRankingEntryPrefab"] = _ => scene.Prefab("RankingPersonalEntryItem", typeof(RankingPersonalEntryItem));

        // The screens no field names are placed with the menu: the event screens hold their rankings
        // and rewards tabs; friends, rankings, squad invitations and the older squad search are
        // panels of their own.
        t["MainMenuController.SquadInfo"] = _ =>
        {
            // The event rankings panel is placed under the event description controller, beside
            // the squad event's rankings and rewards panels.
            scene.Panel(scene.Controller<EventDescriptionController>(), "EventRankings", typeof(EventRankingsController));
            var squadEvent = scene.Controller<SquadEventDescriptionController>();
            scene.Panel(squadEvent, "SquadEventRankings", typeof(SquadEventRankingsController));
            scene.Panel(squadEvent, "SquadEventRewards", typeof(SquadEventRewardsController));
            // These controllers are created only for their objects; their results are dropped.
            scene.Controller<FriendsController>();
            scene.Controller<FriendRankingController>();
            scene.Controller<PersonalRankingController>();
            scene.Controller<InvitationsPanelController>();
            scene.Controller<FindSquadController>();
            // Only SquadInfoController becomes the field's value; all the creation above happens
            // as a side effect, when this field is filled.
            return scene.Controller<SquadInfoController>();
        };
    }
}
