/*
 * Fills a profile panel for the player whose id is in userId and handles the friend, gift, squad
 * and navigation actions on it. DisplayUserInfo first sets the buttons that depend only on whether
 * the profile is the viewer's own. It then requests the profile from the server. The reply becomes
 * userData, which UpdateUserInfo copies into labels, icons and lists, and from which
 * DisplayPermittedActions derives the squad buttons. Squad actions refetch the panel after the
 * server reports success, while friend changes refresh only the action buttons. The nested
 * EventAwardsDisplay draws one row of gold, silver and bronze cup counts.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoController : MonoBehaviour
{
    public GameObject ContentArea;

    public TabsController Tabs;

    public UserProfileWeaponsController WeaponsController;

    [Header("Profile Info")]
    public Image Avatar;
    public Image Rank;
    public Text Level;
    public Image ImageVipStatus;
    public Text TextVipStatus;
    public Text UserNameText;
    public Image Flag;
    public Text RankDescText;
    public Text ScoreText;

    [Header("Squad Info")]
    public GameObject SquadMemberArea;
    public Text SquadRankText;
    public Text SquadNameText;
    public Image SquadEmblem;
    public Button ButtonInviteToSquad;

    public static string[] SquadRanks = { "РЯДОВОЙ", "БОЕЦ", "ОФИЦЕР", "ЗАМ. КОМАНДИРА", "КОМАНДИР" };

    [Header("Statistics")]
    public Text BattlesTotalDisplay;
    public Text BattlesTeamDisplay;
    public Text BattlesDuelDisplay;
    public Text WinsTotalDisplay;
    public Text WinsTeamDisplay;
    public Text WinsDuelDisplay;
    public Text KillsTotalDisplay;
    public Text KillsHeadshotsDisplay;
    public Text DeathsDisplay;
    public Text ShotsDisplay;
    public Text ShotsOnTargetDisplay;
    public Text AccuracyDisplay;
    public Text AchievementsDisplay;
    public Text ProfileViewsDisplay;

    [Header("Event Awards")]
    public EventAwardsDisplay SingleEventAwards;
    public EventAwardsDisplay SquadEventAwards;

    [Header("Battles")]
    public ScrollRect PlayerBattlesScrollView;

    [Header("Squads")]
    public ScrollRect InvitesScrollView;
    public ScrollRect SquadHistoryScrollView;
    public GameObject SquadRequestInviteArea;
    public Text RequestInviteStatusText;
    public Button ButtonInvite;
    public Button ButtonRejectRequest;
    public Button ButtonLeave;

    [Header("Online")]
    public Text OnlineText;
    public Text LastTimeIngameText;

    [Header("Profile Actions")]
    public GameObject PersonalProfileActions;
    public GameObject OtherUserProfileActions;
    public Button ButtonEditProfile;
    [SerializeField]
    private Button buttonEditAvatar;
    public Button ButtonFriendUnfriend;
    [SerializeField]
    private Button buttonGiveGift;

    [Header("Friends")]
    public Image ImageFriendUnfriend;
    public Sprite IconAddFriend;
    public Sprite IconRemoveFriend;
    public Color ColorAddFriend;
    public Color ColorRemoveFriend;

    [Header("Resources")]
    public GameObject InviteEntryPrefab;
    public GameObject SquadHistoryEntryPrefab;
    public GameObject PlayerBattleEntryPrefab;

    [Header("Controllers")]
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Id of the profile owner. It must be set before DisplayUserInfo or GetUserInfoFromServer,
    /// which send it to the server. It is also compared with the logged-in user to choose between
    /// own-profile and other-profile buttons.
    /// </summary>
    public int userId;
    /// <summary>
    /// Last successful server reply for userId. It keeps its previous value while a request is
    /// pending or after one fails, and the squad and navigation handlers read it.
    /// </summary>
    public UserData userData;

    /// <summary>
    /// Runs each time the panel is enabled, so reopening the panel does not keep the tab chosen
    /// last time.
    /// </summary>
    void OnEnable()
    {
        Tabs.SwitchToFirstTab();
    }

    /// <summary>
    /// Entry point once userId is set. The profile buttons are decided locally at once, while the
    /// rest of the panel waits for the server reply.
    /// </summary>
    public void DisplayUserInfo()
    {
        DisplayProfileActions();
        GetUserInfoFromServer();
    }

    /// <summary>
    /// Displays buttons for available player actions in the context of current user profile
    /// </summary>
    public void DisplayProfileActions()
    {
        // Own profile: the edit buttons are on, and other-player actions and gifting are off. Any
        // other profile gets the reverse, plus a friend button set up for adding or removing.
        if (userId == SmartFoxConnection.LoggedInUser.UserId)
        {
            ButtonEditProfile.gameObject.SetActive(true);
            buttonEditAvatar.gameObject.SetActive(true);
            OtherUserProfileActions.SetActive(false);
            buttonGiveGift.gameObject.SetActive(false);
        }
        else
        {
            ButtonEditProfile.gameObject.SetActive(false);
            buttonEditAvatar.gameObject.SetActive(false);
            OtherUserProfileActions.SetActive(true);
            buttonGiveGift.gameObject.SetActive(true);
            // Label, tint and icon switch together: a listed friend shows the remove variant and
            // anyone else the add variant. OnChangeFriendStatus sends the matching request.
            if (SmartFoxConnection.LoggedInUser.Friends.Contains(userId))
            {
                ButtonFriendUnfriend.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("Profile/btn_remove_friend");
                ImageFriendUnfriend.color = ColorRemoveFriend;
                ImageFriendUnfriend.sprite = IconRemoveFriend;
            }
            else
            {
                ButtonFriendUnfriend.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("Profile/btn_add_friend");
                ImageFriendUnfriend.color = ColorAddFriend;
                ImageFriendUnfriend.sprite = IconAddFriend;
            }
        }
    }

    public void GetUserInfoFromServer()
    {
        // Content stays hidden and the shared loading panel shows until the reply arrives, so the
        // previous profile's data is not visible meanwhile.
        ContentArea.SetActive(false);
        ComponentGetter.Instance.LoadingFromServerPanel.SetActive(true);
        serverConnector.GetUserInfo(userId, result =>
         {
             if (result.GetBool("success"))
             {
                 userData = new UserData(result);
                 // WeaponsController's OnEnable reads Owner, so Owner is assigned as soon as the
                 // reply arrives, before ContentArea is shown again.
                 WeaponsController.Owner = userData;

                 // UpdateUserInfo must run before DisplayPermittedActions. UpdateUserInfo hides
                 // SquadRequestInviteArea, and swapping the calls would leave that area hidden
                 // even when a join request is pending.
                 UpdateUserInfo();
                 DisplayPermittedActions();
                 ContentArea.SetActive(true);
                 ComponentGetter.Instance.LoadingFromServerPanel.SetActive(false);
             }
             else
             {
                 // On failure the content stays hidden, the menu goes back one step and a
                 // not-found message appears. userData keeps its previous value.
                 ComponentGetter.Instance.LoadingFromServerPanel.SetActive(false);
                 MainMenuSwitcher.Instance.BackStepMenu();
                 MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Errors/user_account_not_found"));
             }
         });
    }

    /// <summary>
    /// Copies userData into the panel's labels, icons and award rows, and rebuilds the squad
    /// history and battle lists from scratch. It expects userData to hold a successful reply.
    /// </summary>
    public void UpdateUserInfo()
    {
        // Both squad areas start hidden: the squad check below reopens the member area,
        // DisplayPermittedActions the join request area.
        SquadMemberArea.SetActive(false);
        SquadRequestInviteArea.SetActive(false);

        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(userData.Avatar);
        // The avatar id indexes both the icon repository and the server avatar table. The table
        // entry supplies the effect name applied to the avatar image.
        var avatarData = SmartFoxConnection.ServerData.Avatars[userData.Avatar];
        Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatarData.Effect);
        // Ranks are 1-based, and a rank beyond the icon list falls back to the last icon. With 10
        // icons, rank 3 uses index 2 and rank 12 uses index 9.
        Rank.sprite = userData.Rank <= IconRepository.Instance.RankIcons.Count
            ? IconRepository.Instance.RankIcons[userData.Rank - 1]
            : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];

        RankDescText.text = LocalizationManager.GetTranslation("user_rank_" + userData.Rank);
        Level.text = LocalizationManager.GetTranslation("Equipment/level") + " " + userData.Level;

        ImageVipStatus.sprite = IconRepository.Instance.GetVipStatusIcon(userData.VipStatus);
        TextVipStatus.text = "VIP " + userData.VipStatus;

        UserNameText.text = userData.GetPrintName();
        // Flag ids are 1-based as well, so flag 1 uses index 0.
        Flag.sprite = IconRepository.Instance.FlagIcons[userData.Flag - 1];

        ScoreText.text = userData.Score + "";

        OnlineText.gameObject.SetActive(userData.IsOnline);
        // The last-seen line appears only for an offline player with a recorded logout time. Being
        // online, or a LastLoggedOut of 0 or less, hides it.
        if (!userData.IsOnline && userData.LastLoggedOut > 0)
        {
            LastTimeIngameText.gameObject.SetActive(true);
            // Current time in milliseconds since the Unix epoch, the unit LastLoggedOut is
            // compared in. Dividing the difference by 1000 gives seconds.
            double time = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var timeSinceLastLogout = (time - userData.LastLoggedOut) / 1000;

            var timeAgo = 0;
            string timeUnits = "";

            // The largest unit the gap reaches is picked and the value floored. 45 s shows 45
            // seconds, 150 s shows 2 minutes, 5400 s shows 1 hour and 200000 s shows 2 days.
            if (timeSinceLastLogout < 60)
            {
                timeAgo = Mathf.FloorToInt((float)timeSinceLastLogout);
                timeUnits = LocalizationManager.GetTranslation("Timer/seconds");
            }
            else if (timeSinceLastLogout < 3600)
            {
                timeAgo = Mathf.FloorToInt((float)timeSinceLastLogout / 60);
                timeUnits = LocalizationManager.GetTranslation("Timer/minutes");
            }
            else if (timeSinceLastLogout < 24 * 3600)
            {
                timeAgo = Mathf.FloorToInt((float)timeSinceLastLogout / 3600);
                timeUnits = LocalizationManager.GetTranslation("Timer/hours");
            }
            else
            {
                timeAgo = Mathf.FloorToInt((float)timeSinceLastLogout / (24 * 3600));
                timeUnits = LocalizationManager.GetTranslation("Timer/days");
            }
            // Only the prefix is colored. The number and unit follow as plain text, then the
            // localized suffix.
            LastTimeIngameText.text = "<color=#6688AA>" + LocalizationManager.GetTranslation("Profile/last_time_ingame") + "</color> " + timeAgo + " " + timeUnits + ". " + LocalizationManager.GetTranslation("Profile/time_units_ago");
        }
        else
        {
            LastTimeIngameText.gameObject.SetActive(false);
        }

        BattlesTotalDisplay.text = userData.Battles.ToString();
        BattlesTeamDisplay.text = userData.BattlesTeam.ToString();
        BattlesDuelDisplay.text = userData.BattlesDuel.ToString();

        WinsTotalDisplay.text = userData.Wins.ToString();
        WinsTeamDisplay.text = userData.WinsTeam.ToString();
        WinsDuelDisplay.text = userData.WinsDuel.ToString();

        KillsTotalDisplay.text = userData.Kills.ToString();
        KillsHeadshotsDisplay.text = userData.KillsHeadshots.ToString();

        DeathsDisplay.text = userData.Deaths.ToString();

        ShotsDisplay.text = userData.Shots.ToString();
        ShotsOnTargetDisplay.text = userData.ShotsHits.ToString();
        // Accuracy is hits over shots as a floored percentage, or 0% when there are no shots,
        // which avoids dividing by zero. For example, 37 hits in 120 shots gives 30.83, shown as
        // 30%.
        AccuracyDisplay.text = (userData.Shots > 0 ? (Mathf.FloorToInt(userData.ShotsHits * 100.0f / userData.Shots)).ToString() : "0") + "%";
        AchievementsDisplay.text = userData.AchievementsObtained.ToString();
        ProfileViewsDisplay.text = userData.ProfileViews.ToString();

        // Personal and squad event cups use two separately configured rows of the same display
        // type.
        SingleEventAwards.DisplayAwards(userData.GoldCups, userData.SilverCups, userData.BronzeCups);
        SquadEventAwards.DisplayAwards(userData.GoldCupsSquad, userData.SilverCupsSquad, userData.BronzeCupsSquad);

        // Old rows are removed before rebuilding, so repeated fetches do not stack entries on top
        // of earlier ones.
        Utils.RemoveChildrenFromTransform(SquadHistoryScrollView.content);
        foreach (var historyEntry in userData.SquadHistory)
        {
            var entry = Instantiate(SquadHistoryEntryPrefab, SquadHistoryScrollView.content);
            entry.GetComponent<SquadHistoryEntry>().menuController = menuController;
            entry.GetComponent<SquadHistoryEntry>().SetupHistoryData(historyEntry);
            entry.GetComponent<SquadHistoryEntry>().OnClick = MainMenuController.Instance.DisplaySquadInfoPanel;
        }

        Utils.RemoveChildrenFromTransform(PlayerBattlesScrollView.content);
        foreach (var battle in userData.PlayerBattles)
        {
            var entry = Instantiate(PlayerBattleEntryPrefab, PlayerBattlesScrollView.content);
            entry.GetComponent<PlayerBattleEntry>().menuController = menuController;
            entry.GetComponent<PlayerBattleEntry>().SetupBattleData(battle);
        }

        // A Squad value above zero means membership. Otherwise the squad texts are cleared and the
        // emblem hidden, so nothing from a previously shown profile remains.
        if (userData.Squad > 0)
        {
            SquadMemberArea.SetActive(true);
            SquadRankText.text = LocalizationManager.GetTranslation("squad_rank_" + userData.SquadRank);
            SquadNameText.text = userData.SquadName;
            SquadEmblem.gameObject.SetActive(true);
            SquadEmblem.sprite = IconRepository.Instance.GetEmblemIcon(userData.SquadEmblem);
        }
        else
        {
            SquadMemberArea.SetActive(false);
            SquadRankText.text = "";
            SquadNameText.text = "";
            SquadEmblem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Decides the squad buttons by comparing the viewer's own squad and rank with userData. It is
    /// called from the fetch callback after UpdateUserInfo.
    /// </summary>
    public void DisplayPermittedActions()
    {
        // Leave is offered only on the viewer's own profile while the viewer's own squad id is
        // above zero. OnLeaveSquad handles the click.
        var currentUserHasSquad = (SmartFoxConnection.LoggedInUser.UserId == userData.UserId) && (SmartFoxConnection.LoggedInUser.Squad > 0);
        ButtonLeave.gameObject.SetActive(currentUserHasSquad);

        // Inviting needs at least vice-commander rank and a target without a squad. It also needs
        // no invite or join request already pending between the target and the viewer's squad, so
        // the same invitation cannot be offered twice.
        var canInviteToSquad = (SmartFoxConnection.LoggedInUser.SquadRank >= Constants.SQUAD_RANK_VICE_COMMANDER
            && userData.Squad == 0
            && !userData.HasSquadInvite(SmartFoxConnection.LoggedInUser.Squad)
            && !userData.HasSquadRequest(SmartFoxConnection.LoggedInUser.Squad));
        ButtonInviteToSquad.gameObject.SetActive(canInviteToSquad);

        // A player who asked to join the viewer's squad gets the request area, where ButtonInvite
        // accepts and ButtonRejectRequest rejects; the viewer needs the rank that inviting needs.
        var canAnswerJoinRequest = SmartFoxConnection.LoggedInUser.SquadRank >= Constants.SQUAD_RANK_VICE_COMMANDER
            && userData.HasSquadRequest(SmartFoxConnection.LoggedInUser.Squad);
        SquadRequestInviteArea.SetActive(canAnswerJoinRequest);
        // The status text is set on every call, whether or not the request area is shown.
        RequestInviteStatusText.text = LocalizationManager.GetTranslation("Main Menu/join_request_awaiting_approval");
    }

    public void ViewRankInfo()
    {
        MainMenuSwitcher.Instance.OpenPanel(ComponentGetter.Instance.PanelRankInfo);
    }

    public void ViewUserSquad()
    {
        // Does nothing for a player whose Squad is 0 or less.
        if (userData.Squad > 0)
            menuController.DisplaySquadInfoPanel(userData.Squad);
    }

    public void ViewAchievements()
    {
        menuController.DisplayAchievements(userData.UserId);
    }

    public void OnLeaveSquad()
    {
        // A commander cannot leave while other members remain. Everyone else confirms first, with
        // disband wording when the player is the last member.
        if (SmartFoxConnection.LoggedInUser.SquadMembers > 1 && SmartFoxConnection.LoggedInUser.SquadRank == Constants.SQUAD_RANK_COMMANDER)
        {
            menuController.DisplayErrorMessage(LocalizationManager.GetTranslation("Profile/msg_cannot_leave_squad"));
            return;
        }

        // Wrapped so both confirmation variants send the same call. After a successful leave, the
        // viewer's profile is reloaded, the menu's user info updated and this panel refetched. A
        // failed reply changes nothing on screen.
        Action sendLeaveSquadRequest = () =>
        {
            serverConnector.LeaveSquad((result) =>
            {
                if (result.GetBool("success"))
                {
                    serverConnector.ReloadProfileInfo(() =>
                    {
                        menuController.UpdateCurrentUserInfo();
                        DisplayUserInfo();
                    });
                }
            });
        };

        // A SquadMembers count of 1 means the viewer is alone, so the disband wording is shown
        // instead. Cancelling does nothing.
        if (SmartFoxConnection.LoggedInUser.SquadMembers > 1)
            menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Profile/msg_confirm_leave_squad"), () => { sendLeaveSquadRequest(); }, () => { });
        else
            menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Profile/msg_confirm_disband_squad"), () => { sendLeaveSquadRequest(); }, () => { });
    }

    /// <summary>
    /// Toggles friendship with userId: it is removed if it is in the viewer's friend list,
    /// otherwise added.
    /// </summary>
    public void OnChangeFriendStatus()
    {
        // Captured before the request, so the message matches the change that was asked for,
        // whatever the friend list holds after the reload.
        bool isAddingFriend = !SmartFoxConnection.LoggedInUser.Friends.Contains(userId);
        serverConnector.ChangeFriendStatus(userId, !SmartFoxConnection.LoggedInUser.Friends.Contains(userId), result =>
         {
             // Only a change the server accepted reloads the profile and is reported.
             if (!result.GetBool("success"))
                 return;
             serverConnector.ReloadProfileInfo(() =>
             {
                 MainMenuController.Instance.DisplayInformationMessage(LocalizationManager.GetTranslation(isAddingFriend ? "Profile/msg_added_friend" : "Profile/msg_removed_friend"));
                 // Only the action buttons are refreshed. The profile data itself is not
                 // refetched.
                 DisplayProfileActions();
             });
         });
    }

    public void OnGift()
    {
        // The recipient id is assigned before the gift panel is activated.
        ComponentGetter.Instance.PanelGiveGift.recepientId = userId;
        ComponentGetter.Instance.PanelGiveGift.gameObject.SetActive(true);
    }

    public void OnInvite()
    {
        // One button serves two cases. A pending join request from this player to the viewer's
        // squad is accepted; otherwise an invitation is sent. Success in either case refetches the
        // profile so the squad buttons are re-evaluated.
        if (userData.HasSquadRequest(SmartFoxConnection.LoggedInUser.Squad))
        {
            serverConnector.AcceptJoinRequest(SmartFoxConnection.LoggedInUser.Squad, userData.UserId,
                result => { if (result.GetBool("success")) GetUserInfoFromServer(); });
        }
        else
        {
            serverConnector.SendInvite(
                SmartFoxConnection.LoggedInUser.Squad,
                userData.UserId,
                result => { if (result.GetBool("success")) { menuController.DisplayInformationMessage(LocalizationManager.GetTranslation("Profile/msg_invite_sent")); GetUserInfoFromServer(); } });
        }
    }

    public void OnRejectRequest()
    {
        // Rejects this player's join request to the viewer's squad. On success it refetches so
        // DisplayPermittedActions re-evaluates the request area.
        serverConnector.RejectJoinRequest(
            SmartFoxConnection.LoggedInUser.Squad,
            userData.UserId,
            result => { if (result.GetBool("success")) GetUserInfoFromServer(); });
    }

    public void OnEditProfile()
    {
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(ComponentGetter.Instance.PanelEditUserProfile);
    }

    public void OnLegendCupClicked(int ranking)
    {
        // Ranking 1, 2 and 3 select gold, silver and bronze. Any other value shows nothing.
        switch (ranking)
        {
            case 1:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_gold_legend_cup_desc"));
                break;
            case 2:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_silver_legend_cup_desc"));
                break;
            case 3:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_bronze_legend_cup_desc"));
                break;
        }
    }

    public void OnSquadCupClicked(int ranking)
    {
        // Same mapping as OnLegendCupClicked, using the squad cup descriptions.
        switch (ranking)
        {
            case 1:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_gold_squad_cup_desc"));
                break;
            case 2:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_silver_squad_cup_desc"));
                break;
            case 3:
                MainMenuController.Instance.DisplaySimpleMessageImmediate(LocalizationManager.GetTranslation("Event/msg_bronze_squad_cup_desc"));
                break;
        }
    }

    /// <summary>
    /// Serializable, so each cup row is configured in the inspector as a field of the controller.
    /// It holds no state beyond its references.
    /// </summary>
    [Serializable]
    public class EventAwardsDisplay
    {
        public Image ImageGoldCup;
        public Image ImageSilverCup;
        public Image ImageBronzeCup;
        public Text TextGoldCupCount;
        public Text TextSilverCupCount;
        public Text TextBronzeCupCount;
        public Sprite SpriteGoldCup;
        public Sprite SpriteSilverCup;
        public Sprite SpriteBronzeCup;
        public Sprite SpriteNoCup;

        public void DisplayAwards(int goldCupCount, int silverCupCount, int bronzeCupCount)
        {
            DisplayCupCount(goldCupCount, ImageGoldCup, TextGoldCupCount, SpriteGoldCup);
            DisplayCupCount(silverCupCount, ImageSilverCup, TextSilverCupCount, SpriteSilverCup);
            DisplayCupCount(bronzeCupCount, ImageBronzeCup, TextBronzeCupCount, SpriteBronzeCup);
        }

        private void DisplayCupCount(int cupCount, Image cupImage, Text cupCountText, Sprite spriteToDisplay)
        {
            // A positive count shows the cup's own sprite, and zero or less shows SpriteNoCup. The
            // count text is written in both cases, so an empty row reads 0.
            if (cupCount > 0)
                cupImage.sprite = spriteToDisplay;
            else
                cupImage.sprite = SpriteNoCup;

            // Resizes the image to the sprite just chosen, since the cup and no-cup sprites can
            // differ in size.
            cupImage.SetNativeSize();
            cupCountText.text = cupCount + "";
        }
    }
}
