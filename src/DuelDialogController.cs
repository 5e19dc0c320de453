/*
 * Runs the two-player duel lobby: one slot for the room owner and one for the invited guest, a map
 * picker, the invite flow and the play buttons. Enabling the dialog resets it to an owner with an
 * empty guest slot and map 0, while InitializeFromSFS rebuilds it from server data and can make
 * the local user the guest. Invitations go through the server connector, whose accept and decline
 * callbacks are set by InviteToDuel. Each join, counted locally or reported by the server, raises
 * playersJoined, and at two joins CheckAllPlayersJoined blocks input. Any map change sets the
 * count back to zero, so both players must press play again.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DuelDialogController : MonoBehaviour
{
    public GameRoomMapSelector MapSelector;

    public GameObject EmptySlot;
    public GameObject InvitedPlayerSlot;

    public UserSlot OwnerSlot;
    public UserSlot InvitedSlot;

    [SerializeField]
    private List<RuntimeAnimatorController> stanceAnimationControllers;

    public GameRoomUserDisplay LocalUserDisplay;
    public MainMenuCharacterModel LocalUserModel;

    public GameRoomUserDisplay InvitedPlayerDisplay;
    public MainMenuCharacterModel InvitedPlayerModel;

    public Button ButtonInvitedPlayerWaiting;

    public GameObject ButtonInvite;

    public GameObject ButtonTimeout;

    /// <summary>
    /// Seconds left before the local user can invite again; CountdownToTimeout lowers it once a
    /// second.
    /// </summary>
    private double secondsToTimeout;
    /// <summary>
    /// Handle of the running countdown, so EndTimeout can stop it.
    /// </summary>
    private Coroutine countdown;

    public GameObject ButtonPlay;

    public Color PlayButtonActiveColor;

    public GameObject PanelBlockInput;

    public GameObject PanelInvitePlayerDialog;
    public GameObject PanelAwaitingInvitationResponseDialog;

    [HideInInspector]
    public bool RememberGameRoomPlayers;

    private GameRoomPlayer invitedPlayer;

    /// <summary>
    /// Joins counted so far, local and remote; compared with maxPlayers to block input.
    /// </summary>
    private int playersJoined;
    /// <summary>
    /// True when the local user owns the room; it decides which slot is local and whether the map
    /// button works.
    /// </summary>
    private bool isOwner;
    /// <summary>
    /// Whether a guest sits in the owner's room; the owner's play button shows only while this is
    /// true.
    /// </summary>
    private bool playerInvited;

    /// <summary>
    /// Set when the local user presses play; it greys out and disables their play button until the
    /// next reset.
    /// </summary>
    private bool localPlayerJoined;

    private int chosenMap;

    private const int maxPlayers = 2;

    private MainMenuController menuController;
    private MainMenuServerConnector serverConnector;

    private void Awake()
    {
        menuController = FindObjectOfType<MainMenuController>();
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
    }

    /// <summary>
    /// ClearInvitedPlayer runs before isOwner is set, so its UpdatePlayButton may use the old role;
    /// SetMap(0) later refreshes the button again for the owner.
    /// </summary>
    private void OnEnable()
    {
        ClearInvitedPlayer();
        isOwner = true;
        playerInvited = false;
        MapSelector.ButtonSelectMap.interactable = true;
        // The stored value is a Unix time in milliseconds, so any value above zero starts the
        // countdown, even one already in the past, which then shows zero.
        if (SmartFoxConnection.LoggedInUser.RepeatDeclineInvitationTimeout > 0)
        {
            StartTimeout();
        }
        SetMap(0); // Default map is chosen

        OwnerSlot.ModelAnimator.runtimeAnimatorController = stanceAnimationControllers[UnityEngine.Random.Range(0, stanceAnimationControllers.Count)];
        InvitedSlot.ModelAnimator.runtimeAnimatorController = stanceAnimationControllers[UnityEngine.Random.Range(0, stanceAnimationControllers.Count)];
        // Redraws until the two slots differ, so the list needs at least two distinct controllers
        // or this loop never ends.
        while (InvitedSlot.ModelAnimator.runtimeAnimatorController == OwnerSlot.ModelAnimator.runtimeAnimatorController)
        {
            InvitedSlot.ModelAnimator.runtimeAnimatorController = stanceAnimationControllers[UnityEngine.Random.Range(0, stanceAnimationControllers.Count)];
        }
        // Only the last controller in the list sets UsesStanceDPosition; each slot is checked
        // apart from the other.
        if (OwnerSlot.ModelAnimator.runtimeAnimatorController == stanceAnimationControllers[stanceAnimationControllers.Count - 1])
        {
            OwnerSlot.UserModel.UsesStanceDPosition = true;
        }
        else
        {
            OwnerSlot.UserModel.UsesStanceDPosition = false;
        }
        if (InvitedSlot.ModelAnimator.runtimeAnimatorController == stanceAnimationControllers[stanceAnimationControllers.Count - 1])
        {
            InvitedSlot.UserModel.UsesStanceDPosition = true;
        }
        else
        {
            InvitedSlot.UserModel.UsesStanceDPosition = false;
        }

        OwnerSlot.DisplayLocalUser();

        UpdatePlayButton();
        if (MainMenuSwitcher.Instance.OnPartyRoomEnter != null)
        {
            MainMenuSwitcher.Instance.OnPartyRoomEnter();
        }
    }

    private void OnDisable()
    {
        if (MainMenuSwitcher.Instance.OnPartyRoomLeave != null)
        {
            MainMenuSwitcher.Instance.OnPartyRoomLeave();
        }
    }

    public void SetInvitedPlayer(GameRoomPlayer player)
    {
        invitedPlayer = player;

        DisplayInvitedPlayer(invitedPlayer);
    }

    /// <summary>
    /// Shows the guest slot and draws the player, but leaves invitedPlayer and playerInvited as
    /// they are; SetInvitedPlayer also stores the player.
    /// </summary>
    public void DisplayInvitedPlayer(GameRoomPlayer player)
    {
        EmptySlot.SetActive(false);
        InvitedPlayerSlot.SetActive(true);

        InvitedSlot.DisplayGameRoomPlayer(player);

        UpdatePlayButton();
    }

    /// <summary>
    /// Resets the guest and all join state; CheckAllPlayersJoined then drops the input block
    /// because playersJoined is zero.
    /// </summary>
    public void ClearInvitedPlayer()
    {
        invitedPlayer = null;

        playersJoined = 0;
        localPlayerJoined = false;
        playerInvited = false;
        EmptySlot.SetActive(true);
        InvitedPlayerSlot.SetActive(false);

        UpdatePlayButton();
        CheckAllPlayersJoined();
    }

    public void InitializeFromSFS(Sfs2X.Entities.Data.ISFSObject sfsObject)
    {
        // The key "invitingPlayer" appears only when someone invited the local user, so its
        // absence makes the local user the owner.
        isOwner = !sfsObject.ContainsKey("invitingPlayer");
        if (isOwner)
        {
            // Display current user local info
            OwnerSlot.DisplayLocalUser();

            Sfs2X.Entities.Data.ISFSArray otherPlayers = sfsObject.GetSFSArray("otherPlayers");
            // Only the first entry of otherPlayers is shown, since a duel has one guest.
            if (otherPlayers.Count > 0)
            {
                EmptySlot.SetActive(false);
                InvitedPlayerSlot.SetActive(true);

                GameRoomPlayer player = new GameRoomPlayer(otherPlayers.GetSFSObject(0));
                InvitedSlot.DisplayGameRoomPlayer(player);

                playerInvited = true;
            }
            else
            {
                EmptySlot.SetActive(true);
                InvitedPlayerSlot.SetActive(false);

                playerInvited = false;
            }
        }
        else
        {
            // Display info of player who invited current user
            GameRoomPlayer invitingPlayer = new GameRoomPlayer(sfsObject.GetSFSObject("invitingPlayer"));
            OwnerSlot.DisplayGameRoomPlayer(invitingPlayer);

            EmptySlot.SetActive(false);
            InvitedPlayerSlot.SetActive(true);

            // Display current user local info
            InvitedSlot.DisplayLocalUser();
        }

        // Only the owner may change the map; a guest just sees the server's choice.
        MapSelector.ButtonSelectMap.interactable = isOwner;

        SetMap(sfsObject.GetInt("map"));

        UpdatePlayButton();
    }

    /// <summary>
    /// The local slot's button is used: the owner's slot for an owner, the guest's slot for a
    /// guest. A guest always sees it, and an owner sees it only once someone was invited.
    /// </summary>
    private void UpdatePlayButton()
    {
        Button activeButton = isOwner ? OwnerSlot.ButtonPlay : InvitedSlot.ButtonPlay;
        activeButton.gameObject.SetActive(!isOwner || playerInvited);
        activeButton.GetComponent<Image>().color = localPlayerJoined ? Color.grey : PlayButtonActiveColor;
        activeButton.interactable = !localPlayerJoined;
    }

    public void StartTimeout()
    {
        // Milliseconds since the Unix epoch, in the same unit as RepeatDeclineInvitationTimeout. A
        // timeout 125,700 ms ahead gives secondsToTimeout = 125.7.
        double currentServerTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        secondsToTimeout = (SmartFoxConnection.LoggedInUser.RepeatDeclineInvitationTimeout - currentServerTime) / 1000d;
        ButtonInvite.SetActive(false);
        ButtonTimeout.SetActive(true);
        countdown = StartCoroutine(CountdownToTimeout());
    }

    /// <summary>
    /// StopCoroutine is called only when a countdown was started and this object is active itself;
    /// the buttons switch back in either case.
    /// </summary>
    public void EndTimeout()
    {
        if (countdown != null && gameObject.activeSelf)
        {
            StopCoroutine(countdown);
        }
        ButtonInvite.SetActive(true);
        ButtonTimeout.SetActive(false);
    }

    private void UpdateTimeoutTimer()
    {
        if (secondsToTimeout < 0)
        {
            secondsToTimeout = 0;
        }
        // For 125.7 s this gives FloorToInt(2.095) = 2 minutes, and (int)(125.7 % 60) = 5 seconds.
        int minutes = Mathf.FloorToInt((float)secondsToTimeout / 60) % 60;
        int seconds = (int)(secondsToTimeout % 60);
        ButtonTimeout.GetComponentInChildren<Text>().text = minutes + "м " + seconds + "с";
    }

    /// <summary>
    /// Draws at once, then each second takes one off and draws again. The loop ends when the value
    /// reaches zero or less, and UpdateTimeoutTimer shows negative values as zero.
    /// </summary>
    private IEnumerator CountdownToTimeout()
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
    /// Afterwards the shared Players list holds one entry, the current invitedPlayer reference.
    /// </summary>
    public void StoreGameRoomData()
    {
        SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Clear();
        SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Add(invitedPlayer);
    }

    /// <summary>
    /// Restores only the field from the first stored entry; nothing is redrawn, and an empty list
    /// leaves invitedPlayer as it was.
    /// </summary>
    public void LoadGameRoomData()
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Count > 0)
        {
            invitedPlayer = SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players[0];
        }
    }

    /// <summary>
    /// Changing the map clears every join, so a player who joined on the old map has to join again.
    /// </summary>
    public void SetMap(int mapId)
    {
        chosenMap = mapId;
        MapSelector.DisplayMap(chosenMap);
        
        ResetPlayersJoinStatus();
    }

    /// <summary>
    /// Counts the local join before CheckAllPlayersJoined runs, so if the other player joined
    /// first, the count reaches two here and input is blocked.
    /// </summary>
    public void JoinGame()
    {
        playersJoined++;
        localPlayerJoined = true;
        serverConnector.JoinGame();

        UpdatePlayButton();
        CheckAllPlayersJoined();
    }

    /// <summary>
    /// The remote player's slot is the one the local user doesn't own: the guest slot for an owner,
    /// the owner slot for a guest.
    /// </summary>
    public void OnPlayerJoinedGame(Sfs2X.Entities.Data.ISFSObject sfsObject)
    {
        playersJoined++;
        UpdatePlayButton();
        (isOwner ? InvitedSlot : OwnerSlot).OnPlayerJoined();
        CheckAllPlayersJoined();
    }

    private void ResetPlayersJoinStatus()
    {
        playersJoined = 0;
        localPlayerJoined = false;
        UpdatePlayButton();
        (isOwner ? InvitedSlot : OwnerSlot).ResetJoinStatus();
        CheckAllPlayersJoined();
    }

    private void CheckAllPlayersJoined()
    {
        // Input is blocked only when exactly two joins have been counted, and unblocked when the
        // count is reset (a map change, the guest leaving, the dialog opening again).
        if (playersJoined == maxPlayers)
        {
            PanelBlockInput.SetActive(true);
        }
        else
        {
            PanelBlockInput.SetActive(false);
        }
    }

    public void SelectMap()
    {
        // The picker callback sets the map locally, which resets joins, and then tells the server
        // the new map id.
        MainMenuController.Instance.SelectMap((Map map) =>
        {
            SetMap(map.MapId);
            MainMenuServerConnector.Instance.ChangeGameMap(map.MapId);
        }, LocalizationManager.GetTranslation("Select Map/btn_select"));
    }

    /// <summary>
    /// The dialog's callbacks are assigned, not added, so opening it again replaces them rather
    /// than stacking them.
    /// </summary>
    public void InvitePlayer()
    {
        PanelInvitePlayerDialog.SetActive(true);
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().OnInvite = InviteToDuel;
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().OnWithdraw = WithdrawInvitation;
    }

    /// <summary>
    /// Shows the waiting panel, sends the invite and binds the connector's accept and decline
    /// callbacks to this dialog.
    /// </summary>
    private void InviteToDuel(int playerId)
    {
        PanelAwaitingInvitationResponseDialog.SetActive(true);
        serverConnector.InvitePlayerToDuel(playerId);
        serverConnector.AcceptGameInvitationCallback = OnInvitationAccepted;
        serverConnector.DeclineInvitationCallback = OnInvitationDeclined;
    }

    private void WithdrawInvitation()
    {
        serverConnector.WithdrawInvitation();
        PanelAwaitingInvitationResponseDialog.SetActive(false);
    }

    /// <summary>
    /// The local variable hides the field, which is set through this. playerInvited is set after
    /// DisplayInvitedPlayer has run UpdatePlayButton, so a second call is needed to show the
    /// owner's play button.
    /// </summary>
    private void OnInvitationAccepted(Sfs2X.Entities.Data.ISFSObject sfsObject)
    {
        GameRoomPlayer invitedPlayer = new GameRoomPlayer(sfsObject);
        PanelAwaitingInvitationResponseDialog.SetActive(false);
        PanelInvitePlayerDialog.SetActive(false);
        this.invitedPlayer = invitedPlayer;
        DisplayInvitedPlayer(invitedPlayer);
        playerInvited = true;
        UpdatePlayButton();
    }

    /// <summary>
    /// Keeps the invite dialog open and reloads its player list, so the owner can pick someone
    /// else.
    /// </summary>
    private void OnInvitationDeclined(Sfs2X.Entities.Data.ISFSObject sfsObject)
    {
        PanelAwaitingInvitationResponseDialog.SetActive(false);
        PanelInvitePlayerDialog.GetComponent<InvitePlayerDialogController>().LoadPlayersList();
        menuController.DisplayInformationMessage(LocalizationManager.GetTranslation("Battle/msg_invitation_decline"));
    }

    /// <summary>
    /// One side's widgets. In DisplayLocalUser and DisplayGameRoomPlayer the play and waiting
    /// buttons are switched in opposite ways, while OnPlayerJoined and ResetJoinStatus switch
    /// between waiting and ready.
    /// </summary>
    [Serializable]
    public class UserSlot
    {
        public GameRoomUserDisplay UserDisplay;
        public MainMenuCharacterModel UserModel;
        public Animator ModelAnimator;
        public Button ButtonPlay;
        public Button ButtonWaiting;
        public GameObject ObjectReady;

        public void DisplayLocalUser()
        {
            UserDisplay.DisplayLocalUserInfo();
            UserModel.BuildCharacterModelFromLocalUser();

            ButtonPlay.gameObject.SetActive(true);
            ButtonWaiting.gameObject.SetActive(false);
            ObjectReady.SetActive(false);
        }

        public void DisplayGameRoomPlayer(GameRoomPlayer player)
        {
            UserDisplay.DisplayGameRoomPlayerInfo(player);
            UserModel.BuildCharacterModelFromGameRoomPlayer(player);

            ButtonPlay.gameObject.SetActive(false);
            ButtonWaiting.gameObject.SetActive(true);
            ObjectReady.SetActive(false);
        }

        public void OnPlayerJoined()
        {
            ButtonWaiting.gameObject.SetActive(false);
            ObjectReady.SetActive(true);
        }

        public void ResetJoinStatus()
        {
            ButtonWaiting.gameObject.SetActive(true);
            ObjectReady.SetActive(false);
        }
    }
}
