/*
 * Drives the main-menu chat, personal event, squad event, friends and ranking screens through a
 * scripted fake server, and checks what each screen shows and sends. Each test starts the game,
 * queues canned server replies or pushes, calls the controllers' UI handlers directly, and then
 * advances engine frames so requests and responses are processed before it asserts. The helpers
 * build chat-message JSON, open the chat panel, list the visible message rows, and give the
 * current time in epoch milliseconds for event end dates. The expected texts contain localisation
 * keys such as Timer/minutes or Chat/chat_squad, not translated words, so assertions compare
 * against those keys.
 */
using System;
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatEventTests : EngineTest
{
    /// <summary>
    /// Shortcut to the menu singleton, read after actions to check the opened profile, the unread
    /// marker and the money label.
    /// </summary>
    static MainMenuController Menu => MainMenuController.Instance;

    /// <summary>
    /// Builds one chat-message object by plain string concatenation with no escaping, so name,
    /// squad and text must not contain quotes or backslashes. An empty squad gives a row with no
    /// squad tag, as the Sniper push shows. Rank, flag, avatar and timestamp are fixed, and only
    /// the values passed in vary.
    /// </summary>
    static string Message(int userId, string name, string squad, int squadRank, string text)
    {
        return "{\"userId\": " + userId + ", \"userRank\": 3, \"flagId\": 1, \"avatarId\": 2, \"userName\": \"" + name + "\", \"squadName\": \"" + squad +
            "\", \"squadRank\": " + squadRank + ", \"message\": \"" + text + "\", \"timestamp\": 1700000000000}";
    }

    /// <summary>
    /// Opens the chat through the panel switcher, as the menu would, and then fetches the scene's
    /// ChatRoomController so tests can call its tab and send handlers directly.
    /// </summary>
    static ChatRoomController OpenChat()
    {
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.chatPanel);
        return TestGame.Scene<ChatRoomController>();
    }

    /// <summary>
    /// Unity's GetComponentsInChildren without includeInactive returns only active rows, in
    /// hierarchy order, so index 1 is the second message shown.
    /// </summary>
    static ChatMessageEntry[] Rows(ScrollRect room) { return room.content.GetComponentsInChildren<ChatMessageEntry>(); }

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, the unit the tests use for CurrentEvent.EndDate;
    /// callers cast to long, dropping the fraction.
    /// </summary>
    static double NowMs() { return DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds; }

    // J37: the global tab enters room 0 with its history; a sent message goes to the server, its push shows up,
    // and a message click opens the sender's profile.
    [Fact]
    public void GlobalChatShowsHistorySendsReceivesAndOpensTheSender()
    {
        var server = TestGame.StartToMainMenu();
        // The canned history is set up before the tab is clicked, the order every chat test here
        // uses, so the chatEnter sent by OnTabGlobal gets this answer.
        server.Reply("chatEnter", TestGame.Json("{\"chatMessages\": [" + Message(1002, "Ghost", "Wolves", 0, "hello") + "]}"));
        var chat = OpenChat();
        chat.OnTabGlobal();
        // Several frames let the request go out and the reply be applied before the room is
        // inspected.
        Engine.RunFrames(3);

        Assert.Equal(0, server.LastRequest("chatEnter").Params.GetInt("chatRoom"));
        Assert.True(chat.ContentArea.activeSelf);
        Assert.True(chat.ContentGlobal.activeSelf);
        Assert.True(chat.SendButton.interactable);
        var first = Rows(chat.GlobalMessagesScrollView).Single();
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Ghost", first.UserName.text);
        Assert.Equal("hello", first.Message.text);
        Assert.Equal("avatar_2", first.Avatar.sprite.name);

        // Input " hi\nall " is expected to go out as "hi all": the newline becomes a space and the
        // outer spaces are trimmed. The field is then cleared.
        chat.MessageInput.text = " hi\nall ";
        chat.OnSend();
        Engine.RunFrames(2);
        var sent = server.LastRequest("chatSendMessage").Params;
        Assert.Equal("hi all", sent.GetUtfString("message"));
        Assert.Equal(0, sent.GetInt("chatRoom"));
        Assert.Equal("", chat.MessageInput.text);
        // The server's push of the sent message is what adds the row, appended after the history
        // row, giving the order hello, hi all.
        server.Push("chatNewMessage", TestGame.Json(Message(1001, "Sniper", "", 0, "hi all")));
        Engine.RunFrames(2);
        Assert.Equal(new[] { "hello", "hi all" }, Rows(chat.GlobalMessagesScrollView).Select(r => r.Message.text));
        Assert.Equal("Sniper", Rows(chat.GlobalMessagesScrollView)[1].UserName.text);

        // first still refers to Ghost's history row. Selecting it leaves room 0, hides the chat
        // and opens the profile of user 1002.
        first.Select();
        Engine.RunFrames(2);
        Assert.False(chat.gameObject.activeSelf);
        Assert.Equal(0, server.LastRequest("chatLeave").Params.GetInt("chatRoom"));
        Assert.True(MainMenuSwitcher.Instance.profilePanel.activeSelf);
        Assert.Equal(1002, Menu.UserInfo.userId);
    }

    // J37: the squad tab shows the unread count, enters room 1 with messages coloured by squad rank, clears the
    // unread marker, shows the members in chat, and a paid message is charged before it is sent.
    [Fact]
    public void SquadChatShowsRanksAndMembersAndChargesAPaidMessage()
    {
        var server = SquadTests.StartAsMember(1);
        server.Push("newSquadChatMessage", TestGame.Json("{}"));
        server.Push("newSquadChatMessage", TestGame.Json("{}"));
        Engine.RunFrames(2);
        Assert.True(Menu.UnreadSquadChatMarker.activeSelf);
        var chat = OpenChat();
        Assert.Equal("Chat/chat_squad (2)", chat.TabSquad.GetComponentInChildren<Text>().text);

        server.Reply("chatEnter", TestGame.Json("{\"chatMessages\": [" + Message(1002, "Ghost", "Wolves", 5, "attack") + "]}"));
        // Entering the squad room must clear the unread marker, and it uses room 1 where the
        // global tab uses room 0.
        chat.OnTabSquad();
        Engine.RunFrames(3);
        Assert.Equal(1, server.LastRequest("chatEnter").Params.GetInt("chatRoom"));
        Assert.True(chat.ContentSquad.activeSelf);
        Assert.False(chat.ContentGlobal.activeSelf);
        Assert.True(chat.InputAndSendObject.activeSelf);
        Assert.False(Menu.UnreadSquadChatMarker.activeSelf);
        var row = Rows(chat.SquadMessagesScrollView).Single();
        Assert.Equal("Ghost", row.UserName.text);
        // In squad rows the name has no squad tag. Rank 5 becomes the key squad_rank_5, and the
        // text is wrapped in a red colour tag.
        Assert.Equal("squad_rank_5", row.SquadRank.text);
        Assert.Equal("<color=\"red\">attack</color>", row.Message.text);

        // A member-count push rewrites FreeMessagesText with the count 3.
        server.Push("updateChatMembers", TestGame.Json("{\"chatMembers\": 3}"));
        Engine.RunFrames(2);
        Assert.Equal("В ЧАТЕ: 3", chat.FreeMessagesText.text);

        chat.MessageInput.text = "go";
        // The paid send is expected to lower both the user's Money and the menu's money label to
        // 4990 and still send the message to room 1.
        chat.OnPayToSend();
        Engine.RunFrames(2);
        Assert.Equal(4990, SmartFoxConnection.LoggedInUser.Money);
        Assert.Equal("4990", Menu.MoneyText.text);
        var sent = server.LastRequest("chatSendMessage").Params;
        Assert.Equal("go", sent.GetUtfString("message"));
        Assert.Equal(1, sent.GetInt("chatRoom"));
    }

    // J37: the squad tab, off without a squad, is on once the player has joined one; a room entered again shows its
    // history once.
    [Fact]
    public void ChatAfterJoiningASquadOffersTheSquadTabAndShowsHistoryOnce()
    {
        var server = TestGame.StartToMainMenu();
        var chat = OpenChat();
        // With no squad in the profile, the squad tab is disabled.
        Assert.False(chat.TabSquad.interactable);
        // The chat is left before the profile reload, so reopening it afterwards reads the new
        // squad state.
        chat.OnLeave();
        // The profile is answered with the player placed in Wolves, and the reload applies it.
        SquadTests.ReplyProfile(server, p => SquadTests.InWolves(p, 1));
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(3);
        chat = OpenChat();
        Assert.True(chat.TabSquad.interactable);

        // One queued history serves the tab switches below. Going back to global must not append
        // the history a second time, and the squad room also ends with exactly one row.
        server.Reply("chatEnter", TestGame.Json("{\"chatMessages\": [" + Message(1002, "Ghost", "Wolves", 5, "hello") + "]}"));
        chat.OnTabGlobal();
        Engine.RunFrames(3);
        chat.OnTabSquad();
        Engine.RunFrames(3);
        chat.OnTabGlobal();
        Engine.RunFrames(3);
        Assert.Equal(new[] { "hello" }, Rows(chat.GlobalMessagesScrollView).Select(r => r.Message.text));
        Assert.Single(Rows(chat.SquadMessagesScrollView));
    }

    // J37: a paid message without the money shows a message and keeps the text; below the minimum rank the global
    // room cannot be posted to.
    [Fact]
    public void ChatRefusesAPaidMessageWithoutMoneyAndGlobalPostsBelowTheRank()
    {
        var server = TestGame.StartToMainMenu();
        // Money and rank are set directly on the logged-in user before the chat opens, so both
        // limits apply from the first frame.
        SmartFoxConnection.LoggedInUser.Money = 5;
        SmartFoxConnection.LoggedInUser.Rank = 1;
        server.Reply("chatEnter", TestGame.Json("{\"chatMessages\": []}"));
        var chat = OpenChat();
        chat.OnTabGlobal();
        Engine.RunFrames(3);
        // At rank 1 the global room refuses posting: the send button is disabled and the
        // cannotSendGlobal notice is active.
        Assert.False(chat.SendButton.interactable);
        Assert.True(chat.transform.Find("cannotSendGlobal").gameObject.activeSelf);

        chat.MessageInput.text = "hello";
        // With only 5 money the paid send is refused: a message is shown, the typed text stays,
        // the money is unchanged and no chatSendMessage request exists.
        chat.OnPayToSend();
        Engine.RunFrames(2);
        Assert.Equal("Недостаточно денег!", SquadTests.Message);
        Assert.Equal("hello", chat.MessageInput.text);
        Assert.Equal(5, SmartFoxConnection.LoggedInUser.Money);
        Assert.Null(server.LastRequest("chatSendMessage"));
    }

    // J38: the event panel counts down and shows rank, score, league, next league and the unclaimed-reward marker;
    // its rankings tab shows the player's row and the server's list, and a row opens that player's profile.
    [Fact]
    public void PersonalEventShowsTimerRankLeagueAndRankings()
    {
        var server = TestGame.StartToMainMenu();
        // The reloaded profile carries the personal event entry, rank 4 and score 150, that the
        // description panel shows.
        SquadTests.ReplyProfile(server, p => p.PutSFSObject("eventRanking", TestGame.Json("{\"rank\": 4, \"score\": 150}")));
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(3);
        SmartFoxConnection.ServerData.CurrentEvent.EndDate = (long)NowMs() + 125900;
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.eventPanels[0]);
        var description = TestGame.Scene<EventDescriptionController>();
        Engine.RunFrames(1);

        Assert.Equal("2Timer/minutes 5Timer/seconds", description.EventTimer.text);
        Engine.RunFor(1.1f);
        Assert.Equal("2Timer/minutes 4Timer/seconds", description.EventTimer.text);
        Assert.Equal("4", description.EventRanking.text);
        Assert.Equal("150", description.EventScore.text);
        // Score 150 is expected to fall in league_0, with the next league starting at 1000.
        Assert.Equal("Event/league_0", description.CurrentLeague.text);
        Assert.Equal("1000", description.NextLeagueScore.text);
        Assert.True(description.transform.Find("markerUnclaimedRewards").gameObject.activeSelf);

        // The rankings reply is queued before the rankings view is activated, since activation is
        // what is expected to request it.
        server.Reply("getEventRankings", TestGame.Json("{\"users\": [" +
            "{\"id\": 1002, \"ranking\": 1, \"name\": \"Ghost\", \"squadName\": \"Wolves\", \"avatarId\": 2, \"rank\": 3, \"score\": 900}, " +
            "{\"id\": 1001, \"ranking\": 4, \"name\": \"Sniper\", \"squadName\": \"\", \"avatarId\": 1, \"rank\": 2, \"score\": 150}]}"));
        var rankings = TestGame.Scene<EventRankingsController>();
        rankings.gameObject.SetActive(true);
        // The player's own row is checked before any frame runs, so it is filled on activation
        // from local data (rank 4, Sniper), not from the server list.
        Assert.Equal("4", rankings.Ranking.text);
        Assert.Equal("Sniper", rankings.Name.text);
        Engine.RunFrames(3);
        Assert.True(rankings.ContentArea.activeSelf);
        var rows = rankings.EventRankingsScrollView.content.GetComponentsInChildren<EventRankingUserItem>();
        // Event rows quote the colour value, unlike chat rows. The player's own row is shown in
        // yellow instead of with a squad tag.
        Assert.Equal(new[] { "<color=\"#0BC8F9FF\">[Wolves]</color> Ghost", "<color=\"yellow\">Sniper</color>" }, rows.Select(r => r.UserName.text));
        Assert.Equal("900", rows[0].Score.text);

        // The click handler is given null event data here and still opens Ghost's profile.
        rows[0].OnPointerClick(null);
        Engine.RunFrames(2);
        Assert.True(switcher.profilePanel.activeSelf);
        Assert.Equal(1002, Menu.UserInfo.userId);
    }

    // J38: without an event entry the panel shows "-" and 0, and an ended event shows no time left.
    [Fact]
    public void PersonalEventWithoutEntryOrTimeShowsDashAndZero()
    {
        TestGame.StartToMainMenu();
        // An end date one minute in the past is expected to show zero minutes and seconds, not a
        // negative count.
        SmartFoxConnection.ServerData.CurrentEvent.EndDate = (long)NowMs() - 60000;
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.eventPanels[0]);
        var description = TestGame.Scene<EventDescriptionController>();
        Engine.RunFrames(1);

        // With no eventRanking in the profile, the rank reads "-", the score "0" and the
        // unclaimed-rewards marker is off.
        Assert.Equal("-", description.EventRanking.text);
        Assert.Equal("0", description.EventScore.text);
        Assert.Equal("0Timer/minutes 0Timer/seconds", description.EventTimer.text);
        Assert.False(description.transform.Find("markerUnclaimedRewards").gameObject.activeSelf);
    }

    // J39: the squad event panel shows the countdown and the squad's rank and score; its rankings tab lists squads
    // (a row opens the squad); its rewards tab lists the score rewards (claimable once reached) and the ranking tiers
    // (a tier opens its details).
    [Fact]
    public void SquadEventShowsRankRankingsAndRewardDetails()
    {
        // The profile gets emblem 2 and a squad event entry with rank 2 and score 700.
        var server = SquadTests.StartAsMember(1, p => { p.PutInt("squadEmblem", 2); p.PutSFSObject("squadEventRanking", TestGame.Json("{\"rank\": 2, \"score\": 700}")); });
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.eventPanels[1]);
        var description = TestGame.Scene<SquadEventDescriptionController>();
        Engine.RunFrames(1);
        // Only the hours suffix is checked, since this test does not set the end date and the
        // exact count is not fixed.
        Assert.EndsWith("Timer/hours", description.EventTimer.text);
        Assert.Equal("2", description.EventRanking.text);
        Assert.Equal("700", description.EventScore.text);

        server.Reply("getSquadEventRankings", TestGame.Json("{\"squads\": [" +
            "{\"id\": 8, \"ranking\": 1, \"name\": \"Owls\", \"emblemId\": 1, \"level\": 2, \"score\": 900}, " +
            "{\"id\": 7, \"ranking\": 2, \"name\": \"Wolves\", \"emblemId\": 2, \"level\": 0, \"score\": 700}]}"));
        var rankings = TestGame.Scene<SquadEventRankingsController>();
        rankings.gameObject.SetActive(true);
        Engine.RunFrames(3);
        // The own-squad row shows Wolves at rank 2 with emblem_2, taken from the profile values
        // above.
        Assert.True(rankings.LoggedInUserSquadRanking.activeSelf);
        Assert.Equal("2", rankings.Ranking.text);
        Assert.Equal("Wolves", rankings.Name.text);
        Assert.Equal("emblem_2", rankings.Emblem.sprite.name);
        var rows = rankings.EventRankingsScrollView.content.GetComponentsInChildren<SquadEventRankingItem>();
        Assert.Equal(new[] { "Owls", "Wolves" }, rows.Select(r => r.SquadName.text));
        Assert.Equal("Squad/level 2", rows[0].SquadLevel.text);
        Assert.Equal("SquadLevelEmblemIcons_1", rows[0].ImageLevelIcon.sprite.name);
        Assert.False(rows[1].ImageLevelIcon.gameObject.activeSelf);
        Assert.Equal("900", rows[0].Score.text);

        var rewards = TestGame.Scene<SquadEventRewardsController>();
        rewards.gameObject.SetActive(true);
        // The lambda queries the rows again each time it is called, with inactive items included,
        // so rows hidden or rebuilt after a claim are still found.
        Func<ScoreRewardItem[]> scoreRewards = () => rewards.ScoreRewardsScrollView.content.GetComponentsInChildren<ScoreRewardItem>(true);
        Assert.Equal(new[] { "100", "500" }, scoreRewards().Select(r => r.TextScore.text));
        Assert.Equal("IconRewardMoney", scoreRewards()[0].ImageReward.sprite.name);
        // The squad's 700 points reach the 500 reward, so its claim button is enabled.
        Assert.True(scoreRewards()[1].ButtonClaim.interactable);
        server.Reply("claimSquadEventScoreReward", TestGame.Json("{\"success\": true}"));
        // Claiming the first reward sends rewardId 1. On success it shows the claimed marker and
        // hides the claim button.
        scoreRewards()[0].Claim();
        Engine.RunFrames(3);
        Assert.Equal(1, server.LastRequest("claimSquadEventScoreReward").Params.GetInt("rewardId"));
        Assert.True(scoreRewards()[0].ClaimedMarker.activeSelf);
        Assert.False(scoreRewards()[0].ButtonClaim.gameObject.activeSelf);
        var tiers = rewards.RankingRewardsScrollView.content.GetComponentsInChildren<RankingRewardItem>();
        // Ranking tiers read as a single place "1" and a range "2-10". Clicking the first opens
        // the details popup with its two rewards.
        Assert.Equal(new[] { "1", "2-10" }, tiers.Select(r => r.TextPlaces.text));
        Assert.Equal("Place1", tiers[0].ImagePlace.sprite.name);
        tiers[0].OnPointerClick(null);
        var details = rewards.PopupRankingRewardDetails;
        Assert.True(details.gameObject.activeSelf);
        Assert.Equal("1", details.TextPlaces.text);
        var shown = details.RewardsContainer.transform;
        Assert.Equal(2, shown.childCount);
        Assert.Equal("IconRewardRubies", shown.GetChild(0).GetComponentInChildren<Image>().sprite.name);
        Assert.Equal("50", shown.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal("IconCupSquadGold", shown.GetChild(1).GetComponentInChildren<Image>().sprite.name);

        // Any valid squad reply is enough here. The check is that clicking the Owls row asks for
        // squad 8 and opens the squad panel.
        server.Reply("getSquadInfo", SquadTests.Wolves());
        rows[0].OnPointerClick(null);
        Engine.RunFrames(3);
        Assert.True(switcher.squadPanel.activeSelf);
        Assert.Equal(8, server.LastRequest("getSquadInfo").Params.GetInt("squadId"));
    }

    // J39: a player outside any squad sees no own-squad row and a dash for the squad's rank.
    [Fact]
    public void SquadEventWithoutASquadHidesTheOwnRow()
    {
        var server = TestGame.StartToMainMenu();
        var switcher = MainMenuSwitcher.Instance;
        switcher.OpenPanel(switcher.eventPanels[1]);
        // Without a squad, the description shows "-" for the squad rank.
        Assert.Equal("-", TestGame.Scene<SquadEventDescriptionController>().EventRanking.text);

        server.Reply("getSquadEventRankings", TestGame.Json("{\"squads\": []}"));
        var rankings = TestGame.Scene<SquadEventRankingsController>();
        rankings.gameObject.SetActive(true);
        Engine.RunFrames(3);
        // The own-squad row is hidden, yet the rankings request is still sent and the content
        // shown, even though the list is empty.
        Assert.False(rankings.LoggedInUserSquadRanking.activeSelf);
        Assert.True(rankings.ContentArea.activeSelf);
        Assert.NotNull(server.LastRequest("getSquadEventRankings"));
    }

    // J40: the friends list, the friend ranking and the player ranking show the server's players; a ranking row opens
    // the player's profile.
    [Fact]
    public void FriendsAndRankingsListPlayersAndOpenProfiles()
    {
        var server = TestGame.StartToMainMenu();
        // The same two-player list answers both the friend and the global ranking requests.
        const string ranking = "[{\"id\": 1002, \"ranking\": 1, \"rank\": 3, \"avatarId\": 2, \"name\": \"Ghost\", \"squadName\": \"Wolves\", \"score\": 900, \"isOnline\": true, \"flagId\": 3}, " +
            "{\"id\": 1001, \"ranking\": 2, \"rank\": 2, \"avatarId\": 1, \"name\": \"Sniper\", \"squadName\": \"\", \"score\": 250, \"isOnline\": true, \"flagId\": 1}]";
        server.Reply("getFriendRankings", TestGame.Json("{\"playerRankings\": " + ranking + "}"));
        server.Reply("getPlayerRankings", TestGame.Json("{\"playerRankings\": " + ranking + "}"));

        var friends = TestGame.Scene<FriendsController>();
        friends.gameObject.SetActive(true);
        Engine.RunFrames(3);
        var friendRows = friends.ScrollRectFriends.content.GetComponentsInChildren<FriendEntry>();
        Assert.Equal(new[] { "<color=#0BC8F9FF>[Wolves]</color> Ghost", "Sniper" }, friendRows.Select(f => f.TextUsername.text));
        Assert.Equal("avatar_2", friendRows[0].ImageAvatar.sprite.name);

        var friendRanking = TestGame.Scene<FriendRankingController>();
        friendRanking.gameObject.SetActive(true);
        Engine.RunFrames(3);
        Assert.True(friendRanking.ContentArea.activeSelf);
        var rows = friendRanking.RankingsScrollView.content.GetComponentsInChildren<RankingPersonalEntryItem>();
        Assert.Equal(new[] { "[Wolves] Ghost", "Sniper" }, rows.Select(r => r.Name.text));
        Assert.Equal("900", rows[0].Score.text);
        // Flag ids start at 1, as in the squad rows: flag 3 is the third icon.
        Assert.Equal("FlagIcons_2", rows[0].Flag.sprite.name);

        var players = TestGame.Scene<PersonalRankingController>();
        players.gameObject.SetActive(true);
        Engine.RunFrames(3);
        Assert.True(players.ContentArea.activeSelf);
        // The global ranking uses the same row type, so rows is reused. Its places come from each
        // entry's ranking field.
        rows = players.RankingsScrollView.content.GetComponentsInChildren<RankingPersonalEntryItem>();
        Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.Ranking.text));
        rows[0].OnPointerClick(null);
        Engine.RunFrames(2);
        Assert.True(MainMenuSwitcher.Instance.profilePanel.activeSelf);
        Assert.Equal(1002, Menu.UserInfo.userId);
    }
}
