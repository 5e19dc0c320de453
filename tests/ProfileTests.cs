using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : EngineTest
{
    /// <summary>
    /// Transform.Find with a plain name searches only the screen's direct children, so each control
    /// name must be a child of the screen itself. A missing child makes Find return null, and the
    /// GetComponent call then throws.
    /// </summary>
    static T Control<T>(Component screen, string name) where T : Component { return screen.transform.Find(name).GetComponent<T>(); }

    /// <summary>
    /// Reads the dialog's text whether or not the dialog is shown. Tests that must know the dialog
    /// opened also check its active state.
    /// </summary>
    static string Message() { return Control<Text>(MainMenuController.Instance.SimpleMessageDialog, "messageText").text; }

    /// <summary>
    /// Counts every request with this command over the whole test, not just the last step. Tests
    /// therefore compare against a count taken earlier or against an exact total.
    /// </summary>
    static int Count(StandInServer server, string command) { return server.Requests.Count(r => r.Command == command); }

    /// <summary>The host data file's profile (getProfileInfo reply) with some keys changed.</summary>
    static ISFSObject Profile(string changes)
    {
        // Re-reads the data file on every call, so each reply starts from the unchanged stock
        // profile rather than from an earlier call's edits.
        var profile = JsonNode.Parse(File.ReadAllText(GameHost.DataFile))["replies"]["getProfileInfo"].AsObject();
        // Each key in changes replaces or adds that key and leaves the others as they are:
        // {"squad": 5} sets only squad. DeepClone is needed because a JsonNode can belong to only
        // one parent, so reusing the parsed node would throw. A JSON null stays null.
        foreach (var pair in JsonNode.Parse(changes).AsObject()) profile[pair.Key] = pair.Value?.DeepClone();
        return TestGame.Json(profile.ToJsonString());
    }

    /// <summary>The host's start with the server's profile changed first, run until the main menu is up.</summary>
    static StandInServer StartWithProfile(string changes)
    {
        var server = TestGame.Server();
        // Registered before the first scene loads, so the startup profile request already gets the
        // changed profile.
        server.Reply("getProfileInfo", Profile(changes));
        Google.GoogleSignIn.StandInAccount = GameHost.Account;
        SceneManager.LoadScene(GameHost.FirstScene);
        // Waits for the main menu scene and for its controller instance to exist; failing within
        // the limit fails the test.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 60));
        // Extra frames let the menu handle the profile reply; the received-gift test relies on its
        // dialog already being open after this.
        Engine.RunFrames(3);
        return server;
    }

    /// <summary>A getOtherUserInfo reply: a player in squad 7 "Wolves" with one battle, one past squad, two rifles and a helmet.</summary>
    static ISFSObject Player(int id, string name, string squadRequests = "[]")
    {
        // Uses a $$ raw string, so {{...}} are interpolations and single braces stay literal JSON.
        // The numbers feed the profile test's checks: 37 hits out of 120 shots is 30.8%, shown as
        // "30%". squadRequests is spliced in as raw JSON, so callers pass array text such as
        // [{"squadId": 5}].
        return TestGame.Json($$"""
            {"success": true, "id": {{id}}, "name": "{{name}}", "flagIcon": 2, "avatarIcon": 2, "level": 5, "vipStatus": 1, "rank": 3, "score": 1200,
             "battles": 40, "battlesTeam": 25, "battlesDuel": 15, "wins": 22, "winsTeam": 14, "winsDuel": 8,
             "goldCups": 1, "silverCups": 0, "bronzeCups": 2, "goldCupsSquad": 0, "silverCupsSquad": 1, "bronzeCupsSquad": 0,
             "kills": 150, "killsHeadshots": 40, "hitsTaken": 60, "deaths": 55, "shots": 120, "shotsHits": 37,
             "online": true, "lastLoggedOut": 0, "achievementsObtained": 3, "profileViews": 17,
             "squad": 7, "squadName": "Wolves", "squadEmblem": 2, "squadRank": 2,
             "weapons": [{{Rifle(1, false, 30)}}, {{Rifle(2, true, 45)}}],
             "equippedHelmet": {"id": 1, "hitsTaken": 4, "level": 2},
             "squadRequests": {{squadRequests}}, "squadInvites": [],
             "squadHistory": [{"squadId": 7, "squadName": "Wolves", "joinDate": 86400000, "leaveDate": 0, "squadRank": 2}],
             "playerBattles": [{"date": 86400000, "gameType": 1, "mapId": 1, "victory": true, "score": 300, "kills": 6, "deaths": 2}]}
            """);
    }

    /// <summary>
    /// Returns JSON text rather than an ISFSObject so it can be spliced into Player's weapons
    /// array. Only the rifle with active true is the equipped one; the weapons tab shows it first.
    /// </summary>
    static string Rifle(int id, bool active, int kills)
    {
        return $$"""
            {"weaponId": {{id}}, "active": {{(active ? "true" : "false")}}, "activeCharm": -1, "activeBullets": -1, "activeCamouflage": -1,
             "damage": 2, "fireRate": 1, "accuracy": 1, "zoom": 1, "clipSize": 1, "battles": 12, "wins": 5, "shots": 90, "shotsHits": 60,
             "kills": {{kills}}, "headshots": 8, "upgradeDeliveryInProgress": false, "deliveredUpgradeType": 0, "deliveredUpgradeDate": 0}
            """;
    }

    /// <summary>
    /// The reply is built from each request, so this one registration also answers the later
    /// refetches of the player. Id 1001 gets the name "Sniper", which the edit form shows as the
    /// user's own name; every other id gets "Hawk".
    /// </summary>
    static UserInfoController ShowProfile(StandInServer server, int id)
    {
        server.Reply("getOtherUserInfo", request => Player(request.GetInt("userId"), request.GetInt("userId") == 1001 ? "Sniper" : "Hawk"));
        MainMenuController.Instance.DisplayUserInfoPanel(id);
        // Two frames let the request go out and its reply fill the panel before the controller is
        // inspected.
        Engine.RunFrames(2);
        return TestGame.Scene<UserInfoController>();
    }

    /// <summary>
    /// Enumerating a Transform yields its direct children, so this maps one row per list entry. A
    /// row without a T component passes null to text.
    /// </summary>
    static string[] Rows<T>(Transform list, Func<T, string> text) where T : Component
    {
        return list.Cast<Transform>().Select(row => text(row.GetComponent<T>())).ToArray();
    }

    // J11: another player's profile shows the server's stats, cups, squad, squad history and battles.
    [Fact]
    public void ProfileShowsThePlayersStatsSquadAndBattles()
    {
        var server = TestGame.StartToMainMenu();
        // 2002 is someone else's profile, so the other-player layout with friend and gift actions
        // is expected.
        var profile = ShowProfile(server, 2002);

        Assert.Equal(2002, server.LastRequest("getOtherUserInfo").Params.GetInt("userId"));
        Assert.True(profile.gameObject.activeInHierarchy);
        Assert.True(profile.ContentArea.activeSelf);
        // The squad tag comes before the name in a color tag, built from squadName "Wolves" in the
        // Player reply.
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Hawk", profile.UserNameText.text);
        Assert.Equal("40", profile.BattlesTotalDisplay.text);
        Assert.Equal("30%", profile.AccuracyDisplay.text);
        Assert.Equal("3", profile.AchievementsDisplay.text);
        Assert.Equal("2", profile.SingleEventAwards.TextBronzeCupCount.text);
        Assert.Equal("Wolves", profile.SquadNameText.text);
        Assert.Equal("squad_rank_2", profile.SquadRankText.text);
        Assert.True(profile.OnlineText.gameObject.activeSelf);
        // The Player reply has a single squadHistory entry, so exactly one row is expected.
        Assert.Equal(new[] { "Wolves" }, Rows<SquadHistoryEntry>(profile.SquadHistoryScrollView.content, e => e.Name.text));
        var battle = profile.PlayerBattlesScrollView.content.GetChild(0).GetComponent<PlayerBattleEntry>();
        // The reply's mapId 1 and victory true come out as these key strings.
        Assert.Equal("Maps/harbor", battle.Map.text);
        Assert.Equal("Common Words/victory", battle.Result.text);
        Assert.Equal("6", battle.Kills.text);
        // Another player's profile offers the friend and gift actions, not editing.
        Assert.True(profile.OtherUserProfileActions.activeSelf);
        Assert.False(profile.ButtonEditProfile.gameObject.activeSelf);
        Assert.Equal("Profile/btn_add_friend", profile.ButtonFriendUnfriend.GetComponentInChildren<Text>().text);
    }

    // J11: the weapons tab lists the player's rifles with the equipped one and the helmet; the rank list shows the four tiers.
    [Fact]
    public void ProfileWeaponsTabAndRankListShowTheirEntries()
    {
        var server = TestGame.StartToMainMenu();
        var profile = ShowProfile(server, 2002);

        // Index 1 is the weapons tab; the frame after switching lets it lay out before it is read.
        profile.Tabs.SwitchToTabByIndex(1);
        Engine.RunFrame();
        var weapons = profile.WeaponsController;
        Assert.True(weapons.gameObject.activeInHierarchy);
        Assert.Equal(2, weapons.WeaponsScrollView.content.childCount);
        Assert.Equal("Rifles: 2", weapons.WeaponsCountDisplay.text);
        Assert.StartsWith("Items/Weapons/Marksman ", weapons.Name.text);
        // 45 is rifle 2's kill count, showing that the active rifle is displayed on opening even
        // though it is second in the reply.
        Assert.Equal("45", weapons.WeaponStats.TextKills.text);
        Assert.StartsWith("Items/Armor/helmet_1 ", weapons.HelmetStats.TextName.text);
        Assert.Equal("4", weapons.HelmetStats.TextHitsTaken.text);
        // Choosing the first rifle in the list shows its stats.
        weapons.WeaponsScrollView.content.GetChild(0).GetComponent<UserProfileWeaponEntry>().OnPointerClick(null);
        Assert.StartsWith("Items/Weapons/Hunter ", weapons.Name.text);
        Assert.Equal("30", weapons.WeaponStats.TextKills.text);

        profile.ViewRankInfo();
        Engine.RunFrames(2);
        var ranks = ComponentGetter.Instance.PanelRankInfo;
        Assert.True(ranks.activeInHierarchy);
        var newcomers = ranks.transform.Find("Newcomers");
        // Each rank tier is a named child holding ten entries; Newcomers starts at rank 10 and
        // Elite's tenth entry is rank 31.
        Assert.Equal(10, newcomers.childCount);
        Assert.Equal("user_rank_10", newcomers.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal("user_rank_31", ranks.transform.Find("Elite").GetChild(9).GetComponentInChildren<Text>().text);
    }

    // J11: a player the server does not find closes the profile and says so.
    [Fact]
    public void UnknownPlayerClosesTheProfileWithAMessage()
    {
        var server = TestGame.StartToMainMenu();
        // A reply with success false and no player data makes the panel close instead of filling.
        server.Reply("getOtherUserInfo", TestGame.Json("""{"success": false}"""));
        MainMenuController.Instance.DisplayUserInfoPanel(999);
        Engine.RunFrames(2);

        Assert.False(TestGame.Scene<UserInfoController>().gameObject.activeSelf);
        Assert.True(MainMenuSwitcher.Instance.mainMenuPanel.activeSelf);
        Assert.Equal("Errors/user_account_not_found", Message());
    }

    // J12: on another player's profile the user adds a friend and invites the player to the squad.
    [Fact]
    public void ProfileActionsAddAFriendAndInviteToTheSquad()
    {
        // The user leads squad 5 at rank 4, while Hawk is in squad 7 per the Player reply.
        var server = StartWithProfile("""{"squad": 5, "squadName": "Foxes", "squadRank": 4, "squadMembers": 3}""");
        var profile = ShowProfile(server, 2002);
        // Hawk is in a squad, so the invite is offered only to a squadless player.
        Assert.False(profile.ButtonInviteToSquad.gameObject.activeSelf);
        Assert.False(profile.SquadRequestInviteArea.activeSelf);
        server.Reply("changeFriendStatus", TestGame.Json("""{"success": true}"""));
        // Queued before the friend change so the profile refetch that follows returns friends
        // [2002], which flips the button to remove.
        server.Reply("getProfileInfo", Profile("""{"squad": 5, "squadName": "Foxes", "squadRank": 4, "squadMembers": 3, "friends": [2002]}"""));

        profile.OnChangeFriendStatus();
        Engine.RunFrames(3);
        var friend = server.LastRequest("changeFriendStatus").Params;
        Assert.Equal(2002, friend.GetInt("otherUserId"));
        Assert.True(friend.GetBool("isFriend"));
        Assert.Equal("Profile/msg_added_friend", Message());
        Assert.Equal("Profile/btn_remove_friend", profile.ButtonFriendUnfriend.GetComponentInChildren<Text>().text);
        MainMenuController.Instance.SimpleMessageDialog.Close();
        // A later profile update from the server does not repeat the message.
        server.Push("profileUpdate", null);
        Engine.RunFrames(3);
        Assert.False(MainMenuController.Instance.SimpleMessageDialog.gameObject.activeSelf);

        server.Reply("sendInvite", TestGame.Json("""{"success": true}"""));
        // A baseline count, because ShowProfile and any earlier refetches have already sent this
        // command.
        int views = Count(server, "getOtherUserInfo");
        profile.OnInvite();
        Engine.RunFrames(2);
        var invite = server.LastRequest("sendInvite").Params;
        Assert.Equal(5, invite.GetInt("squadId"));
        Assert.Equal(2002, invite.GetInt("userId"));
        Assert.Equal("Profile/msg_invite_sent", Message());
        // Exactly one more getOtherUserInfo shows that a sent invite refetches the player once.
        Assert.Equal(views + 1, Count(server, "getOtherUserInfo"));
    }

    // J12: a friend change the server refuses reports nothing and leaves the button as it was.
    [Fact]
    public void RefusedFriendChangeShowsNoSuccess()
    {
        // An empty change set keeps the stock profile, with no friends and no squad.
        var server = StartWithProfile("{}");
        var profile = ShowProfile(server, 2002);
        server.Reply("changeFriendStatus", TestGame.Json("""{"success": false}"""));

        profile.OnChangeFriendStatus();
        Engine.RunFrames(3);
        Assert.NotNull(server.LastRequest("changeFriendStatus"));
        Assert.False(MainMenuController.Instance.SimpleMessageDialog.gameObject.activeSelf);
        // The button text is unchanged, so a refused change leaves the friend state as it was.
        Assert.Equal("Profile/btn_add_friend", profile.ButtonFriendUnfriend.GetComponentInChildren<Text>().text);
    }

    // J12: a player who asked to join the user's squad: the invite accepts the request, or the request is rejected.
    [Fact]
    public void JoinRequestOnAProfileIsAcceptedOrRejected()
    {
        // Rank 5 here is the squad leader, who may answer join requests.
        var server = StartWithProfile("""{"squad": 5, "squadName": "Foxes", "squadRank": 5, "squadMembers": 3}""");
        // Hawk's pending request names squad 5, matching the user's squad, which turns the invite
        // button into accepting the request and shows the reject button.
        server.Reply("getOtherUserInfo", Player(2002, "Hawk", """[{"squadId": 5}]"""));
        MainMenuController.Instance.DisplayUserInfoPanel(2002);
        Engine.RunFrames(2);
        var profile = TestGame.Scene<UserInfoController>();
        Assert.True(profile.ButtonInvite.gameObject.activeInHierarchy && profile.ButtonRejectRequest.gameObject.activeInHierarchy);
        Assert.Equal("Main Menu/join_request_awaiting_approval", profile.RequestInviteStatusText.text);
        server.Reply("acceptJoinRequest", TestGame.Json("""{"success": true}"""));
        server.Reply("rejectJoinRequest", TestGame.Json("""{"success": true}"""));

        profile.OnInvite();
        Engine.RunFrames(2);
        Assert.Equal(2002, server.LastRequest("acceptJoinRequest").Params.GetInt("userId"));
        // Accepting goes through acceptJoinRequest only; no fresh invite is sent.
        Assert.Null(server.LastRequest("sendInvite"));
        profile.OnRejectRequest();
        Engine.RunFrames(2);
        Assert.Equal(5, server.LastRequest("rejectJoinRequest").Params.GetInt("squadId"));
        // Three fetches: the first display, one after the accept and one after the reject.
        Assert.Equal(3, Count(server, "getOtherUserInfo"));
    }

    // J12: a gift from the profile: the amount is kept within the last purchase, confirmed, sent, and the sent panel shows.
    [Fact]
    public void GiftFromAProfileIsConfirmedAndSent()
    {
        // The current time in Unix milliseconds, so the last purchase is dated now.
        long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        var server = StartWithProfile($$"""{"lastPurchasedMoneyAmount": 1000, "lastPurchasedMoneyDate": {{now}}}""");
        var profile = ShowProfile(server, 2002);
        server.Reply("giveGift", TestGame.Json("""{"success": true}"""));

        profile.OnGift();
        Engine.RunFrames(2);
        var gift = ComponentGetter.Instance.PanelGiveGift;
        Assert.True(gift.gameObject.activeInHierarchy);
        // The giftable amount equals the last purchase of 1000, and with no purchased rubies the
        // ruby limit is 0.
        Assert.Equal("1000", Control<Text>(gift, "textGiftableMoney").text);
        Assert.Equal("0", Control<Text>(gift, "textGiftableRubies").text);
        var money = Control<InputField>(gift, "inputGiftMoney");
        // More than the last purchase is cut back to it.
        money.text = "5000";
        // The check runs on demand here; 5000 is over the 1000 limit, so the field is set back to
        // 1000 and sending stays allowed.
        gift.CheckMoneyValue();
        Assert.Equal("1000", money.text);
        Assert.True(Control<Button>(gift, "buttonSend").interactable);

        // Send only opens the confirmation dialog; the request goes out after OnConfirm.
        gift.Send();
        var dialog = MainMenuController.Instance.ConfirmationDialog;
        Assert.Equal("Gift/msg_confirm", dialog.QuestionMessage.text);
        dialog.OnConfirm();
        Engine.RunFrames(2);
        var sent = server.LastRequest("giveGift").Params;
        Assert.Equal(2002, sent.GetInt("recepientId"));
        Assert.Equal(1000, sent.GetInt("money"));
        // The unchanged ruby field is sent as 0 along with the money.
        Assert.Equal(0, sent.GetInt("rubies"));
        Assert.False(gift.gameObject.activeSelf);
        Assert.True(ComponentGetter.Instance.PanelGiftSent.activeSelf);
    }

    // J12: a commander cannot leave a squad that still has members; a soldier leaves after confirming.
    [Fact]
    public void CommanderCannotLeaveASquadWithMembers()
    {
        var server = StartWithProfile("""{"squad": 5, "squadName": "Foxes", "squadRank": 5, "squadMembers": 3}""");
        // 1001 is the user's own profile, where leaving the squad is offered.
        var profile = ShowProfile(server, 1001);
        Assert.True(profile.ButtonLeave.gameObject.activeSelf);

        profile.OnLeaveSquad();
        // The refusal is shown at once, with no confirmation dialog and no request even after
        // frames run.
        Assert.Equal("Profile/msg_cannot_leave_squad", Message());
        Assert.False(MainMenuController.Instance.ConfirmationDialog.gameObject.activeSelf);
        Engine.RunFrames(2);
        Assert.Null(server.LastRequest("leaveSquad"));

        // Demoted to soldier (the server pushes a profile update), the user may leave after confirming.
        MainMenuController.Instance.SimpleMessageDialog.Close();
        // Queued before the push so the refetch it triggers shows the user at rank 2, which may
        // leave after confirming.
        server.Reply("getProfileInfo", Profile("""{"squad": 5, "squadName": "Foxes", "squadRank": 2, "squadMembers": 3}"""));
        server.Push("profileUpdate", null);
        Engine.RunFrames(3);
        server.Reply("leaveSquad", TestGame.Json("""{"success": true}"""));
        // The profile returned after leaving has no squad changes, so the stock profile is used
        // and the leave button hides.
        server.Reply("getProfileInfo", Profile("{}"));
        profile.OnLeaveSquad();
        Assert.Equal("Profile/msg_confirm_leave_squad", MainMenuController.Instance.ConfirmationDialog.QuestionMessage.text);
        MainMenuController.Instance.ConfirmationDialog.OnConfirm();
        Engine.RunFrames(4);
        Assert.NotNull(server.LastRequest("leaveSquad"));
        // The profile came back without the squad, so leaving is no longer offered.
        Assert.False(profile.ButtonLeave.gameObject.activeSelf);
    }

    static EditProfileFormController OpenEditForm(StandInServer server)
    {
        // Opens the own profile (1001), where the edit button is offered, and then the edit form.
        ShowProfile(server, 1001).OnEditProfile();
        Engine.RunFrames(2);
        return TestGame.Scene<EditProfileFormController>();
    }

    // J13: on the own profile the user picks an owned avatar and a new name, confirms, and the saved profile shows in the header.
    [Fact]
    public void EditProfileSavesANewNameAndAvatar()
    {
        var server = StartWithProfile("""{"avatars": [1, 2]}""");
        var form = OpenEditForm(server);
        Assert.True(form.gameObject.activeInHierarchy);
        Assert.Equal("Sniper", form.UsernameInput.text);
        // With nothing changed yet the save button is disabled.
        Assert.False(form.ButtonSave.interactable);

        form.SelectAvatar();
        var popup = ComponentGetter.Instance.PopupSelectAvatar.GetComponent<PopupSelectAvatar>();
        Assert.True(popup.gameObject.activeInHierarchy);
        var tiles = popup.ScrollIconList.content.GetComponentsInChildren<SelectIconEntry>();
        // Only the owned avatars 1 and 2 from the profile are listed as tiles, followed by a
        // separate link to the avatar shop.
        Assert.Equal(new[] { 1, 2 }, tiles.Select(tile => tile.ID));
        Assert.NotNull(popup.ScrollIconList.content.GetComponentInChildren<GoToAvatarShop>());
        // Clicking the second tile marks avatar 2 and Select applies it to the form's image.
        tiles[1].OnPointerClick(null);
        popup.Select();
        Assert.Equal("avatar_2", form.ImageAvatar.sprite.name);
        form.UsernameInput.text = "Eagle";
        // The test calls the update itself after changing the text, then expects a free save
        // because the profile has not used its rename yet.
        form.UpdateSaveButton();
        // The first rename is free.
        Assert.True(form.ButtonSave.interactable);
        Assert.False(form.ButtonSavePayDiamonds.gameObject.activeSelf);

        server.Reply("editProfile", TestGame.Json("""{"success": true}"""));
        // The refetched profile carries the new name and avatar, which the menu header then shows;
        // changedUsername true marks the free rename as used.
        server.Reply("getProfileInfo", Profile("""{"name": "Eagle", "avatarIcon": 2, "avatars": [1, 2], "changedUsername": true}"""));
        form.OnSave();
        Assert.Equal("Profile Edit/msg_confirm_save_changes", MainMenuController.Instance.ConfirmationDialog.QuestionMessage.text);
        MainMenuController.Instance.ConfirmationDialog.OnConfirm();
        Engine.RunFrames(4);
        var sent = server.LastRequest("editProfile").Params;
        Assert.Equal("Eagle", sent.GetUtfString("newUsername"));
        Assert.Equal(2, sent.GetInt("newAvatar"));
        Assert.Equal("Eagle", MainMenuController.Instance.UsernameText.text);
        Assert.Equal("avatar_2", MainMenuController.Instance.AvatarImage.sprite.name);
        Assert.False(form.gameObject.activeSelf);
    }

    // J13: a too short name cannot be saved; a second rename costs diamonds, and with too few the save says so and sends nothing.
    [Fact]
    public void PaidRenameWithTooFewDiamondsIsRefused()
    {
        // A name already changed once makes the next rename paid; 10 diamonds is below the cost of
        // 50 shown below.
        var server = StartWithProfile("""{"changedUsername": true, "diamonds": 10}""");
        var form = OpenEditForm(server);

        // A one-letter name keeps save disabled, then a valid name swaps in the paid save button.
        form.UsernameInput.text = "E";
        form.UpdateSaveButton();
        Assert.False(form.ButtonSave.interactable);
        form.UsernameInput.text = "Eagle";
        form.UpdateSaveButton();
        Assert.True(form.ButtonSavePayDiamonds.gameObject.activeSelf);
        Assert.False(form.ButtonSave.gameObject.activeSelf);
        Assert.Equal("50", form.TextSaveCost.text);

        form.OnSave();
        MainMenuController.Instance.ConfirmationDialog.OnConfirm();
        Engine.RunFrames(2);
        // The shortfall is caught on the client after confirming, so no editProfile request
        // reaches the server.
        Assert.Equal("Messages/not_enough_rubies", Message());
        Assert.Null(server.LastRequest("editProfile"));
    }

    // J14: gifts waiting in the profile are shown one by one on entering the menu, and the server is told to clear them.
    [Fact]
    public void ReceivedGiftsAreShownOneByOne()
    {
        // Two gifts: one with money only and one with rubies only, so each shows only its own
        // amount row.
        var server = StartWithProfile("""{"gifts": [{"giverName": "Hawk", "money": 300, "rubies": 0}, {"giverName": "Owl", "money": 0, "rubies": 5}]}""");
        var dialog = ComponentGetter.Instance.PanelReceiveGift;

        Assert.True(dialog.gameObject.activeInHierarchy);
        Assert.Equal("A gift from Hawk", Control<Text>(dialog, "textFrom").text);
        Assert.Equal("300", Control<Text>(dialog, "textMoneyAmount").text);
        Assert.False(dialog.transform.Find("giftRubies").gameObject.activeSelf);
        // clearGifts is sent once on showing the first gift, not once per gift.
        Assert.Equal(1, Count(server, "clearGifts"));
        // Receive moves to the next gift; after the last one it closes the dialog.
        dialog.Receive();
        Assert.Equal("5", Control<Text>(dialog, "textRubiesAmount").text);
        Assert.False(dialog.transform.Find("giftMoney").gameObject.activeSelf);
        dialog.Receive();
        Assert.False(dialog.gameObject.activeSelf);
    }

    /// <summary>
    /// Achievement 1 has reached stage 1 with no stage rewarded yet, so it is claimable;
    /// achievement 2 has progress but no reached stage.
    /// </summary>
    const string Achievements = """
        {"success": true, "achievements": [{"achievementId": 1, "curStage": 1, "rewardedStage": 0, "curProgress": 12},
                                           {"achievementId": 2, "curStage": 0, "rewardedStage": 0, "curProgress": 3}]}
        """;

    static AchievementsController ShowAchievements(StandInServer server, int userId)
    {
        // Registered before opening, so the list fills from this reply within the three frames
        // below.
        server.Reply("getAchievements", TestGame.Json(Achievements));
        ShowProfile(server, userId).ViewAchievements();
        Engine.RunFrames(3);
        return TestGame.Scene<AchievementsController>();
    }

    // J15: the own VIP tab shows the progress to the next status and the rewards, claimable first; a claim is sent and the list fetched again.
    [Fact]
    public void VipAwardsShowProgressAndClaimAReward()
    {
        // VIP 1 with progress 250 of the 500 needed for VIP 2 gives "250/500" and a bar filled to
        // 0.5.
        var server = StartWithProfile("""{"vipStatus": 1, "vipProgress": 250}""");
        server.Reply("getVipRewards", TestGame.Json("""{"vipRewards": {"bonusMoney": 2}}"""));
        server.Reply("claimVipReward", TestGame.Json("""{"success": true}"""));
        ShowAchievements(server, 1001);
        var vip = TestGame.Scene<VipAwardsController>();

        Assert.True(vip.gameObject.activeInHierarchy);
        Assert.Equal("250/500", vip.VipProgressDisplay.text);
        Assert.Equal(0.5f, vip.VipProgressBar.fillAmount);
        Assert.Equal("VIP 1", vip.CurrentVipStatus.text);
        Assert.Equal("VIP 2", vip.NextVipStatus.text);
        var rows = vip.VipAwardsScrollView.content.Cast<Transform>().Select(row => row.GetComponent<VipRewardEntry>()).ToArray();
        // Reward 7 (bonus money, 2 left to claim) is sorted before reward 1, which has nothing to
        // claim.
        Assert.Equal(new[] { 7, 1 }, rows.Select(row => row.RewardId));
        Assert.Equal("Vip Rewards/bonus_money", rows[0].Name.text);
        Assert.Equal("2", rows[0].RewardText.text);
        Assert.Equal("100%", rows[0].VipStageCurrent.TextVipStageValue.text);
        Assert.Equal("300%", rows[0].VipStageNext.TextVipStageValue.text);
        Assert.False(rows[1].ButtonClaimReward.gameObject.activeSelf);

        rows[0].Claim();
        Engine.RunFrames(3);
        Assert.Equal(7, server.LastRequest("claimVipReward").Params.GetInt("vipRewardId"));
        // Two fetches of the VIP rewards: the first display and the refresh after the claim.
        Assert.Equal(2, Count(server, "getVipRewards"));
    }

    // J15: a reward with nothing left to claim has its claim button disabled and is listed by id.
    [Fact]
    public void VipRewardWithNothingToClaimCannotBeClaimed()
    {
        var server = StartWithProfile("""{"vipStatus": 1, "vipProgress": 250}""");
        // With bonusMoney 0 nothing is claimable, so the rows fall back to id order, 1 then 7.
        server.Reply("getVipRewards", TestGame.Json("""{"vipRewards": {"bonusMoney": 0}}"""));
        ShowAchievements(server, 1001);
        var rows = TestGame.Scene<VipAwardsController>().VipAwardsScrollView.content.Cast<Transform>().Select(row => row.GetComponent<VipRewardEntry>()).ToArray();

        Assert.Equal(new[] { 1, 7 }, rows.Select(row => row.RewardId));
        Assert.False(rows[1].ButtonClaimReward.interactable);
        Assert.Equal("0", rows[1].RewardText.text);
    }

    // J16: the own achievements list shows progress with claimable stages first; a double tap claims once and the list is fetched again.
    [Fact]
    public void OwnAchievementsListProgressAndClaimOnce()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("getVipRewards", TestGame.Json("""{"vipRewards": {"bonusMoney": 0}}"""));
        server.Reply("claimAchievementReward", TestGame.Json("""{"success": true}"""));
        var list = ShowAchievements(server, 1001);

        Assert.Equal(1001, server.LastRequest("getAchievements").Params.GetInt("userId"));
        Assert.True(list.ContentArea.activeSelf);
        Assert.Equal("1/3", list.TextAchievementsUnlocked.text);
        var rows = list.AchievementsScrollView.content.Cast<Transform>().Select(row => row.GetComponent<AchievementEntry>()).ToArray();
        Assert.Equal(new[] { 1, 2 }, rows.Select(row => row.achievementId));
        Assert.Equal("<color=#ffcc00ff>Achievements/first_kills 1</color>", rows[0].Name.text);
        Assert.True(rows[0].CanClaim);
        Assert.Equal("200", rows[0].RewardText.text);
        Assert.Equal("<color=#88aabb>3</color>/5", rows[1].ProgressText.text);

        rows[0].Claim();
        // A second tap before the reply arrives must not send a second claim; the count below
        // checks that only one goes out.
        rows[0].Claim();
        Engine.RunFrames(3);
        Assert.Equal(1, Count(server, "claimAchievementReward"));
        Assert.Equal(1, server.LastRequest("claimAchievementReward").Params.GetInt("achievementId"));
        // Two getAchievements requests: the first display and the refetch after the claim.
        Assert.Equal(2, Count(server, "getAchievements"));
    }

    // J16: another player's achievements show their count and reached stages without a claim button, and no VIP tab.
    [Fact]
    public void OtherPlayersAchievementsCannotBeClaimed()
    {
        var server = TestGame.StartToMainMenu();
        var list = ShowAchievements(server, 2002);

        Assert.Equal(2002, server.LastRequest("getAchievements").Params.GetInt("userId"));
        Assert.Equal("3/3", list.TextAchievementsUnlocked.text);
        var first = list.AchievementsScrollView.content.GetChild(0).GetComponent<AchievementEntry>();
        Assert.False(first.CanClaim);
        Assert.Equal("10 / 10", first.ProgressText.text);
        // The first tab is the VIP tab, hidden on another player's achievements, and its rewards
        // are never requested.
        Assert.False(list.Tabs.Tabs[0].TabButton.gameObject.activeSelf);
        Assert.Null(server.LastRequest("getVipRewards"));
    }
}
