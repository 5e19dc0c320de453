using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main menu hub: the header (name, avatar, rank, level, VIP, money, diamonds, energy, markers),
/// the shared dialogs other screens ask for, the panels opened for a player, squad or shop tab,
/// and what the menu starts on entering it after a login or a battle. It also owns the
/// connector's header pushes and the game-room pushes, which it routes to the duel and party
/// dialogs.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    public static MainMenuController Instance { get; private set; }

    [Header("Header")]
    public Text UsernameText;
    public Image AvatarImage;
    public Image RankImage;
    public Text RankText;
    public Image RankProgressBar;
    public Text LevelText;
    public Image VipImage;
    public Text VipText;
    public Text MoneyText;
    public Text DiamondsText;
    public Text EnergyText;
    public Text UsersOnlineText;

    [Header("Markers")]
    public GameObject NotificationsMarker;
    public GameObject UnclaimedAchievementsMarker;
    public GameObject UnreadSquadChatMarker;
    public Text UnreadSquadChatText;

    [Header("Dialogs")]
    public ConfirmationDialog ConfirmationDialog;
    public SimpleMessageDialog SimpleMessageDialog;
    /// <summary>
    /// A second message dialog for messages that show a rank icon, so the icon never stays on the
    /// plain message dialog.
    /// </summary>
    public SimpleMessageDialog RankMessageDialog;
    public LevelUpDialogController LevelUpDialog;
    public BattleStatsDialogController BattleStatsDialog;
    public DailyMissionCompletedDialog DailyMissionCompletedDialog;
    public DailyRewardsController DailyRewardsDialog;
    public DailyDiamondsSubscriptionDialogController DailyDiamondsSubscriptionDialog;
    public ReceiveInvitationDialogController ReceiveInvitationDialog;
    /// <summary>
    /// Covers the screen while a map scene loads; carries a LoadingScreenMapInfo.
    /// </summary>
    public GameObject LoadingPanel;

    [Header("Screens")]
    public UserInfoController UserInfo;
    public SquadInfoController SquadInfo;
    public AchievementsController Achievements;
    public ShopController Shop;
    public DuelDialogController DuelDialog;
    public PartyDialogController PartyDialog;

    [Header("Controllers")]
    public MainMenuServerConnector serverConnector;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SetupServerCallbacks();
        SetupProfileReloadedCallback();
        UpdateResourcesDisplay();
        UpdateUsersOnlineDisplay();

        // The profile is fetched again on every entry, so the values a battle changed (money,
        // rank, level) are in place before the battle stats dialog hands on to the rank and level
        // rewards.
        serverConnector.ReloadProfileInfo();

        Purchaser.Instance.InitializePurchasing();

        LoggedInUserData user = SmartFoxConnection.LoggedInUser;

        // The terms stay in force: the dialog comes back on every entry until they are accepted.
        if (!user.AcceptedLicense)
        {
            ComponentGetter.Instance.PanelAcceptLicense.gameObject.SetActive(true);
        }

        // A profile that has not done the tutorial goes straight into it once the terms are
        // accepted. Everything else waits for the menu entry after it.
        if (!user.TutorialDone)
        {
            StartCoroutine(StartTutorialWhenLicenseAccepted());
            return;
        }

        if (user.BattleStats.ShouldBeShown)
        {
            BattleStatsDialog.gameObject.SetActive(true);
            BattleStatsDialog.DisplayBattleStats();
        }

        // Gifts and daily claims are shown once per login, not again after each battle.
        if (user.JustEnteredGame)
        {
            user.JustEnteredGame = false;

            ComponentGetter.Instance.PanelReceiveGift.DisplayCurrentProfileGifts();

            if (user.CanClaimDailyReward)
            {
                DailyRewardsDialog.gameObject.SetActive(true);
            }

            if (user.CanClaimDailyDiamondsSubscription)
            {
                DailyDiamondsSubscriptionDialog.gameObject.SetActive(true);
            }
        }
    }

    #region Dialogs

    public void DisplayConfirmationDialog(string message, Action onConfirm, Action onCancel)
    {
        ConfirmationDialog.SetQuestionMessage(message);
        ConfirmationDialog.onConfirm = onConfirm;
        ConfirmationDialog.onCancel = onCancel;
        ConfirmationDialog.gameObject.SetActive(true);
    }

    public void DisplayErrorMessage(string message)
    {
        DisplayMessage(SimpleMessageDialog, message, HideSimpleMessage);
    }

    public void DisplayInformationMessage(string message)
    {
        DisplayMessage(SimpleMessageDialog, message, HideSimpleMessage);
    }

    /// <summary>
    /// The dialog stays open when the user closes it, so onClose can show the next message in it
    /// with a cross-fade; HideSimpleMessage closes it.
    /// </summary>
    public void DisplaySimpleMessage(string message, Action onClose)
    {
        DisplayMessage(SimpleMessageDialog, message, onClose);
    }

    /// <summary>
    /// Shows the message at once, without the cross-fade from a message already shown.
    /// </summary>
    public void DisplaySimpleMessageImmediate(string message)
    {
        SimpleMessageDialog.ClearOldMessage();
        DisplayMessage(SimpleMessageDialog, message, HideSimpleMessage);
    }

    public void DisplaySimpleMessageWithRank(string message, int rank, Action onClose)
    {
        RankMessageDialog.DisplaySprite(IconRepository.Instance.GetUserRankIcon(rank));
        DisplayMessage(RankMessageDialog, message, () =>
        {
            HideSimpleMessage();
            onClose();
        });
    }

    public void ClearSimpleMessage()
    {
        SimpleMessageDialog.ClearOldMessage();
        RankMessageDialog.ClearOldMessage();
    }

    public void HideSimpleMessage()
    {
        SimpleMessageDialog.gameObject.SetActive(false);
        RankMessageDialog.gameObject.SetActive(false);
    }

    public void DisplayNotEnoughMoney()
    {
        DisplayErrorMessage(LocalizationManager.GetTranslation("Messages/not_enough_money"));
    }

    public void DisplayNotEnoughRubies()
    {
        DisplayErrorMessage(LocalizationManager.GetTranslation("Messages/not_enough_rubies"));
    }

    private void DisplayMessage(SimpleMessageDialog dialog, string message, Action onClose)
    {
        // A closed dialog starts without the cross-fade; an open one fades to the new text.
        if (!dialog.gameObject.activeInHierarchy)
        {
            dialog.ClearOldMessage();
        }
        dialog.DisplayMessage(message);
        dialog.OnClose = onClose;
        dialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// One rank-up dialog per rank gained above oldRank, each opening the next when closed; onDone
    /// runs after the last, or at once when no rank was gained.
    /// </summary>
    public void DisplayRankRewards(int oldRank, Action onDone)
    {
        RankUpDialogController dialog = ComponentGetter.Instance.PanelNewRank;
        int rank = oldRank;
        Action displayNextRank = null;
        displayNextRank = () =>
        {
            rank++;
            if (rank > SmartFoxConnection.LoggedInUser.Rank)
            {
                onDone();
                return;
            }
            dialog.OnClose = displayNextRank;
            dialog.gameObject.SetActive(true);
            dialog.DisplayRewardsForRank(rank);
        };
        displayNextRank();
    }

    public void DisplayLevelUpDialog(int level, Action onClose)
    {
        LevelUpDialog.OnClose = onClose;
        LevelUpDialog.gameObject.SetActive(true);
        LevelUpDialog.DisplayRewardsForLevel(level);
    }

    /// <summary>
    /// Asks the server which daily missions were completed and shows them one after another.
    /// </summary>
    public void CheckDailyMissionsCompletion()
    {
        serverConnector.GetCompletedDailyMissions(result =>
        {
            ISFSArray missions = result.GetSFSArray("completedMissions");
            int index = -1;
            Action displayNextMission = null;
            displayNextMission = () =>
            {
                index++;
                if (index >= missions.Count)
                {
                    return;
                }
                DailyMissionCompletedDialog.OnClose = displayNextMission;
                DailyMissionCompletedDialog.gameObject.SetActive(true);
                DailyMissionCompletedDialog.DisplayMissionInfo(new DailyMission(missions.GetSFSObject(index)));
            };
            displayNextMission();
        });
    }

    public void ExitFromGame()
    {
        DisplayConfirmationDialog(LocalizationManager.GetTranslation("Main Menu/msg_confirm_exit"), () =>
        {
            Application.Quit();
        }, () => { });
    }

    #endregion

    #region Panels

    public void DisplayUserInfoPanel(int userId)
    {
        UserInfo.userId = userId;
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.profilePanel);
        UserInfo.DisplayUserInfo();
    }

    public void DisplaySquadInfoPanel(int squadId)
    {
        SquadInfo.squadId = squadId;
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.squadPanel);
        SquadInfo.DisplaySquadInfo();
    }

    public void DisplayAchievements(int userId)
    {
        // The achievements screen loads its list for userId when it is enabled.
        Achievements.userId = userId;
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.achivementsPanel);
    }

    public void SwitchToMainMenuPanel()
    {
        MainMenuSwitcher.Instance.OpenMainMenu();
    }

    public void OpenShopAvatars()
    {
        ComponentGetter.Instance.PopupSelectAvatar.SetActive(false);
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.shopPanel);
        Shop.OpenTabAvatars();
    }

    public void OpenShopEmblems()
    {
        ComponentGetter.Instance.PopupSelectSquadIcon.gameObject.SetActive(false);
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.shopPanel);
        Shop.OpenTabEmblems();
    }

    /// <summary>
    /// Opens the map panel over the current one. Its map tiles (GameRoomMapSelector) show the
    /// server's maps in order, each button labelled buttonLabel and usable from the map's level;
    /// a click closes the panel and hands the map to onSelect.
    /// </summary>
    public void SelectMap(Action<Map> onSelect, string buttonLabel)
    {
        GameObject panel = ComponentGetter.Instance.PanelSelectMap;
        GameRoomMapSelector[] mapTiles = panel.GetComponentsInChildren<GameRoomMapSelector>(true);
        List<Map> maps = new List<Map>(SmartFoxConnection.ServerData.Maps.Values);
        for (int i = 0; i < mapTiles.Length; i++)
        {
            mapTiles[i].gameObject.SetActive(i < maps.Count);
            if (i >= maps.Count)
            {
                continue;
            }

            Map map = maps[i];
            mapTiles[i].DisplayMap(map.MapId);
            Button button = mapTiles[i].ButtonSelectMap;
            button.GetComponentInChildren<Text>().text = buttonLabel;
            button.interactable = map.canBeChosen;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                MainMenuSwitcher.Instance.BackStepMenu();
                onSelect(map);
            });
        }

        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(panel);
    }

    /// <summary>
    /// The fight-mode panel's buttons for a game the server finds (the game type as its int, as a
    /// button passes it): the map panel opens, and a map whose energy cost the player has is
    /// played.
    /// </summary>
    public void FindGame(int gameType)
    {
        SelectMap(map =>
        {
            if (SmartFoxConnection.LoggedInUser.Energy < map.EnergyCost)
            {
                DisplayErrorMessage(LocalizationManager.GetTranslation("Battle/no_energy"));
                return;
            }
            // As in GameplayServerConnector.ToBattle, the callback is assigned before the request
            // goes out; the reply names the room and the game type, the map is the one asked for.
            serverConnector.CreateFindGameCallback = data =>
            {
                EnterBattle(data.GetUtfString("openRoom"), (Constants.GameType)data.GetInt("gameType"), map, true);
            };
            serverConnector.CreateOrFindGame(map.MapId, (Constants.GameType)gameType);
        }, LocalizationManager.GetTranslation("Main Menu/button_battle"));
    }

    #endregion

    #region Header

    /// <summary>
    /// Redraws the player part of the header and the markers from the logged-in profile.
    /// </summary>
    public void UpdateCurrentUserInfo()
    {
        LoggedInUserData user = SmartFoxConnection.LoggedInUser;

        UsernameText.text = user.GetPrintName();

        AvatarImage.sprite = IconRepository.Instance.GetAvatarIcon(user.Avatar);
        UIEffectsController avatarEffect = AvatarImage.GetComponent<UIEffectsController>();
        if (avatarEffect != null)
        {
            avatarEffect.SetUIEffectByString(SmartFoxConnection.ServerData.Avatars[user.Avatar].Effect);
        }

        RankImage.sprite = IconRepository.Instance.GetUserRankIcon(user.Rank);
        RankText.text = LocalizationManager.GetTranslation("user_rank_" + user.Rank);
        RankProgressBar.fillAmount = (float)user.RankProgress / SmartFoxConnection.ServerData.GetScoreForNextRank(user.Rank);
        LevelText.text = LocalizationManager.GetTranslation("Equipment/level") + " " + user.Level;

        VipImage.sprite = IconRepository.Instance.GetVipStatusIcon(user.VipStatus);
        VipText.text = "VIP " + user.VipStatus;

        UpdateNotificationsMarker();
    }

    public void UpdateResourcesDisplay()
    {
        MoneyText.text = SmartFoxConnection.LoggedInUser.Money.ToString();
        DiamondsText.text = SmartFoxConnection.LoggedInUser.Diamonds.ToString();
        EnergyText.text = SmartFoxConnection.LoggedInUser.Energy + "/" + SmartFoxConnection.ServerData.MaxEnergy;
    }

    public void UpdateNotificationsMarker()
    {
        LoggedInUserData user = SmartFoxConnection.LoggedInUser;
        NotificationsMarker.SetActive(user.NewSquadInvites);
        UnclaimedAchievementsMarker.SetActive(user.UnclaimedAchievements);
        UnreadSquadChatMarker.SetActive(user.UnreadSquadChatMessages > 0);
        UnreadSquadChatText.text = user.UnreadSquadChatMessages.ToString();
    }

    public void ClearUnreadSquadChatMessages()
    {
        SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages = 0;
        UpdateNotificationsMarker();
    }

    public void UpdateCharacterModel()
    {
        // The weapon panel hides the model, so the search includes inactive objects.
        MainMenuSwitcher.Instance.playerCharacter3D.GetComponentInChildren<MainMenuCharacterModel>(true).BuildCharacterModelFromLocalUser();
    }

    /// <summary>
    /// Makes every later profile reload redraw the header and rebuild the character model, and
    /// does both now for the reload the caller has just received.
    /// </summary>
    public void SetupProfileReloadedCallback()
    {
        serverConnector.SetProfileReloadedCallback(OnProfileReloaded);
        OnProfileReloaded();
    }

    private void OnProfileReloaded()
    {
        UpdateCurrentUserInfo();
        UpdateResourcesDisplay();
        UpdateCharacterModel();
    }

    private void UpdateUsersOnlineDisplay()
    {
        UsersOnlineText.text = SmartFoxConnection.ServerData.UsersOnline.ToString();
    }

    #endregion

    #region Server pushes

    private void SetupServerCallbacks()
    {
        // Header pushes carry the new value under the same key as the profile.
        serverConnector.SetMoneyUpdateCallback(data => { SmartFoxConnection.LoggedInUser.Money = data.GetInt("money"); UpdateResourcesDisplay(); });
        serverConnector.SetDiamondsUpdateCallback(data => { SmartFoxConnection.LoggedInUser.Diamonds = data.GetInt("diamonds"); UpdateResourcesDisplay(); });
        serverConnector.SetEnergyUpdateCallback(data => { SmartFoxConnection.LoggedInUser.Energy = data.GetInt("energy"); UpdateResourcesDisplay(); });
        serverConnector.SetRankUpdateCallback(data =>
        {
            SmartFoxConnection.LoggedInUser.Rank = data.GetInt("rank");
            SmartFoxConnection.LoggedInUser.RankProgress = data.GetInt("rankProgress");
            UpdateCurrentUserInfo();
        });
        serverConnector.SetLevelUpdateCallback(data =>
        {
            SmartFoxConnection.LoggedInUser.Level = data.GetInt("level");
            SmartFoxConnection.LoggedInUser.Experience = data.GetInt("experience");
            UpdateCurrentUserInfo();
        });
        serverConnector.SetAchievementsUpdateCallback(data =>
        {
            SmartFoxConnection.LoggedInUser.AchievementsObtained = data.GetInt("achievementsObtained");
            SmartFoxConnection.LoggedInUser.UnclaimedAchievements = data.GetBool("unclaimedAchievements");
            UpdateNotificationsMarker();
        });
        // The connector has already stored the VIP status and the users-online count.
        serverConnector.SetVipStatusUpdateCallback(data => { UpdateCurrentUserInfo(); });
        serverConnector.SetUsersOnlineUpdateCallback(data => { UpdateUsersOnlineDisplay(); });
        serverConnector.SetNewSquadChatMessageCallback(data =>
        {
            SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages++;
            UpdateNotificationsMarker();
        });

        // A lost connection is re-established and logged in again; the connector sends
        // startSession, and the profile is then fetched as after the first login. When the
        // server cannot be reached, Authorization shows that it is unable to connect.
        serverConnector.SetConnectionLostCallback(evt => { serverConnector.AttemptConnect(); });
        serverConnector.SetConnectionErrorCallback(() =>
        {
            // Once only: the connector's listeners stay on the connection Authorization tries
            // next, and its failure would load the scene again.
            serverConnector.SetConnectionErrorCallback(null);
            SceneManager.LoadScene("Authorization");
        });
        serverConnector.SetLoggedInCallback(evt => { serverConnector.ReloadProfileInfo(); });

        // Game rooms.
        serverConnector.GameInvitationCallback = data =>
        {
            ReceiveInvitationDialog.gameObject.SetActive(true);
            ReceiveInvitationDialog.DisplayInvitationInfo(data);
        };
        serverConnector.WithdrawInvitationCallback = data => { ReceiveInvitationDialog.gameObject.SetActive(false); };
        serverConnector.PlayerEnterGameRoomCallback = OnEnterGameRoom;
        serverConnector.PlayerJoinedGameCallback = data =>
        {
            if (DuelDialog.gameObject.activeInHierarchy) DuelDialog.OnPlayerJoinedGame(data);
            if (PartyDialog.gameObject.activeInHierarchy) PartyDialog.OnPlayerJoinedGame(data);
        };
        serverConnector.PlayerLeftGameRoomCallback = data =>
        {
            if (DuelDialog.gameObject.activeInHierarchy) DuelDialog.ClearInvitedPlayer();
            if (PartyDialog.gameObject.activeInHierarchy) PartyDialog.OnPlayerLeave(data.GetInt("playerId"));
        };
        serverConnector.ChangeGameTypeCallback = data =>
        {
            if (PartyDialog.gameObject.activeInHierarchy) PartyDialog.SetGameType((Constants.GameType)data.GetInt("gameType"));
        };
        serverConnector.ChangeGameMapCallback = data =>
        {
            if (DuelDialog.gameObject.activeInHierarchy) DuelDialog.SetMap(data.GetInt("map"));
            if (PartyDialog.gameObject.activeInHierarchy) PartyDialog.SetMap(data.GetInt("map"));
        };
        serverConnector.RepeatDeclineTimeoutCallback = data =>
        {
            SmartFoxConnection.LoggedInUser.RepeatDeclineInvitationTimeout = data.GetLong("repeatDeclineTimeout");
            // The countdown runs as a coroutine, so only an open dialog starts it; the duel
            // dialog starts it itself when it opens.
            if (DuelDialog.gameObject.activeInHierarchy) DuelDialog.StartTimeout();
            if (PartyDialog.gameObject.activeInHierarchy) PartyDialog.StartTimeout();
        };
        serverConnector.RepeatDeclineTimeoutEndCallback = data =>
        {
            SmartFoxConnection.LoggedInUser.RepeatDeclineInvitationTimeout = 0;
            DuelDialog.EndTimeout();
            PartyDialog.EndTimeout();
        };
        serverConnector.GameRoomClosedCallback = data =>
        {
            ReceiveInvitationDialog.gameObject.SetActive(false);
            if (DuelDialog.gameObject.activeInHierarchy || PartyDialog.gameObject.activeInHierarchy)
            {
                SwitchToMainMenuPanel();
            }
        };
        serverConnector.GameRoomStartedCallback = data =>
        {
            EnterBattle(data.GetUtfString("openRoom"), (Constants.GameType)data.GetInt("gameType"), SmartFoxConnection.ServerData.Maps[data.GetInt("map")], false);
        };
    }

    /// <summary>
    /// The room data (map, game type, otherPlayers and, for a guest, invitingPlayer) opens the
    /// duel or party room and fills it.
    /// </summary>
    private void OnEnterGameRoom(ISFSObject data)
    {
        bool isDuel = (Constants.GameType)data.GetInt("gameType") == Constants.GameType.Duel;
        GameObject roomPanel = isDuel ? MainMenuSwitcher.Instance.duelGameRoomPanel : MainMenuSwitcher.Instance.partyGameRoomPanel;
        if (!roomPanel.activeInHierarchy)
        {
            MainMenuSwitcher.Instance.OpenPanel(roomPanel);
        }

        if (isDuel)
        {
            DuelDialog.InitializeFromSFS(data);
        }
        else
        {
            PartyDialog.InitializeFromSFS(data);
        }
    }

    /// <summary>
    /// Joins the game room and loads its map, as GameplayServerConnector.ToBattle does; a game found
    /// with createOrFindGame is joined in progress, a started game room waits for its players.
    /// </summary>
    private void EnterBattle(string roomName, Constants.GameType gameType, Map map, bool joiningInProgress)
    {
        SmartFoxConnection.Connection.Send(new JoinRoomRequest(roomName));

        LoggedInUserData user = SmartFoxConnection.LoggedInUser;
        user.BattleStats = new BattleStats();
        user.CurrentGameRoomName = roomName;
        user.CurrentGameType = gameType;
        user.CurrentGamePlayerId = -1;
        user.RunningServerSideLogic = true;
        user.JoiningGameInProgress = joiningInProgress;

        LoadingPanel.SetActive(true);
        LoadingPanel.GetComponent<LoadingScreenMapInfo>().DisplayMapInfo(map, gameType);
        SceneManager.LoadSceneAsync(map.Scene);
    }

    #endregion

    #region Tutorial

    private IEnumerator StartTutorialWhenLicenseAccepted()
    {
        while (!SmartFoxConnection.LoggedInUser.AcceptedLicense)
        {
            yield return null;
        }

        // The tutorial is played on the first map; it ends in GameplayServerConnector.ToBattle,
        // which starts the first real battle there.
        Map map = SmartFoxConnection.ServerData.Maps[0];
        SmartFoxConnection.LoggedInUser.TutorialActive = true;
        LoadingPanel.SetActive(true);
        LoadingPanel.GetComponent<LoadingScreenMapInfo>().DisplayMapInfo(map, SmartFoxConnection.LoggedInUser.CurrentGameType);
        SceneManager.LoadSceneAsync(map.Scene);
    }

    #endregion
}
