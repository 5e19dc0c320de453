/*
 * Runs the party lobby: it keeps a local GameRoom of the owner and the other players, lays them
 * out in the user slots, and tracks who has pressed play. Server messages arrive through
 * InitializeFromSFS, AddPlayer, OnPlayerLeave, OnPlayerJoinedGame, SetGameType and SetMap. Each of
 * these updates gameRoomData or the join counters and then redraws the slots and the play button.
 * Any change of map or game type clears every join flag. Invitations go out through the invite
 * dialog and the server connector, and a countdown shows how long until another invitation is
 * allowed.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyDialogController : MonoBehaviour
{
    public List<GameRoomUserSlot> UserSlots;

    public Dropdown GameTypeDropdown;

    public GameRoomMapSelector MapSelector;

    public GameObject EmptySlot;

    public GameObject InvitedPlayerSlot;

    public GameRoomUserDisplay LocalUserDisplay;

    public MainMenuCharacterModel LocalUserModel;

    public GameRoomUserDisplay InvitedPlayerDisplay;

    public MainMenuCharacterModel InvitedPlayerModel;

    public GameObject ButtonInvite;

    public GameObject ButtonTimeout;

    /// <summary>
    /// Seconds left until the user may invite again. StartTimeout derives the value and the
    /// countdown lowers it once a second.
    /// </summary>
    private double secondsToTimeout;

    private Coroutine countdown;

    public GameObject ButtonPlay;

    public Color PlayButtonActiveColor;

    public GameObject PanelBlockInput;

    public GameObject PanelInvitePlayerDialog;

    public GameObject PanelAwaitingInvitationResponseDialog;

    [HideInInspector]
    public bool RememberGameRoomPlayers;

    /// <summary>
    /// Owner stays null when the local user is hosting. A non-null owner changes the slot layout
    /// and locks the map and type controls.
    /// </summary>
    private GameRoom gameRoomData = new GameRoom();

    private GameRoomPlayer invitedPlayer;

    /// <summary>
    /// Counts play presses, the local one and those reported by the server. It is cleared together
    /// with the join flags.
    /// </summary>
    private int playersJoined = 0;

    /// <summary>
    /// Index of the slot that holds the local user; UpdatePlayButton uses it to find the play
    /// button.
    /// </summary>
    private int localPlayerSlot = 0;

    private bool localPlayerJoined = false;

    private int chosenMap;

    private MainMenuController menuController;

    private MainMenuServerConnector serverConnector;

    /// <summary>
    /// Counts room members other than the local user and adds one for the local user. With the
    /// local user and two others in Players, it returns 3.
    /// </summary>
    private int maxPlayers
    {
        get
        {
            int playersCount = 0;
            foreach (GameRoomPlayer player in gameRoomData.Players)
            {
                if (player.Id != SmartFoxConnection.LoggedInUser.UserId)
                {
                    playersCount++;
                }
            }
            return 1 + playersCount;
        }
    }

    private void Awake()
    {
        menuController = FindObjectOfType<MainMenuController>();
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
    }

    private void OnEnable()
    {
        ResetGameRoomData();
        DisplayGameRoomPlayers(true);
        UpdatePlayButton();
        SetMap(0);

        if (MainMenuSwitcher.Instance.OnPartyRoomEnter != null) MainMenuSwitcher.Instance.OnPartyRoomEnter();
    }

    private void OnDisable()
    {
        if (MainMenuSwitcher.Instance.OnPartyRoomLeave != null) MainMenuSwitcher.Instance.OnPartyRoomLeave();
    }

    /// <summary>
    /// With displayInfo false, only buttons and ready markers are refreshed and cards and models
    /// are left alone. Join changes use this to avoid rebuilding the cards.
    /// </summary>
    private void DisplayGameRoomPlayers(bool displayInfo)
    {
        if (displayInfo)
        {
            foreach (GameRoomUserSlot userSlot in UserSlots)
            {
                // In a room with an owner, unused slots are hidden entirely; when hosting, they
                // show the empty placeholder.
                if (gameRoomData.Owner != null)
                {
                    userSlot.DisplayNothing();
                }
                else
                {
                    userSlot.DisplayEmpty();
                }
            }
        }

        // Hosting: the local user takes slot 0, and each other player at list index i takes slot i
        // + 1.
        if (gameRoomData.Owner == null)
        {
            if (displayInfo) UserSlots[0].DisplayLocalUser();
            UserSlots[0].ButtonPlay.gameObject.SetActive(true);
            UserSlots[0].ButtonWaiting.gameObject.SetActive(false);
            UserSlots[0].ObjectReady.SetActive(false);
            for (int i = 0; i < gameRoomData.Players.Count; i++)
            {
                if (gameRoomData.Players[i].Id != SmartFoxConnection.LoggedInUser.UserId)
                {
                    if (displayInfo) UserSlots[i + 1].DisplayGameRoomPlayer(gameRoomData.Players[i]);
                    UserSlots[i + 1].ButtonPlay.gameObject.SetActive(false);
                    UserSlots[i + 1].DisplayJoinStatus(gameRoomData.Players[i].Joined);
                }
            }
            localPlayerSlot = 0;
            // Only the host may change the game type or the map.
            GameTypeDropdown.interactable = true;
            MapSelector.ButtonSelectMap.interactable = true;
        }
        else
        {
            // With an owner: the owner takes slot 0, and the other players keep their list index
            // as their slot index, skipping the owner's entry. The local user's slot gets the play
            // button and is remembered in localPlayerSlot.
            if (displayInfo) UserSlots[0].DisplayGameRoomPlayer(gameRoomData.Owner);
            UserSlots[0].ButtonPlay.gameObject.SetActive(false);
            UserSlots[0].DisplayJoinStatus(gameRoomData.Owner.Joined);
            if (gameRoomData.Players.Count >= 1)
            {
                for (int i = 0; i < gameRoomData.Players.Count; i++)
                {
                    if (gameRoomData.Players[i] != gameRoomData.Owner)
                    {
                        if (displayInfo) UserSlots[i].DisplayGameRoomPlayer(gameRoomData.Players[i]);
                        if (gameRoomData.Players[i].Id == SmartFoxConnection.LoggedInUser.UserId)
                        {
                            UserSlots[i].ButtonPlay.gameObject.SetActive(true);
                            UserSlots[i].ButtonWaiting.gameObject.SetActive(false);
                            localPlayerSlot = i;
                        }
                        else
                        {
                            UserSlots[i].ButtonPlay.gameObject.SetActive(false);
                            UserSlots[i].DisplayJoinStatus(gameRoomData.Players[i].Joined);
                        }
                    }
                }
            }
            GameTypeDropdown.interactable = false;
            MapSelector.ButtonSelectMap.interactable = false;
        }
    }

    public void InitializeFromSFS(ISFSObject sfsObject)
    {
        // Rebuilds the room from a server object. An optional invitingPlayer becomes the owner and
        // otherPlayers are appended; SetMap then clears all join flags before the redraw.
        gameRoomData.Clear();

        if (sfsObject.ContainsKey("invitingPlayer"))
        {
            gameRoomData.AddOwner(new GameRoomPlayer(sfsObject.GetSFSObject("invitingPlayer")));
        }

        if (sfsObject.ContainsKey("otherPlayers"))
        {
            foreach (ISFSObject playerInfo in sfsObject.GetSFSArray("otherPlayers"))
            {
                gameRoomData.Players.Add(new GameRoomPlayer(playerInfo));
            }
        }
        
        Constants.GameType gameType = (Constants.GameType)sfsObject.GetInt("gameType");
        // Dropdown index 0 stands for Party and 1 for any other type. GetChosenGameType maps the
        // index back to Party or TeamParty.
        GameTypeDropdown.value = gameType == Constants.GameType.Party ? 0 : 1;

        SetMap(sfsObject.GetInt("map"));
        DisplayGameRoomPlayers(true);
        UpdatePlayButton();
    }

    public void SetGameType(Constants.GameType newType)
    {
        GameTypeDropdown.value = newType == Constants.GameType.Party ? 0 : 1;
        ResetPlayersJoinStatus();
    }

    public void SetMap(int mapId)
    {
        chosenMap = mapId;
        MapSelector.DisplayMap(chosenMap);
        ResetPlayersJoinStatus();
    }

    public void ChangeType(int newValue)
    {
        // The newValue argument is ignored; the type is read back from the dropdown and sent to
        // the server.
        serverConnector.ChangeGameType(GetChosenGameType());
    }

    public void AddPlayer(GameRoomPlayer player)
    {
        gameRoomData.Players.Add(player);
        DisplayGameRoomPlayers(true);
        UpdatePlayButton();
    }

    public void SetInvitedPlayer(GameRoomPlayer player)
    {
        invitedPlayer = player;
        DisplayInvitedPlayer();
    }

    /// <summary>
    /// The invited player appears in a separate card outside the user slots. Nothing is drawn while
    /// invitedPlayer is null.
    /// </summary>
    public void DisplayInvitedPlayer()
    {
        if (invitedPlayer != null)
        {
            EmptySlot.SetActive(false);
            InvitedPlayerSlot.SetActive(true);
            UpdatePlayButton();
            InvitedPlayerDisplay.DisplayGameRoomPlayerInfo(invitedPlayer);
            InvitedPlayerModel.BuildCharacterModelFromGameRoomPlayer(invitedPlayer);
        }
    }

    /// <summary>
    /// Removes the first player with that id and redraws. The join count drops only if that player
    /// had already joined, and an unknown id changes nothing.
    /// </summary>
    public void OnPlayerLeave(int userId)
    {
        GameRoomPlayer playerToRemove = null;
        foreach (GameRoomPlayer player in gameRoomData.Players)
        {
            if (player.Id == userId)
            {
                playerToRemove = player;
                break;
            }
        }
        if (playerToRemove != null)
        {
            gameRoomData.Players.Remove(playerToRemove);
            DisplayGameRoomPlayers(true);
            if (playerToRemove.Joined)
            {
                playersJoined--;
            }
            UpdatePlayButton();
        }
    }

    public void ResetGameRoomData()
    {
        gameRoomData.Clear();
        playersJoined = 0;
        localPlayerJoined = false;
        UpdatePlayButton();
    }

    /// <summary>
    /// The button appears only once there is at least one other player. It is grey and not
    /// clickable if the local user has already joined or has less energy than the chosen map costs,
    /// and in the energy case its label switches to the no-energy text.
    /// </summary>
    public void UpdatePlayButton()
    {
        UnityEngine.UI.Button battleButton = UserSlots[localPlayerSlot].ButtonPlay;
        if (maxPlayers >= 2)
        {
            bool playerHasEnergy = SmartFoxConnection.LoggedInUser.Energy >= SmartFoxConnection.ServerData.Maps[chosenMap].EnergyCost;
            bool canJoin = !localPlayerJoined && playerHasEnergy;
            battleButton.gameObject.SetActive(true);
            battleButton.GetComponent<Image>().color = canJoin ? PlayButtonActiveColor : Color.grey;
            battleButton.GetComponentInChildren<Text>().text = playerHasEnergy ? LocalizationManager.GetTranslation("Main Menu/button_battle")
                                                                                 : LocalizationManager.GetTranslation("Battle/no_energy");
            battleButton.GetComponent<Button>().interactable = canJoin;
        }
        else
        {
            battleButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// RepeatDeclineInvitationTimeout is treated as Unix time in milliseconds, so a value 90000 ms
    /// after now gives 90 seconds. The invite button is swapped for the countdown button while the
    /// timer runs.
    /// </summary>
    public void StartTimeout()
    {
        var unixEpoch = new System.DateTime(1970, 1, 1);
        double timestampNow = System.DateTime.UtcNow.Subtract(unixEpoch).TotalMilliseconds;
        secondsToTimeout = (SmartFoxConnection.LoggedInUser.RepeatDeclineInvitationTimeout - timestampNow) / 1000;
        ButtonInvite.SetActive(false);
        ButtonTimeout.SetActive(true);
        countdown = StartCoroutine(CountdownToTimeout());
    }

    public void EndTimeout()
    {
        // The countdown is stopped only if it was started and this object is active.
        if (countdown != null && gameObject.activeSelf)
        {
            StopCoroutine(countdown);
        }
        ButtonInvite.SetActive(true);
        ButtonTimeout.SetActive(false);
    }

    private void UpdateTimeoutTimer()
    {
        // A deadline that has already passed is shown as zero.
        if (secondsToTimeout < 0)
        {
            secondsToTimeout = 0;
        }
        // For 90 seconds: minutes = floor(90 / 60) % 60 = 1 and seconds = 90 % 60 = 30. The % 60
        // on minutes drops whole hours.
        int minutes = Mathf.FloorToInt((float)secondsToTimeout / 60) % 60;
        int seconds = (int)(secondsToTimeout % 60);
        ButtonTimeout.GetComponentInChildren<Text>().text = minutes + "м " + seconds + "с";
    }

    /// <summary>
    /// Ticks once a second and stops at zero or below, leaving the last label on screen. The
    /// buttons are swapped back only by EndTimeout.
    /// </summary>
    private System.Collections.IEnumerator CountdownToTimeout()
    {
        UpdateTimeoutTimer();
        while (secondsToTimeout > 0)
        {
            yield return new WaitForSeconds(1);
            secondsToTimeout--;
            UpdateTimeoutTimer();
        }
    }

    /// <summary>
    /// Saves only the invited player, as the single entry of the user's CurrentGameRoomData.
    /// LoadGameRoomData reads that first entry back into invitedPlayer without redrawing.
    /// </summary>
    public void StoreGameRoomData()
    {
        SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Clear();
        SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Add(invitedPlayer);
    }

    public void LoadGameRoomData()
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Count > 0)
        {
            invitedPlayer = SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players[0];
        }
    }

    /// <summary>
    /// The local press counts toward playersJoined and greys out the play button until the join
    /// flags are reset.
    /// </summary>
    public void JoinGame()
    {
        playersJoined++;
        localPlayerJoined = true;
        serverConnector.JoinGame();
        UpdatePlayButton();
    }

    /// <summary>
    /// Marks the matching player as joined and refreshes only buttons and markers. playersJoined
    /// rises even when no player matches the id.
    /// </summary>
    public void OnPlayerJoinedGame(ISFSObject sfsObject)
    {
        int playerId = sfsObject.GetInt("playerId");
        foreach (GameRoomPlayer player in gameRoomData.Players)
        {
            if (player.Id == playerId)
            {
                player.Joined = true;
                DisplayGameRoomPlayers(false);
                break;
            }
        }
        playersJoined++;
        UpdatePlayButton();
    }

    /// <summary>
    /// Runs on every map or game type change, so all players must press play again.
    /// </summary>
    private void ResetPlayersJoinStatus()
    {
        foreach (GameRoomPlayer player in gameRoomData.Players)
        {
            player.Joined = false;
        }
        playersJoined = 0;
        localPlayerJoined = false;
        DisplayGameRoomPlayers(false);
        UpdatePlayButton();
    }

    /// <summary>
    /// Shows the input-blocking panel once the number of presses equals the room size from
    /// maxPlayers.
    /// </summary>
    private void CheckAllPlayersJoined()
    {
        if (playersJoined == maxPlayers)
        {
            PanelBlockInput.SetActive(true);
        }
    }

    public void SelectMap()
    {
        // The picked map is applied locally first, which clears the join flags, and is then sent
        // to the server.
        MainMenuController.Instance.SelectMap(
            (map) => { SetMap(map.MapId); MainMenuServerConnector.Instance.ChangeGameMap(map.MapId); },
            LocalizationManager.GetTranslation("Select Map/btn_select"));
    }

    public void InvitePlayer()
    {
        PanelInvitePlayerDialog.SetActive(true);
        // Invite clicks in the dialog go to InviteToParty, and withdrawing goes to
        // WithdrawInvitation.
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().OnInvite = InviteToParty;
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().OnWithdraw = WithdrawInvitation;
    }

    private void InviteToParty(int playerId)
    {
        // Shows the waiting panel, sends the invitation with the current game type and registers
        // this dialog's handlers for the reply.
        PanelAwaitingInvitationResponseDialog.SetActive(true);
        serverConnector.InvitePlayerToParty(playerId, GetChosenGameType());
        serverConnector.AcceptGameInvitationCallback = OnInvitationAccepted;
        serverConnector.DeclineInvitationCallback = OnInvitationDeclined;
    }

    private Constants.GameType GetChosenGameType()
    {
        return GameTypeDropdown.value == 0 ? Constants.GameType.Party : Constants.GameType.TeamParty;
    }

    private void WithdrawInvitation()
    {
        serverConnector.WithdrawInvitation();
        PanelAwaitingInvitationResponseDialog.SetActive(false);
    }

    private void OnInvitationAccepted(ISFSObject sfsObject)
    {
        // The acceptance reply describes the new player, who is added to the room and redrawn.
        GameRoomPlayer invitedPlayer = new GameRoomPlayer(sfsObject);
        PanelAwaitingInvitationResponseDialog.SetActive(false);
        PanelInvitePlayerDialog.SetActive(false);
        AddPlayer(invitedPlayer);
    }

    private void OnInvitationDeclined(ISFSObject sfsObject)
    {
        PanelAwaitingInvitationResponseDialog.SetActive(false);
        // The invite list is requested again from the server before the refusal message is shown.
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().LoadPlayersList();
        menuController.DisplayInformationMessage(LocalizationManager.GetTranslation("Battle/msg_invitation_decline"));
    }
}
