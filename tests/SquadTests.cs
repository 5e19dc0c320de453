/*
 * Drives the main menu's squad screens against StandInServer: each test sets the replies a flow
 * needs, triggers the flow through the controllers' public methods, runs frames, and then checks
 * the requests sent and what the panels show. A reply set for a command answers it from then on,
 * so replies are set before the call that sends them. A flow that reloads the profile or the squad
 * therefore picks up whatever reply was last set. ReplyProfile, InWolves and Wolves build the
 * server data, OpenSquad opens the squad panel on squad 7, and the internal helpers can be reused
 * by other test classes.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SquadTests : EngineTest
{
    internal static MainMenuController Menu => MainMenuController.Instance;
    /// <summary>
    /// Passing true to GetComponentInChildren also finds the Text while the dialog is inactive, so
    /// this reads the last message even after the dialog closes.
    /// </summary>
    internal static string Message => Menu.SimpleMessageDialog.GetComponentInChildren<Text>(true).text;
    internal static ConfirmationDialog Confirmation => Menu.ConfirmationDialog;
    /// <summary>
    /// A single reply object that every flow expecting plain success reuses.
    /// </summary>
    static readonly ISFSObject Ok = TestGame.Json("{\"success\": true}");

    /// <summary>The host's getProfileInfo reply, changed for the test, as the server's answer from now on.</summary>
    internal static void ReplyProfile(StandInServer server, Action<ISFSObject> change)
    {
        // The host data file is read and parsed again on every call, and the change is applied to
        // that parsed reply before it is set.
        var profile = TestGame.Json(File.ReadAllText(GameHost.DataFile)).GetSFSObject("replies").GetSFSObject("getProfileInfo");
        change(profile);
        server.Reply("getProfileInfo", profile);
    }

    /// <summary>A profile in squad 7, "Wolves", with this squad rank.</summary>
    internal static void InWolves(ISFSObject profile, int squadRank)
    {
        // Squad 7 matches the id that Wolves replies with and that OpenSquad asks for; the tests
        // use rank 5 for a commander and rank 1 for a plain member.
        profile.PutInt("squad", 7);
        profile.PutInt("squadRank", squadRank);
        profile.PutUtfString("squadName", "Wolves");
        profile.PutInt("squadLevel", 1);
    }

    /// <summary>The menu up with the player in the Wolves at this squad rank (and any other profile change).</summary>
    internal static StandInServer StartAsMember(int squadRank, Action<ISFSObject> change = null)
    {
        var server = TestGame.StartToMainMenu();
        // The extra change runs after InWolves, so it can also override the squad fields; the
        // profile is then reloaded and given three frames to arrive.
        ReplyProfile(server, p => { InWolves(p, squadRank); change?.Invoke(p); });
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(3);
        return server;
    }

    static string Member(int id, string name, int squadRank, int weekly, int total)
    {
        // Only id 1003 is offline. For example, Member(1002, "Ghost", 5, 120, 900) gives {"id":
        // 1002, "isOnline": true, ..., "squadRank": 5, "weeklyScore": 120, "totalScore": 900}.
        return "{\"id\": " + id + ", \"isOnline\": " + (id != 1003 ? "true" : "false") + ", \"userRank\": 2, \"flagIcon\": 1, \"avatarIcon\": 1, \"name\": \"" + name +
            "\", \"squadRank\": " + squadRank + ", \"weeklyScore\": " + weekly + ", \"totalScore\": " + total + "}";
    }

    /// <summary>getSquadInfo for squad 7, "Wolves", level 1: Ghost (1002) and Hawk (1003, offline), the player (1001) first when
    /// playerRank is above 0; Hawk donated 500.</summary>
    internal static ISFSObject Wolves(int type = 1, int playerRank = 0, int ghostRank = 5, bool withHawk = true, string requests = "")
    {
        // The optional player and Hawk become null and are dropped by the Where before joining.
        // Type 1 is public, 2 moderated and 3 closed in the tests. membersOnline is 2 with the
        // player and 1 without, because Hawk is offline.
        var members = new[] { playerRank > 0 ? Member(1001, "Sniper", playerRank, 40, 100) : null, Member(1002, "Ghost", ghostRank, 120, 900), withHawk ? Member(1003, "Hawk", 1, 80, 300) : null };
        return TestGame.Json("{\"success\": true, \"id\": 7, \"name\": \"Wolves\", \"description\": \"We hunt\", \"squadType\": " + type +
            ", \"emblemIcon\": 2, \"displayedAward\": 0, \"goldCups\": 0, \"silverCups\": 0, \"bronzeCups\": 0, \"level\": 1, \"upgradeProgress\": 4000, \"membersOnline\": "
            + (playerRank > 0 ? 2 : 1) + ", \"squadMembers\": [" + string.Join(", ", members.Where(m => m != null)) + "], \"squadRequests\": [" + requests + "]" +
            ", \"squadDonations\": [{\"userId\": 1003, \"userName\": \"Hawk\", \"userRank\": 3, \"avatarId\": 2, \"amount\": 500, \"date\": 1700000000000}]" +
            ", \"squadDonationsTotal\": [{\"userId\": 1003, \"donatorRank\": 1, \"userName\": \"Hawk\", \"userRank\": 3, \"avatarId\": 2, \"amount\": 500}]}");
    }

    /// <summary>The menu's squad panel opened on squad 7, as a squad row or invite does, with this reply.</summary>
    internal static SquadInfoController OpenSquad(StandInServer server, ISFSObject reply)
    {
        // The reply is set before the panel asks for it; three frames let the request and reply go
        // through before the controller is read.
        server.Reply("getSquadInfo", reply);
        Menu.DisplaySquadInfoPanel(7);
        Engine.RunFrames(3);
        return TestGame.Scene<SquadInfoController>();
    }

    /// <summary>
    /// Returns the names of the active member rows in list order, so tests can check both content
    /// and order.
    /// </summary>
    static string[] Members(SquadInfoController squad) { return squad.MembersScrollView.content.GetComponentsInChildren<SquadMemberEntry>().Select(m => m.Name.text).ToArray(); }

    static string Label(Button button) { return button.GetComponentInChildren<Text>().text; }

    /// <summary>
    /// Counts every request sent with exactly this command; tests take a count before an action and
    /// compare it afterwards.
    /// </summary>
    static int Count(StandInServer server, string command) { return server.Requests.Count(r => r.Command == command); }

    // J31: the squad panel asks for the squad and shows its info, scores, members, online count, donations and Join.
    [Fact]
    public void SquadPanelShowsInfoMembersOnlineCountAndDonations()
    {
        var server = TestGame.StartToMainMenu();
        var squad = OpenSquad(server, Wolves());

        // Opening the panel sends getSquadInfo with the id passed to DisplaySquadInfoPanel.
        Assert.Equal(7, server.LastRequest("getSquadInfo").Params.GetInt("squadId"));
        Assert.True(squad.gameObject.activeInHierarchy);
        Assert.True(squad.ContentArea.activeSelf);
        Assert.Equal("Wolves", squad.SquadNameText.text);
        Assert.Equal("We hunt", squad.SquadDescriptionText.text);
        Assert.Equal("Squad/type_public", squad.SquadTypeText.text);
        Assert.Equal("emblem_2", squad.SquadEmblem.sprite.name);
        // 200 is Ghost's 120 plus Hawk's 80 weekly, and 1200 is their 900 plus 300 total.
        Assert.Equal("200", squad.WeeklyScoreDisplay.text);
        Assert.Equal("1200", squad.TotalScoreDisplay.text);
        Assert.Equal(new[] { "Ghost", "Hawk" }, Members(squad));
        // The first member row is Ghost, with the rank shown as a key built from rank 5.
        Assert.Equal("squad_rank_5", squad.MembersScrollView.content.GetComponentInChildren<SquadMemberEntry>().Rank.text);
        // Only Ghost is online, matching membersOnline 1 when the player is not a member.
        Assert.Equal("Common Words/online: 1", squad.SquadMembersOnlineCountText.text);
        // Two members out of 15 at level 1; the search list shows 10 for a level 0 squad.
        Assert.Equal("2/15", squad.SquadMemberCountText.text);
        var donation = squad.SquadDonationsScrollView.content.GetComponentInChildren<SquadDonationEntry>();
        Assert.Equal("Hawk", donation.UserName.text);
        Assert.Equal("500", donation.Amount.text);
        Assert.Equal("500", squad.SquadDonationsTotalScrollView.content.GetComponentInChildren<SquadDonationTotalEntry>().Amount.text);
        // A non-member gets Join and no action tabs.
        Assert.True(squad.ButtonJoin.gameObject.activeSelf);
        Assert.Equal("Main Menu/button_join_squad", Label(squad.ButtonJoin));
        Assert.False(squad.SquadActionTabs[0].gameObject.activeSelf);
    }

    // J31: a refused getSquadInfo leaves the squad panel's content hidden.
    [Fact]
    public void RefusedSquadInfoLeavesThePanelEmpty()
    {
        var server = TestGame.StartToMainMenu();
        var squad = OpenSquad(server, TestGame.Json("{\"success\": false}"));

        Assert.True(squad.gameObject.activeInHierarchy);
        // A refusal still opens the panel but leaves its content area hidden.
        Assert.False(squad.ContentArea.activeSelf);
    }

    // J32: the create form sends name, type and the picked emblem, steps back and reloads the profile into the header.
    [Fact]
    public void CreatingASquadSendsTheFormAndShowsTheSquadInTheHeader()
    {
        var server = TestGame.StartToMainMenu();
        // 1200 diamonds covers the 1000 cost, and emblem 2 is added so the picker offers it.
        SmartFoxConnection.LoggedInUser.Diamonds = 1200;
        SmartFoxConnection.LoggedInUser.Emblems.Add(2);
        server.Reply("createSquad", Ok);
        // The profile after creation shows rank 5 and 200 diamonds, which is 1200 minus the 1000
        // cost.
        ReplyProfile(server, p => { InWolves(p, 5); p.PutInt("diamonds", 200); });
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.createSquadPanel);
        var form = TestGame.Scene<CreateSquadFormController>();
        Assert.Equal("1000", form.TextCreateSquadCost.text);

        form.SquadNameInput.text = "Wolves";
        // Dropdown index 1 is sent as squadType 2, one above the index.
        form.SquadTypeDropdown.value = 1;
        form.SelectIcon();
        var picker = ComponentGetter.Instance.PopupSelectSquadIcon;
        Assert.True(picker.gameObject.activeSelf);
        // A null pointer event is enough to pick the entry with ID 2; Select then closes the
        // picker and shows the emblem on the form.
        picker.ScrollIconList.content.GetComponentsInChildren<SelectIconEntry>().Single(e => e.ID == 2).OnPointerClick(null);
        picker.Select();
        Assert.False(picker.gameObject.activeSelf);
        Assert.Equal("emblem_2", form.ImageSquadIcon.sprite.name);
        form.CreateSquad();
        // Four frames cover the createSquad reply, the step back to the main menu and the profile
        // reload into the header.
        Engine.RunFrames(4);

        var sent = server.LastRequest("createSquad").Params;
        Assert.Equal("Wolves", sent.GetUtfString("squadName"));
        Assert.Equal(2, sent.GetInt("squadType"));
        Assert.Equal(2, sent.GetInt("squadIcon"));
        Assert.False(switcher.createSquadPanel.activeSelf);
        Assert.True(switcher.mainMenuPanel.activeSelf);
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Sniper", Menu.UsernameText.text);
        Assert.Equal("200", Menu.DiamondsText.text);
    }

    // J32: too few diamonds stops creation with a message; a server refusal shows its localized reason.
    [Fact]
    public void CreatingASquadNeedsDiamondsAndShowsTheServersReason()
    {
        var server = TestGame.StartToMainMenu();
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.createSquadPanel);
        var form = TestGame.Scene<CreateSquadFormController>();
        form.SquadNameInput.text = "Wolves";

        // The default profile has fewer than 1000 diamonds, so the form stops before sending
        // anything.
        form.CreateSquad();
        Engine.RunFrames(2);
        Assert.Equal("Messages/not_enough_rubies", Message);
        Assert.Null(server.LastRequest("createSquad"));

        Menu.SimpleMessageDialog.Close();
        // Exactly 1000 passes the diamonds check, so this time the request reaches the server and
        // its refusal is tested.
        SmartFoxConnection.LoggedInUser.Diamonds = 1000;
        server.Reply("createSquad", TestGame.Json("{\"success\": false, \"errorMessage\": \"name_taken\"}"));
        form.CreateSquad();
        Engine.RunFrames(3);
        // The server's errorMessage is shown under the Squad/Creation/ key path, and the form
        // stays open.
        Assert.Equal("Squad/Creation/name_taken", Message);
        Assert.True(switcher.createSquadPanel.activeSelf);
    }

    // J33: joining a public squad asks first, sends joinSquad, reloads the profile and redraws the panel for a member.
    [Fact]
    public void JoiningAPublicSquadMakesThePlayerAMember()
    {
        var server = TestGame.StartToMainMenu();
        var squad = OpenSquad(server, Wolves());
        // Three replies are set before joining: the join itself, a profile with rank 1, and squad
        // info that now lists the player.
        server.Reply("joinSquad", Ok);
        ReplyProfile(server, p => InWolves(p, 1));
        server.Reply("getSquadInfo", Wolves(playerRank: 1));

        // A public squad asks for confirmation before anything is sent.
        squad.OnJoin();
        Assert.Equal("Squad/msg_confirm_join", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        // Six frames cover the join, the profile reload and the squad reload.
        Engine.RunFrames(6);

        Assert.Equal(7, server.LastRequest("joinSquad").Params.GetInt("squadId"));
        Assert.Equal(new[] { "Sniper", "Ghost", "Hawk" }, Members(squad));
        Assert.False(squad.ButtonJoin.gameObject.activeSelf);
        Assert.True(squad.ButtonBattle.gameObject.activeSelf);
        // At rank 1 the player sees the first action tab but not the third.
        Assert.True(squad.SquadActionTabs[0].gameObject.activeSelf);
        Assert.False(squad.SquadActionTabs[2].gameObject.activeSelf);
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Sniper", Menu.UsernameText.text);
    }

    // J33: a moderated squad gets a join request, a message, and then the awaiting-approval label.
    [Fact]
    public void JoiningAModeratedSquadSendsARequest()
    {
        var server = TestGame.StartToMainMenu();
        // Type 2 sends a join request without a confirmation, as OnJoin is followed directly by
        // frames.
        var squad = OpenSquad(server, Wolves(type: 2));
        server.Reply("requestJoinSquad", Ok);
        // The reloaded profile lists a pending request for squad 7, which turns the Join label
        // into awaiting approval.
        ReplyProfile(server, p => p.PutSFSArray("squadRequests", TestGame.Json("{\"r\": [{\"squadId\": 7}]}").GetSFSArray("r")));

        squad.OnJoin();
        Engine.RunFrames(6);

        Assert.Equal(7, server.LastRequest("requestJoinSquad").Params.GetInt("squadId"));
        Assert.Equal("Squad/msg_request_sent", Message);
        Assert.Equal("Main Menu/join_request_awaiting_approval", Label(squad.ButtonJoin));
        // A second press while the request is pending sends nothing more, so the count stays at 1.
        squad.OnJoin();
        Engine.RunFrames(2);
        Assert.Equal(1, Count(server, "requestJoinSquad"));
    }

    // J33: with an invite pending, even a closed squad's page offers Join as accept-invite; it asks, then sends acceptInvite.
    [Fact]
    public void APendingInviteIsAcceptedFromTheSquadsPage()
    {
        var server = TestGame.StartToMainMenu();
        // The invite is loaded into the profile before the panel opens, so even type 3 offers
        // Join, labelled as accepting the invite.
        ReplyProfile(server, p => p.PutSFSArray("squadInvites", TestGame.Json("{\"i\": [{\"squadId\": 7, \"userId\": 1002, \"emblemId\": 2, \"squadName\": \"Wolves\", \"squadScore\": 1200}]}").GetSFSArray("i")));
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(3);
        var squad = OpenSquad(server, Wolves(type: 3));
        Assert.True(squad.ButtonJoin.gameObject.activeSelf);
        Assert.Equal("Squad/btn_accept_invite", Label(squad.ButtonJoin));
        server.Reply("acceptInvite", Ok);
        ReplyProfile(server, p => InWolves(p, 1));
        server.Reply("getSquadInfo", Wolves(type: 3, playerRank: 1));

        squad.OnJoin();
        Assert.Equal("Squad/msg_confirm_join", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(6);

        Assert.Equal(7, server.LastRequest("acceptInvite").Params.GetInt("squadId"));
        Assert.True(squad.ButtonBattle.gameObject.activeSelf);
    }

    // J33: a member leaves after confirming; the profile reload and redraw offer Join again.
    [Fact]
    public void LeavingTheSquadAsksThenOffersJoinAgain()
    {
        var server = StartAsMember(1);
        var squad = OpenSquad(server, Wolves(playerRank: 1));
        Assert.True(squad.ButtonLeave.gameObject.activeSelf);
        server.Reply("leaveSquad", Ok);
        // An unchanged host profile has no squad, so after the reload the player's squad is 0 and
        // the name has no tag.
        ReplyProfile(server, p => { });
        server.Reply("getSquadInfo", Wolves());

        squad.OnLeave();
        // This question is compared as literal text rather than as a localization key.
        Assert.Equal("Вы уверены, что хотите покинуть отряд?", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(6);

        Assert.NotNull(server.LastRequest("leaveSquad"));
        Assert.Equal(0, SmartFoxConnection.LoggedInUser.Squad);
        Assert.Equal(new[] { "Ghost", "Hawk" }, Members(squad));
        Assert.True(squad.ButtonJoin.gameObject.activeSelf);
        Assert.False(squad.ButtonLeave.gameObject.activeSelf);
        Assert.Equal("Sniper", Menu.UsernameText.text);
    }

    // J33: a commander cannot leave while others remain: a message, and nothing is sent.
    [Fact]
    public void CommanderWithMembersCannotLeave()
    {
        var server = StartAsMember(5);
        // The player is the commander at rank 5 with Ghost at rank 1, so others remain in the
        // squad.
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1));

        squad.OnLeave();
        Engine.RunFrames(2);

        // The message is checked by its literal opening text; no confirmation opens and leaveSquad
        // is never sent.
        Assert.StartsWith("Как командир отряда, вы не можете его покидать", Message);
        Assert.False(Confirmation.gameObject.activeSelf);
        Assert.Null(server.LastRequest("leaveSquad"));
    }

    // J33: the invitations panel lists the profile's invites and marks them seen; decline and accept go to the server.
    [Fact]
    public void InvitationsPanelListsInvitesThenDeclinesAndAccepts()
    {
        var server = TestGame.StartToMainMenu();
        // Wraps a JSON list in an object so that GetSFSArray can return it as an ISFSArray.
        Func<string, ISFSArray> invites = json => TestGame.Json("{\"i\": [" + json + "]}").GetSFSArray("i");
        const string wolves = "{\"squadId\": 7, \"userId\": 1002, \"emblemId\": 2, \"squadName\": \"Wolves\", \"squadScore\": 1200}";
        const string owls = "{\"squadId\": 8, \"userId\": 1005, \"emblemId\": 1, \"squadName\": \"Owls\", \"squadScore\": 50}";
        // newSquadInvites lights the notifications marker after the reload.
        ReplyProfile(server, p => { p.PutBool("newSquadInvites", true); p.PutSFSArray("squadInvites", invites(wolves + ", " + owls)); });
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(3);
        Assert.True(Menu.NotificationsMarker.activeSelf);

        var panel = TestGame.Scene<InvitationsPanelController>();
        // Activating the panel lists the invites, clears the marker and sends checkSquadInvites.
        panel.gameObject.SetActive(true);
        // Rows are looked up again on each call because the list is redrawn after each action.
        Func<SquadInviteEntry[]> rows = () => panel.ScrollRectInvitations.content.GetComponentsInChildren<SquadInviteEntry>();
        Assert.Equal(new[] { "Wolves", "Owls" }, rows().Select(r => r.TextName.text));
        Assert.Equal("1200", rows()[0].TextScore.text);
        Assert.False(Menu.NotificationsMarker.activeSelf);
        Assert.NotNull(server.LastRequest("checkSquadInvites"));

        server.Reply("declineSquadInvitation", Ok);
        // After declining, the reloaded profile holds only the Wolves invite, so one row remains.
        ReplyProfile(server, p => p.PutSFSArray("squadInvites", invites(wolves)));
        // Row 1 is Owls, so squad 8 is declined.
        rows()[1].Decline();
        Engine.RunFrames(4);
        Assert.Equal(8, server.LastRequest("declineSquadInvitation").Params.GetInt("squadId"));
        Assert.Equal(new[] { "Wolves" }, rows().Select(r => r.TextName.text));

        server.Reply("acceptInvite", Ok);
        ReplyProfile(server, p => InWolves(p, 1));
        // Accepting asks for confirmation first; afterwards the list is empty and the header shows
        // the squad tag.
        rows()[0].Accept();
        Assert.Equal("Squad/msg_confirm_join", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(4);
        Assert.Equal(7, server.LastRequest("acceptInvite").Params.GetInt("squadId"));
        Assert.Empty(rows());
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Sniper", Menu.UsernameText.text);
    }

    // J33: a commander sees the join requests; accepting and rejecting send the applicant and refresh the squad.
    [Fact]
    public void CommanderAcceptsAndRejectsJoinRequests()
    {
        var server = StartAsMember(5);
        // Join requests use their own field names (userId, username, flagId, score), unlike member
        // entries.
        const string requests = "{\"userId\": 1004, \"isOnline\": true, \"userRank\": 1, \"flagId\": 3, \"avatarId\": 1, \"username\": \"Rookie\", \"score\": 10}, " +
            "{\"userId\": 1005, \"isOnline\": false, \"userRank\": 2, \"flagId\": 1, \"avatarId\": 1, \"username\": \"Lurker\", \"score\": 0}";
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1, requests: requests));
        Assert.True(squad.RequestsContentArea.activeSelf);
        // A commander sees the request list, and the commanders-only notice stays hidden.
        Assert.False(squad.RequestsCommandersOnly.gameObject.activeSelf);
        var rows = squad.RequestsScrollView.content.GetComponentsInChildren<SquadRequestEntry>();
        Assert.Equal(new[] { "Rookie", "Lurker" }, rows.Select(r => r.Name.text));
        // flagId 3 is shown with the sprite FlagIcons_2, one below the id.
        Assert.Equal("FlagIcons_2", rows[0].Flag.sprite.name);
        server.Reply("acceptJoinRequest", Ok);
        server.Reply("rejectJoinRequest", Ok);
        // The refreshed squad info has no requests, so both rows go away once the replies arrive.
        server.Reply("getSquadInfo", Wolves(playerRank: 5, ghostRank: 1));

        // Both actions are started before any frame runs, and each is checked against its own
        // command.
        rows[0].Accept();
        rows[1].Decline();
        Engine.RunFrames(4);

        var accepted = server.LastRequest("acceptJoinRequest").Params;
        Assert.Equal(7, accepted.GetInt("squadId"));
        Assert.Equal(1004, accepted.GetInt("userId"));
        Assert.Equal(1005, server.LastRequest("rejectJoinRequest").Params.GetInt("userId"));
        Assert.Empty(squad.RequestsScrollView.content.GetComponentsInChildren<SquadRequestEntry>());
    }

    // J34: a commander changes a member's rank and kicks a member, each after a confirmation, and the list refreshes.
    [Fact]
    public void CommanderChangesARankAndKicksAMember()
    {
        var server = StartAsMember(5);
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1));
        var rows = squad.SquadMembersEditScrollView.content.GetComponentsInChildren<SquadMemberEditEntry>();
        Assert.Equal(new[] { "Sniper", "Ghost", "Hawk" }, rows.Select(r => r.Name.text));
        // The player's own row, listed first, can neither be re-ranked nor kicked.
        Assert.False(rows[0].DropdownRank.interactable);
        Assert.False(rows[0].ButtonKick.gameObject.activeSelf);
        Assert.True(rows[1].DropdownRank.interactable);
        server.Reply("changeSquadMemberRank", Ok);
        server.Reply("kickSquadMember", Ok);

        // Setting dropdown index 2 raises the confirmation, and rank 3 (index plus one) is sent
        // for Ghost's id.
        rows[1].DropdownRank.value = 2;
        Assert.Equal("Squad/msg_confirm_change_rank", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(3);
        var changed = server.LastRequest("changeSquadMemberRank").Params;
        Assert.Equal(1002, changed.GetInt("userId"));
        Assert.Equal(3, changed.GetInt("rank"));

        // The next squad info has Ghost at rank 3 and no Hawk, which the list shows after the
        // kick.
        server.Reply("getSquadInfo", Wolves(playerRank: 5, ghostRank: 3, withHawk: false));
        // The kick is started through the button's onClick on Hawk's row (index 2), and it is
        // confirmed before being sent.
        rows[2].ButtonKick.onClick.Invoke();
        Assert.Equal("Squad/msg_confirm_delete", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(4);
        Assert.Equal(1003, server.LastRequest("kickSquadMember").Params.GetInt("userId"));
        Assert.Equal(new[] { "Sniper", "Ghost" }, Members(squad));
        Assert.Equal("squad_rank_3", squad.MembersScrollView.content.GetComponentsInChildren<SquadMemberEntry>()[1].Rank.text);
    }

    // J34: handing over command takes two confirmations, then reloads the profile.
    [Fact]
    public void PromotingToCommanderAsksTwice()
    {
        var server = StartAsMember(5);
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1));
        server.Reply("changeSquadMemberRank", Ok);
        // Takes a baseline count so that the check below proves exactly one profile reload.
        var reloads = Count(server, "getProfileInfo");

        // Index 4 means rank 5, the commander rank; the first confirmation only leads to a second
        // question and sends nothing.
        squad.SquadMembersEditScrollView.content.GetComponentsInChildren<SquadMemberEditEntry>()[1].DropdownRank.value = 4;
        Confirmation.OnConfirm();
        Assert.Equal("Squad/msg_confirm_change_rank_commander", Confirmation.QuestionMessage.text);
        Assert.Null(server.LastRequest("changeSquadMemberRank"));
        Confirmation.OnConfirm();
        Engine.RunFrames(4);

        Assert.Equal(5, server.LastRequest("changeSquadMemberRank").Params.GetInt("rank"));
        Assert.Equal(reloads + 1, Count(server, "getProfileInfo"));
    }

    // J34: the settings tab's description and emblem edits send the rest unchanged; the edit form saves name,
    // emblem and type after a confirmation, then shows the squad again.
    [Fact]
    public void EditingTheSquadSendsTheNewSettings()
    {
        var server = StartAsMember(5);
        SmartFoxConnection.LoggedInUser.Emblems.Add(2);
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1));
        server.Reply("editSquad", Ok);

        // The inline description edit also sends the current name and type, Wolves and 1,
        // unchanged.
        squad.InputSquadDescription.text = "We hunt at night";
        squad.EditSquadDescription();
        Engine.RunFrames(3);
        var inline = server.LastRequest("editSquad").Params;
        Assert.Equal("We hunt at night", inline.GetUtfString("newDescription"));
        Assert.Equal("Wolves", inline.GetUtfString("newName"));
        Assert.Equal(1, inline.GetInt("squadType"));
        squad.EditSquadEmblem();
        var picker = ComponentGetter.Instance.PopupSelectSquadIcon;
        Assert.True(picker.gameObject.activeSelf);
        // Picking emblem 1 in the picker and pressing Select sends newEmblem 1 and closes the
        // picker.
        picker.ScrollIconList.content.GetComponentsInChildren<SelectIconEntry>().Single(e => e.ID == 1).OnPointerClick(null);
        picker.Select();
        Engine.RunFrames(3);
        Assert.False(picker.gameObject.activeSelf);
        Assert.Equal(1, server.LastRequest("editSquad").Params.GetInt("newEmblem"));

        Assert.True(squad.ButtonEdit.gameObject.activeSelf);
        // The edit form opens prefilled with the name, and its second emblem entry starts
        // selected.
        squad.OnEdit();
        var form = TestGame.Scene<EditSquadFormController>();
        Assert.True(form.gameObject.activeSelf);
        Assert.False(form.Disabled.activeSelf);
        Assert.Equal("Wolves", form.SquadName.text);
        var emblems = form.EmblemScrollView.content.GetComponentsInChildren<EditSquadEmblemEntry>();
        Assert.True(emblems[1].SelectedImage.activeSelf);
        form.SquadName.text = "Wolfpack";
        // Picking the first entry sends emblem 1; dropdown index 1 is sent as squadType 2.
        emblems[0].OnPointerClick(null);
        form.SquadTypeDropdown.value = 1;
        // Recomputes the save button's state after the edits; it must be interactable before
        // saving.
        form.UpdateSaveButton();
        Assert.True(form.ButtonSave.interactable);
        server.Reply("getSquadInfo", Wolves(playerRank: 5, ghostRank: 1));
        form.OnSave();
        // The save confirmation is compared as literal text, not as a key.
        Assert.Equal("Вы уверены, что хотите внести изменения в свой отряд?", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        // Six frames cover the save and the squad reload, after which the squad panel and its
        // content are shown again.
        Engine.RunFrames(6);

        var saved = server.LastRequest("editSquad").Params;
        Assert.Equal(7, saved.GetInt("squadId"));
        Assert.Equal("Wolfpack", saved.GetUtfString("newName"));
        Assert.Equal(1, saved.GetInt("newEmblem"));
        Assert.Equal(2, saved.GetInt("squadType"));
        Assert.True(squad.gameObject.activeSelf);
        Assert.True(squad.ContentArea.activeSelf);
    }

    // J34: an empty name is never sent; a refused save shows the server's message.
    [Fact]
    public void EditingTheSquadRefusesAnEmptyNameAndShowsServerErrors()
    {
        var server = StartAsMember(5);
        var squad = OpenSquad(server, Wolves(playerRank: 5, ghostRank: 1));
        squad.OnEdit();
        var form = TestGame.Scene<EditSquadFormController>();

        // The inline name field is found by its object name; passing true includes inactive
        // children.
        var nameInput = squad.GetComponentsInChildren<InputField>(true).Single(i => i.name == "inputSquadName");
        nameInput.text = "";
        // An empty name stops the edit, and no editSquad request is sent.
        squad.EditSquadName();
        Engine.RunFrames(2);
        Assert.Null(server.LastRequest("editSquad"));

        server.Reply("editSquad", TestGame.Json("{\"success\": false, \"errorMessage\": \"Name taken\"}"));
        form.SquadName.text = "Owls";
        form.OnSave();
        Confirmation.OnConfirm();
        Engine.RunFrames(3);
        // The refused save shows the server's errorMessage verbatim, without the key path that
        // creation adds.
        Assert.Equal("Name taken", Message);
    }

    // J35: the squad search sends the typed text, lists the squads, and a row opens that squad; the older search shows
    // its content on the reply.
    [Fact]
    public void SquadSearchListsSquadsAndARowOpensTheSquad()
    {
        var server = TestGame.StartToMainMenu();
        // Two squads: level 1 shows a capacity of 15 and level 0 a capacity of 10 in the member
        // counts below.
        server.Reply("getSquadList", TestGame.Json("{\"squads\": [" +
            "{\"id\": 7, \"name\": \"Wolves\", \"emblemIcon\": 2, \"squadType\": 1, \"membersCount\": 2, \"level\": 1, \"totalScore\": 1200}, " +
            "{\"id\": 8, \"name\": \"Owls\", \"emblemIcon\": 1, \"squadType\": 2, \"membersCount\": 9, \"level\": 0, \"totalScore\": 50}]}"));
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.searchSquadPanel);
        var search = TestGame.Scene<FindJoinSquadMenuController>();
        search.SearchStringInput.text = "o";
        search.OnSearch();
        Engine.RunFrames(3);

        var sent = server.LastRequest("getSquadList").Params;
        // This search sends onlyOpen false; the older search below sends true.
        Assert.False(sent.GetBool("onlyOpen"));
        Assert.Equal("o", sent.GetUtfString("searchString"));
        Assert.True(search.ContentArea.activeSelf);
        var rows = search.SquadsScrollView.content.GetComponentsInChildren<SquadEntryItem>();
        Assert.Equal(new[] { "Wolves", "Owls" }, rows.Select(r => r.Name.text));
        Assert.Equal(new[] { "2/15", "9/10" }, rows.Select(r => r.MembersCount.text));
        Assert.Equal("Squad/type_public", rows[0].SquadType.text);
        // A moderated squad's type is wrapped in a colour tag, while a public one is plain.
        Assert.Equal("<color=#0BC8F9FF>Squad/type_moderated</color>", rows[1].SquadType.text);
        Assert.Equal("1200", rows[0].TotalScore.text);

        server.Reply("getSquadInfo", Wolves());
        // Clicking a row closes the search panel and opens that squad, sending getSquadInfo with
        // its id.
        rows[0].OnPointerClick(null);
        Engine.RunFrames(3);
        Assert.False(switcher.searchSquadPanel.activeSelf);
        Assert.Equal(7, server.LastRequest("getSquadInfo").Params.GetInt("squadId"));
        Assert.Equal("Wolves", TestGame.Scene<SquadInfoController>().SquadNameText.text);

        // The older search sends its open-only query and shows its content again once the server answers.
        var older = TestGame.Scene<FindSquadController>();
        // The older search controller is activated directly; its reply is the same squad list.
        older.gameObject.SetActive(true);
        older.SearchStringInput.text = "w";
        older.OnSearch();
        Engine.RunFrames(3);
        sent = server.LastRequest("getSquadList").Params;
        Assert.True(sent.GetBool("onlyOpen"));
        Assert.Equal("w", sent.GetUtfString("searchString"));
        Assert.True(older.ContentArea.activeSelf);
    }

    // J36: a donation from the upgrade tab asks first, sends the amount, levels the squad up and refreshes it.
    [Fact]
    public void DonatingLevelsTheSquadUp()
    {
        var server = StartAsMember(1, p => p.PutInt("money", 20000));
        var squad = OpenSquad(server, Wolves(playerRank: 1));
        // Tab 0 is the upgrade tab for a member.
        squad.Tabs.SwitchToTab(squad.SquadActionTabs[0]);
        var upgrade = TestGame.Scene<SquadUpgradeController>();
        Assert.True(upgrade.gameObject.activeInHierarchy);
        Assert.Equal("[Wolves]", upgrade.SquadName.text);
        Assert.Equal("Squad/level 1", upgrade.SquadLevel.text);
        // 4000 is the reply's upgradeProgress; 20000 is the target shown at level 1.
        Assert.Equal("4000/20000", upgrade.SquadUpgradeProgress.text);
        Assert.Equal(2, upgrade.SquadUpgradeLevelsScrollView.content.GetComponentsInChildren<SquadUpgradeLevelEntry>().Length);
        server.Reply("upgradeSquad", Ok);
        var refreshes = Count(server, "getSquadInfo");

        // 4000 plus 16500 gives 20500, past the 20000 target, and the test expects level 2
        // afterwards.
        upgrade.UpgradeMoneySpentInput.text = "16500";
        upgrade.OnUpgrade();
        Assert.Equal("Squad/msg_confirm_donate", Confirmation.QuestionMessage.text);
        Confirmation.OnConfirm();
        Engine.RunFrames(3);

        var sent = server.LastRequest("upgradeSquad").Params;
        Assert.Equal(7, sent.GetInt("squadId"));
        Assert.Equal(16500, sent.GetInt("amount"));
        Assert.Contains("ui_upgrade_squad", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        Assert.Equal("Squad/level 2", upgrade.SquadLevel.text);
        Assert.Equal(2, SmartFoxConnection.LoggedInUser.SquadLevel);
        // One getSquadInfo refresh follows the donation.
        Assert.Equal(refreshes + 1, Count(server, "getSquadInfo"));
    }

    // J36: a donation above the player's money is stopped with a message before anything is asked or sent.
    [Fact]
    public void DonatingMoreThanThePlayerHasShowsAMessage()
    {
        var server = StartAsMember(1);
        var squad = OpenSquad(server, Wolves(playerRank: 1));
        squad.Tabs.SwitchToTab(squad.SquadActionTabs[0]);
        var upgrade = TestGame.Scene<SquadUpgradeController>();

        // 6000 is more than the unchanged host profile's money, so a message is shown with no
        // confirmation and no request.
        upgrade.UpgradeMoneySpentInput.text = "6000";
        upgrade.OnUpgrade();
        Engine.RunFrames(2);

        Assert.Equal("Messages/not_enough_money", Message);
        Assert.False(Confirmation.gameObject.activeSelf);
        Assert.Null(server.LastRequest("upgradeSquad"));
    }
}
