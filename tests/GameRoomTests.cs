using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameRoomTests : EngineTest
{
    static MainMenuController Menu => MainMenuController.Instance;
    static MainMenuSwitcher Switcher => MainMenuSwitcher.Instance;
    static string Message => Menu.SimpleMessageDialog.GetComponentInChildren<Text>().text;

    /// <summary>The map panel's shown tiles, after a SelectMap opened it.</summary>
    static GameRoomMapSelector[] MapTiles() { return ComponentGetter.Instance.PanelSelectMap.GetComponentsInChildren<GameRoomMapSelector>(); }

    /// <summary>The room's start: the battle waits for the other players until the server's gameReady.</summary>
    static void StartsWaitingForThePlayers(StandInServer server)
    {
        Assert.True(Engine.RunUntil(() => server.LastRequest("playerEnter") != null, 5));
        Engine.RunFrame();
        Assert.True(PlayerHUD.Instance.panelWaitingForOtherPlayers.activeSelf);
        Push(server, "gameReady", "{}");
        Assert.False(PlayerHUD.Instance.panelWaitingForOtherPlayers.activeSelf);
    }

    // J41: the fight mode's battle button → map panel → a map → createOrFindGame; the reply's room is joined, the map's scene loads
    // under the loading screen and the server's players appear on it.
    [Fact]
    public void FightModeFindsAGameOnTheChosenMapAndLoadsItsScene()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("createOrFindGame", TestGame.Json("{\"openRoom\": \"Game_7\", \"gameType\": 1}"));
        Switcher.OpenPanel(Switcher.selectFightModePanel);
        Menu.FindGame((int)Constants.GameType.TeamBattle);

        var tiles = MapTiles();
        Assert.Equal(2, tiles.Length);
        Assert.Equal("Maps/harbor_country, Maps/harbor", tiles[1].TextMapName.text);
        Assert.Equal("Main Menu/button_battle", tiles[1].ButtonSelectMap.GetComponentInChildren<Text>().text);
        tiles[1].ButtonSelectMap.onClick.Invoke();

        var request = server.LastRequest("createOrFindGame").Params;
        Assert.Equal(1, request.GetInt("mapId"));
        Assert.Equal((int)Constants.GameType.TeamBattle, request.GetInt("gameType"));
        Assert.True(Engine.RunUntil(() => server.LastRequest(StandInServer.JoinRoom) != null, 5));
        Assert.Equal("Game_7", server.LastRequest(StandInServer.JoinRoom).RoomName);
        var loading = Menu.LoadingPanel.GetComponent<LoadingScreenMapInfo>();
        Assert.True(Menu.LoadingPanel.activeSelf);
        Assert.Equal("Maps/harbor_country, Maps/harbor", loading.TextMapName.text);
        Assert.Equal("Game Modes/team_deathmatch", loading.TextGameMode.text);

        Assert.True(Engine.RunUntil(() => server.LastRequest("playerEnter") != null, 5));
        Assert.Equal("Harbor", SceneManager.GetActiveScene().name);
        Assert.Equal("Game_7", SmartFoxConnection.LoggedInUser.CurrentGameRoomName);
        Assert.Equal(Constants.GameType.TeamBattle, SmartFoxConnection.LoggedInUser.CurrentGameType);
        Battle.Ready(server, team: true);
        Assert.True(Battle.Enemy().gameObject.activeInHierarchy);
    }

    // J41: a map costing more energy than the player has shows the no-energy message; one above the player's level cannot be picked.
    [Fact]
    public void AMapAboveThePlayersEnergyOrLevelIsNotPlayed()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.LoggedInUser.Energy = 1;
        Switcher.OpenPanel(Switcher.selectFightModePanel);
        Menu.FindGame((int)Constants.GameType.Deathmatch);
        MapTiles()[1].ButtonSelectMap.onClick.Invoke();
        Assert.Equal("Battle/no_energy", Message);

        SmartFoxConnection.LoggedInUser.Level = 0;
        Menu.FindGame((int)Constants.GameType.Deathmatch);
        Assert.False(MapTiles()[1].ButtonSelectMap.interactable);
        Assert.Null(server.LastRequest("createOrFindGame"));
    }

    static string Player(int id, string name) { return "{\"id\": " + id + ", \"name\": \"" + name + "\", \"squadName\": \"\", \"rank\": 3, \"avatar\": 2, \"face\": 1, \"head\": -1, \"helmetLevel\": 0, \"body\": 2, \"arms\": 1, \"legs\": 1, \"weapon\": 2, \"weaponLevel\": 4, \"charm\": -1, \"bullets\": -1, \"camouflage\": -1, \"joined\": false}"; }
    static readonly string Rival = Player(2002, "Rival");
    const string Inviteable = "{\"success\": true, \"players\": [" +
        "{\"id\": 2003, \"rank\": 1, \"avatar\": 1, \"squadName\": \"Wolves\", \"name\": \"Busy\", \"available\": false, \"reasonCannotInvite\": 1, \"isFriend\": false}," +
        "{\"id\": 2002, \"rank\": 3, \"avatar\": 2, \"squadName\": \"\", \"name\": \"Rival\", \"available\": true, \"reasonCannotInvite\": 0, \"isFriend\": true}]}";

    /// <summary>The room's invite button: the invite dialog opens and lists the players the server names; the friend's row is returned.</summary>
    static InvitePlayerEntry OpenInviteDialog(StandInServer server, System.Action openInvite)
    {
        server.Reply("getInviteablePlayers", TestGame.Json(Inviteable));
        openInvite();
        Engine.RunFrames(2);
        return TestGame.Scene<InvitePlayerDialogController>().InviteablePlayersFriendsView.content.GetComponentInChildren<InvitePlayerEntry>();
    }

    static void Push(StandInServer server, string command, string json)
    {
        server.Push(command, TestGame.Json(json));
        Engine.RunFrames(2);
    }

    // J42: the duel room: invite a friend (withdraw, invite again), they accept, the owner picks a map and plays; their join blocks the room's input and the room's start takes the owner
    // into the battle on that map, which waits for the players until the server's gameReady.
    [Fact]
    public void DuelOwnerInvitesPicksAMapAndPlays()
    {
        var server = TestGame.StartToMainMenu();
        Switcher.OpenPanel(Switcher.duelGameRoomPanel);
        var duel = Menu.DuelDialog;
        Assert.False(duel.OwnerSlot.ButtonPlay.gameObject.activeSelf);
        var invite = TestGame.Scene<InvitePlayerDialogController>();
        var row = OpenInviteDialog(server, duel.InvitePlayer);
        Assert.Equal("Rival", row.Name.text);
        Assert.Equal("<color=#0BC8F9FF>[Wolves]</color> Busy", invite.InviteablePlayersSquadView.content.GetComponentInChildren<InvitePlayerEntry>().Name.text);

        row.Invite();
        var request = server.LastRequest("inviteToGame").Params;
        Assert.Equal(2002, request.GetInt("invitedUserId"));
        Assert.Equal((int)Constants.GameType.Duel, request.GetInt("gameType"));
        Assert.True(duel.PanelAwaitingInvitationResponseDialog.activeSelf);
        invite.Withdraw();
        Assert.NotNull(server.LastRequest("withdrawInvitation"));
        Assert.False(duel.PanelAwaitingInvitationResponseDialog.activeSelf);
        row.Invite();
        Push(server, "acceptGameInvitation", Rival);
        Assert.False(invite.gameObject.activeSelf);
        Assert.Equal("Rival", duel.InvitedSlot.UserDisplay.Name.text);
        Assert.True(duel.OwnerSlot.ButtonPlay.gameObject.activeSelf);

        duel.SelectMap();
        MapTiles()[1].ButtonSelectMap.onClick.Invoke();
        Assert.Equal(1, server.LastRequest("changeGameMap").Params.GetInt("map"));
        Assert.Equal("Maps/harbor_country, Maps/harbor", duel.MapSelector.TextMapName.text);
        duel.JoinGame();
        Assert.NotNull(server.LastRequest("joinGame"));
        Assert.False(duel.OwnerSlot.ButtonPlay.interactable);
        Assert.False(duel.PanelBlockInput.activeSelf);
        Push(server, "playerJoinedGame", "{\"playerId\": 2002}");
        Assert.True(duel.InvitedSlot.ObjectReady.activeSelf);
        Assert.True(duel.PanelBlockInput.activeSelf);

        Push(server, "gameRoomStarted", "{\"openRoom\": \"Duel_3\", \"gameType\": 2, \"map\": 1}");
        Assert.Equal("Harbor", SceneManager.GetActiveScene().name);
        Assert.Equal("Duel_3", server.LastRequest(StandInServer.JoinRoom).RoomName);
        Assert.Equal(Constants.GameType.Duel, SmartFoxConnection.LoggedInUser.CurrentGameType);
        StartsWaitingForThePlayers(server);
    }

    // J42: a declined invitation is told and the list reloads; the server's repeat-decline timeout then blocks inviting until its end.
    [Fact]
    public void ADeclinedDuelInvitationIsToldAndTheDeclineTimeoutBlocksInviting()
    {
        var server = TestGame.StartToMainMenu();
        Switcher.OpenPanel(Switcher.duelGameRoomPanel);
        var duel = Menu.DuelDialog;
        OpenInviteDialog(server, duel.InvitePlayer).Invite();

        Push(server, "declineInvitation", "{}");
        Assert.False(duel.PanelAwaitingInvitationResponseDialog.activeSelf);
        Assert.Equal("Battle/msg_invitation_decline", Message);
        Assert.Equal(2, server.Requests.Count(r => r.Command == "getInviteablePlayers"));

        long deadline = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds + 90900;
        Push(server, "repeatDeclineTimeout", "{\"repeatDeclineTimeout\": " + deadline + "}");
        Assert.False(duel.ButtonInvite.activeSelf);
        Assert.Equal("1м 30с", duel.ButtonTimeout.GetComponentInChildren<Text>().text);
        Push(server, "repeatDeclineTimeoutEnd", "{}");
        Assert.True(duel.ButtonInvite.activeSelf);
        Assert.False(duel.ButtonTimeout.activeSelf);
    }

    // J42: the invited player leaving, even after both joined, empties their seat and lifts the input block; the room closing takes the owner back to the main menu.
    [Fact]
    public void TheGuestLeavingEmptiesTheDuelSeatAndTheRoomClosingReturnsToTheMenu()
    {
        var server = TestGame.StartToMainMenu();
        Switcher.OpenPanel(Switcher.duelGameRoomPanel);
        var duel = Menu.DuelDialog;
        OpenInviteDialog(server, duel.InvitePlayer).Invite();
        Push(server, "acceptGameInvitation", Rival);
        duel.JoinGame();
        Push(server, "playerJoinedGame", "{\"playerId\": 2002}");

        Push(server, "playerLeftGameRoom", "{\"playerId\": 2002}");
        Assert.False(duel.PanelBlockInput.activeSelf);
        Assert.True(duel.EmptySlot.activeSelf);
        Assert.False(duel.InvitedPlayerSlot.activeSelf);
        Assert.False(duel.OwnerSlot.ButtonPlay.gameObject.activeSelf);
        Push(server, "gameRoomClosed", "{}");
        Assert.False(duel.gameObject.activeSelf);
        Assert.True(Switcher.mainMenuPanel.activeSelf);
    }

    // J43: the party room: invite, accept into a seat, team party, a map, play; the joined seat turns ready and the room's start loads the map as a team party,
    // which waits for the players until the server's gameReady.
    [Fact]
    public void PartyOwnerSeatsAPlayerChoosesTypeAndMapAndPlays()
    {
        var server = TestGame.StartToMainMenu();
        Switcher.OpenPanel(Switcher.partyGameRoomPanel);
        var party = Menu.PartyDialog;
        Assert.False(party.UserSlots[0].ButtonPlay.gameObject.activeSelf);
        OpenInviteDialog(server, party.InvitePlayer).Invite();
        Assert.Equal((int)Constants.GameType.Party, server.LastRequest("inviteToGame").Params.GetInt("gameType"));
        Push(server, "acceptGameInvitation", Rival);
        Assert.Equal("Rival", party.UserSlots[1].InfoDisplay.Name.text);
        Assert.True(party.UserSlots[1].OccupiedSlot.activeSelf);
        Assert.True(party.UserSlots[2].EmptySlot.activeSelf);
        var play = party.UserSlots[0].ButtonPlay;
        Assert.Equal("Main Menu/button_battle", play.GetComponentInChildren<Text>().text);

        party.GameTypeDropdown.value = 1;
        party.ChangeType(1);
        Assert.Equal((int)Constants.GameType.TeamParty, server.LastRequest("changeGameType").Params.GetInt("gameType"));
        party.SelectMap();
        MapTiles()[1].ButtonSelectMap.onClick.Invoke();
        Assert.Equal(1, server.LastRequest("changeGameMap").Params.GetInt("map"));
        party.JoinGame();
        Assert.NotNull(server.LastRequest("joinGame"));
        Assert.False(play.interactable);
        Push(server, "playerJoinedGame", "{\"playerId\": 2002}");
        Assert.True(party.UserSlots[1].ObjectReady.activeSelf);

        Push(server, "gameRoomStarted", "{\"openRoom\": \"Party_5\", \"gameType\": 4, \"map\": 1}");
        Assert.Equal("Harbor", SceneManager.GetActiveScene().name);
        Assert.Equal("Party_5", server.LastRequest(StandInServer.JoinRoom).RoomName);
        Assert.Equal(Constants.GameType.TeamParty, SmartFoxConnection.LoggedInUser.CurrentGameType);
        StartsWaitingForThePlayers(server);
    }

    // J43: with less energy than the chosen map costs, the party's play button says so and cannot be pressed.
    [Fact]
    public void PartyPlayButtonSaysNoEnergyForAMapThePlayerCannotAfford()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.LoggedInUser.Energy = 1;
        Switcher.OpenPanel(Switcher.partyGameRoomPanel);
        var party = Menu.PartyDialog;
        OpenInviteDialog(server, party.InvitePlayer).Invite();
        Push(server, "acceptGameInvitation", Rival);
        party.SelectMap();
        MapTiles()[1].ButtonSelectMap.onClick.Invoke();

        var play = party.UserSlots[0].ButtonPlay;
        Assert.Equal("Battle/no_energy", play.GetComponentInChildren<Text>().text);
        Assert.False(play.interactable);
    }

    // J43: a guest's party room follows the server: the room data seats owner and guests, the owner's game type and map show, a leaving player's seat goes.
    [Fact]
    public void PartyGuestRoomFollowsTheOwnersChangesAndLeavingPlayers()
    {
        var server = TestGame.StartToMainMenu();
        Push(server, "playerEnterGameRoom", "{\"gameType\": 3, \"map\": 0, \"invitingPlayer\": " + Player(2001, "Host") +
            ", \"otherPlayers\": [" + Player(1001, "Sniper") + ", " + Rival + "]}");
        var party = Menu.PartyDialog;
        Assert.True(party.gameObject.activeSelf);
        Assert.Equal("Host", party.UserSlots[0].InfoDisplay.Name.text);
        Assert.Equal("Rival", party.UserSlots[2].InfoDisplay.Name.text);
        Assert.True(party.UserSlots[1].ButtonPlay.gameObject.activeSelf);
        Assert.False(party.GameTypeDropdown.interactable);
        Assert.False(party.MapSelector.ButtonSelectMap.interactable);

        Push(server, "changeGameType", "{\"gameType\": 4}");
        Assert.Equal(1, party.GameTypeDropdown.value);
        Push(server, "changeGameMap", "{\"map\": 1}");
        Assert.Equal("Maps/harbor_country, Maps/harbor", party.MapSelector.TextMapName.text);
        Push(server, "playerLeftGameRoom", "{\"playerId\": 2002}");
        Assert.False(party.UserSlots[2].OccupiedSlot.activeSelf);
    }

    // J44: an invitation to a duel shows; accepting it puts the player in the inviter's duel room as the guest.
    [Fact]
    public void AcceptingADuelInvitationOpensTheInvitersRoom()
    {
        var server = TestGame.StartToMainMenu();
        Push(server, "gameInvitation", "{\"invitingUserName\": \"Rival\", \"gameType\": 2}");
        var dialog = Menu.ReceiveInvitationDialog;
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Rival invites you to Battle/invite_duel", dialog.InviteText.text);

        dialog.Accept();
        Assert.NotNull(server.LastRequest("acceptGameInvitation"));
        Assert.False(dialog.gameObject.activeSelf);
        Push(server, "playerEnterGameRoom", "{\"gameType\": 2, \"map\": 1, \"invitingPlayer\": " + Rival + ", \"otherPlayers\": []}");
        var duel = Menu.DuelDialog;
        Assert.True(duel.gameObject.activeSelf);
        Assert.Equal("Rival", duel.OwnerSlot.UserDisplay.Name.text);
        Assert.Equal(SmartFoxConnection.LoggedInUser.GetPrintName(), duel.InvitedSlot.UserDisplay.Name.text);
        Assert.True(duel.InvitedSlot.ButtonPlay.gameObject.activeSelf);
        Assert.False(duel.MapSelector.ButtonSelectMap.interactable);
        Assert.Equal("Maps/harbor_country, Maps/harbor", duel.MapSelector.TextMapName.text);
    }

    // J44: a party invitation can be declined; one the inviter withdraws, or whose room closes, goes away unanswered.
    [Fact]
    public void DecliningOrLosingAnInvitationClosesIt()
    {
        var server = TestGame.StartToMainMenu();
        var dialog = Menu.ReceiveInvitationDialog;
        Push(server, "gameInvitation", "{\"invitingUserName\": \"Rival\", \"gameType\": 3}");
        Assert.Equal("Rival invites you to Battle/invite_party", dialog.InviteText.text);
        dialog.Decline();
        Assert.NotNull(server.LastRequest("declineInvitation"));
        Assert.False(dialog.gameObject.activeSelf);

        Push(server, "gameInvitation", "{\"invitingUserName\": \"Rival\", \"gameType\": 2}");
        Push(server, "withdrawInvitation", "{}");
        Assert.False(dialog.gameObject.activeSelf);
        Push(server, "gameInvitation", "{\"invitingUserName\": \"Rival\", \"gameType\": 2}");
        Push(server, "gameRoomClosed", "{}");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.Null(server.LastRequest("acceptGameInvitation"));
    }
}
