/*
 * Carries main-menu traffic between the client and a SmartFoxServer extension over the one
 * SmartFox connection held by SmartFoxConnection. Public request methods pack their arguments into
 * an SFSObject and send an ExtensionRequest whose command name is also the key its reply comes
 * back under; most first store the caller's callback in a field. Update pumps the queued network
 * events, and OnExtensionResponse matches each reply or server push by its command string, first
 * against a table of registered callbacks and then against a fixed chain that calls the matching
 * field. Connection, login, login-error and logout events are handled here as well: a successful
 * connect logs in with credentials read from PlayerPrefs, while login errors and logouts reset the
 * user data and load the Authorization scene.
 */
using Google;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Other code reaches this component through Instance and sets UI reactions through the callback
/// fields and setters. If a scene holds several, Instance returns whichever one FindObjectOfType
/// finds first and caches it.
/// </summary>
public class MainMenuServerConnector : MonoBehaviour
{
    /// <summary>
    /// Cached reference. Unity's overloaded == treats a destroyed component as null, so after the
    /// cached object is destroyed the getter searches the scene again instead of returning the dead
    /// object.
    /// </summary>
    private static MainMenuServerConnector _instance;
    public static MainMenuServerConnector Instance
    {
        get
        {
            // FindObjectOfType returns null when no active connector exists, and callers then get
            // null; the search is repeated on every access until one is found.
            if(_instance == null)
            {
                _instance = GameObject.FindObjectOfType<MainMenuServerConnector>();
            }

            return _instance;
        }
    }
    /// <summary>
    /// Both zone names are serialized, so values set in the inspector override these defaults;
    /// OnConnection logs in with a literal zone string rather than reading ZoneGame, so changing
    /// this field does not change the login zone.
    /// </summary>
    public string ZoneSignUp = "Signup";

    public string ZoneGame = "MainGameZone";

    /// <summary>
    /// Supplies the ActiveServer IP and Port that AttemptConnect uses; it has to be assigned before
    /// any reconnect attempt.
    /// </summary>
    public SO.ServerSettings ServerSettings;

    /// <summary>
    /// Shared client; stays null when Awake found no initialized connection. After a failed
    /// connect, OnConnection replaces it with a fresh SmartFox and writes the new one back to
    /// SmartFoxConnection.Connection.
    /// </summary>
    private SmartFox sfs;

    /// <summary>
    /// The two profile callbacks differ in lifetime: profileInfoCallback is one-shot and is cleared
    /// before it runs, while mainMenuProfileInfoCallback stays set and runs on every getProfileInfo
    /// reply, including the ones that profileUpdate pushes trigger.
    /// </summary>
    private Action profileInfoCallback = null;
    private Action mainMenuProfileInfoCallback = null;
    /// <summary>
    /// Each request field holds one callback per command. A second request of the same kind sent
    /// before the first reply overwrites the slot, so both replies reach the newer callback. Apart
    /// from profileInfoCallback none is cleared after use, so a later reply under the same command
    /// name calls it again.
    /// </summary>
    private Action<ISFSObject> spinWheelCallback = null;
    private Action<ISFSObject> getCompletedDailyMissionsCallback = null;
    private Action<ISFSObject> otherUserInfoCallback = null;
    private Action<ISFSObject> getAchievementsCallback = null;
    private Action<ISFSObject> claimAchievementRewardCallback = null;
    private Action<ISFSObject> getVipRewardsCallback = null;
    private Action<ISFSObject> claimVipRewardCallback = null;
    private Action<ISFSObject> editProfileCallback = null;
    private Action<ISFSObject> changeFriendStatusCallback = null;
    private Action<ISFSObject> giveGiftCallback = null;
    private Action<ISFSObject> getSquadListCallback = null;
    private Action<ISFSObject> getPlayerRankingsCallback = null;
    private Action<ISFSObject> getFriendRankingsCallback = null;
    /// <summary>
    /// These two are public because GetEventRankings, GetSquadEventRankings and their
    /// previous-event variants take no callback parameter; callers assign the fields directly, and
    /// replies for both the current and the previous event arrive here.
    /// </summary>
    public Action<ISFSObject> getEventRankingsCallback = null;
    public Action<ISFSObject> getSquadEventRankingsCallback = null;
    private Action<ISFSObject> claimEventScoreRewardCallback = null;
    private Action<ISFSObject> claimSquadEventScoreRewardCallback = null;
    private Action<ISFSObject> getSquadInfoCallback = null;
    private Action<ISFSObject> getSquadMembersCallback = null;
    private Action<ISFSObject> joinSquadCallback = null;
    private Action<ISFSObject> requestJoinSquadCallback = null;
    private Action<ISFSObject> acceptInviteCallback = null;
    private Action<ISFSObject> leaveSquadCallback = null;
    private Action<ISFSObject> upgradeSquadCallback = null;
    private Action<ISFSObject> createSquadCallback = null;
    private Action<ISFSObject> editSquadCallback = null;
    private Action<ISFSObject> acceptJoinRequestCallback = null;
    private Action<ISFSObject> rejectJoinRequestCallback = null;
    private Action<ISFSObject> sendInviteCallback = null;
    private Action<ISFSObject> changeSquadMemberRankCallback = null;
    private Action<ISFSObject> kickSquadMemberCallback = null;
    private Action<ISFSObject> chatEnterCallback = null;
    private Action<ISFSObject> chatLeaveCallback = null;
    private Action<ISFSObject> chatNewMessageCallback = null;
    private Action<ISFSObject> chatMembersUpdateCallback = null;
    private Action<ISFSObject> newSquadChatMessageCallback = null;

    /// <summary>
    /// Push-update slots, filled through the setters in the Callback setters region or, for the
    /// public ones, by direct assignment. They run whenever the server sends the matching command,
    /// such as moneyUpdate, without a request from this class.
    /// </summary>
    private Action<ISFSObject> moneyUpdateCallback = null;
    private Action<ISFSObject> diamondsUpdateCallback = null;
    private Action<ISFSObject> energyUpdateCallback = null;
    private Action<ISFSObject> rankUpdateCallback = null;
    private Action<ISFSObject> levelUpdateCallback = null;
    private Action<ISFSObject> achievementsUpdateCallback = null;
    public Action<ISFSObject> vipStatusUpdateCallback = null;
    public Action<ISFSObject> weaponUpgradeDeliveredCallback = null;
    public Action<ISFSObject> armorUpgradeDeliveredCallback = null;
    private Action<ISFSObject> usersOnlineUpdateCallback = null;

    


    /// <summary>
    /// Set only by GetSecondsToEnergyRecharge; the raw reply is passed on without being read here.
    /// </summary>
    private Action<ISFSObject> getSecondsToEnergyRechargeCallback = null;

    /// <summary>
    /// Purchase callbacks receive the reply SFSObject untouched; this class does not look at
    /// success flags or amounts in it.
    /// </summary>
    private Action<ISFSObject> purchaseIngameCurrencyCallback = null;
    private Action<ISFSObject> purchaseShopItemCallback = null;
    private Action<ISFSObject> purchaseDiamondsSubscriptionCallback = null;
    private Action<ISFSObject> purchaseWeaponCallback = null;
    private Action<ISFSObject> purchaseWeaponUpgradeCallback = null;
    private Action<ISFSObject> purchaseArmorCallback = null;
    private Action<ISFSObject> purchaseArmorUpgradeCallback = null;
    private Action<ISFSObject> purchaseAccessoryCallback = null;


    /// <summary>
    /// Game-room callbacks are public fields with no setters. Some pair with requests sent here
    /// without a callback, such as CreateOrFindGame or ChangeGameMap, and others match commands
    /// that no method in this class ever sends.
    /// </summary>
    public Action<ISFSObject> CreateFindGameCallback = null;
    /// <summary>
    /// Private, and set only by GetInviteablePlayers; getGameRoomDataCallback below works the same
    /// way through GetGameRoomData.
    /// </summary>
    Action<ISFSObject> getInviteablePlayersCallback = null;
    public Action<ISFSObject> GameInvitationCallback = null;
    public Action<ISFSObject> WithdrawInvitationCallback = null;
    public Action<ISFSObject> AcceptGameInvitationCallback = null;
    public Action<ISFSObject> DeclineInvitationCallback = null;
    public Action<ISFSObject> RepeatDeclineTimeoutCallback = null;
    public Action<ISFSObject> RepeatDeclineTimeoutEndCallback = null;
    public Action<ISFSObject> InviteToGameRoomCallback = null;
    public Action<ISFSObject> ChangeGameTypeCallback = null;
    public Action<ISFSObject> ChangeGameMapCallback = null;
    public Action<ISFSObject> PlayerEnterGameRoomCallback = null;
    public Action<ISFSObject> PlayerLeftGameRoomCallback = null;
    public Action<ISFSObject> PlayerJoinedGameCallback = null;
    public Action<ISFSObject> GameRoomClosedCallback = null;
    public Action<ISFSObject> GameRoomStartedCallback = null;
    Action<ISFSObject> getGameRoomDataCallback = null;

    /// <summary>
    /// Connection-level callbacks driven by SmartFox events rather than extension replies; they are
    /// set through SetConnectionLostCallback, SetLoggedInCallback and SetConnectionErrorCallback.
    /// </summary>
    Action<BaseEvent> connectionLostCallback = null;
    Action<BaseEvent> loggedInCallback = null;
    Action connectionErrorCallback = null;

    /// <summary>
    /// Generic routing table keyed by command name. OnExtensionResponse checks it before the fixed
    /// chain, so a non-null entry for a command such as getProfileInfo takes over that command and
    /// skips its built-in handling. Entries persist across replies until they are overwritten or
    /// set to null.
    /// </summary>
    Dictionary<string, Action<ISFSObject>> serverResponsesCallback = new Dictionary<string, Action<ISFSObject>>();

    /// <summary>
    /// Unity runs Awake before any Start method in the scene, so the handlers are attached before
    /// Start code elsewhere sends its first requests.
    /// </summary>
    private void Awake()
    {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
            // Removes every listener already on the shared connection, so handlers left by an
            // earlier object stop receiving events and each event reaches only the handlers
            // attached below.
            sfs.RemoveAllEventListeners();
        }
        else
        {
            // Without an initialized connection there is nothing to talk to, so the Authorization
            // scene is loaded, the rest of Awake is skipped and sfs stays null.
            SceneManager.LoadScene("Authorization");
            return;
        }

        // Register callback delegates
        sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
        // EXTENSION_RESPONSE carries every extension reply and server push; all of them pass
        // through OnExtensionResponse.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
    }

    void Update()
    {
        if (sfs != null)
        {
            // SmartFox delivers queued events only when ProcessEvents is called, so every handler
            // and callback in this class runs inside Update on Unity's main thread; without this
            // call no reply or push would reach any callback.
            sfs.ProcessEvents();
        }

        
    }

    void OnApplicationFocus()
    {
        // sfs stays null when Awake found no connection, as in Update.
        if (sfs != null && !sfs.IsConnected)
        {
            // Reuses the lost-connection path with an event built locally with an empty type, so
            // connectionLostCallback runs as if the server had dropped the link while the
            // application lacked focus.
            OnConnectionLost(new BaseEvent(""));
        }
    }

    public void Logout()
    {
        // forgetDeviceGuid is sent before the LogoutRequest so it reaches the server while the
        // session is still logged in; the local cleanup happens later, in OnLogout, when the
        // LOGOUT event arrives.
        SendCommandWithoutCallback("forgetDeviceGuid");
        sfs.Send(new LogoutRequest());
    }

    public void SetServerResponseCallback(string response, Action<ISFSObject> callback)
    {
        // Indexer assignment adds the entry or overwrites an earlier callback for the same
        // command; nothing removes it after a reply.
        serverResponsesCallback[response] = callback;
    }

    public void RemoveServerResponseCallback(string response)
    {
        // Keeps the key but stores null; OnExtensionResponse checks for null, so the command then
        // falls through to the fixed chain as if it had never been registered.
        serverResponsesCallback[response] = null;
    }

    public void SendCommandAndWaitForResponse(string command, ISFSObject parameters, Action<ISFSObject> responseCallback)
    {
        // The callback is registered before the send, so it is already in the table when the reply
        // is processed; it stays registered afterwards and also receives any later message under
        // the same command name.
        SetServerResponseCallback(command, responseCallback);
        sfs.Send(new ExtensionRequest(command, parameters));
    }

    public void SendCommandAndWaitForResponse(string command, Action<ISFSObject> responseCallback)
    {
        // Overload for commands without arguments; it sends an empty SFSObject.
        SendCommandAndWaitForResponse(command, new SFSObject(), responseCallback);
    }

    public void SendCommandWithoutCallback(string command, ISFSObject parameters)
    {
        // Picks up the shared connection when this component's Awake has not set sfs, for example
        // before Awake has run. It attaches no listeners, so this path only sends.
        if (sfs == null)
        {
            sfs = SmartFoxConnection.Connection;
        }
        sfs.Send(new ExtensionRequest(command, parameters));
    }

    public void SendCommandWithoutCallback(string command)
    {
        SendCommandWithoutCallback(command, new SFSObject());
    }

    public void SetProfileReloadedCallback(Action callback)
    {
        // Persistent profile hook: unlike the callback given to ReloadProfileInfo, this one stays
        // set and runs on every getProfileInfo reply.
        mainMenuProfileInfoCallback = callback;
    }

    public void ReloadProfileInfo()
    {
        SFSObject parameters = new SFSObject();
        // Fire-and-forget reload. The reply still refreshes LoggedInUser and runs
        // mainMenuProfileInfoCallback, and a one-shot callback left pending by the other overload
        // also runs on it.
        sfs.Send(new ExtensionRequest("getProfileInfo", parameters));
    }

    public void ReloadProfileInfo(Action callback)
    {
        // For example, ReloadProfileInfo(a) followed by ReloadProfileInfo(b) before the first
        // reply leaves only b stored: the first reply runs b and clears it, and the second reply
        // runs no one-shot callback.
        profileInfoCallback = callback;

        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getProfileInfo", parameters));
    }

    public void ClaimDailyReward()
    {
        SFSObject parameters = new SFSObject();
        // No branch in OnExtensionResponse handles claimDailyReward or
        // claimDailyDiamondsSubscription, so their replies reach code only through a callback
        // registered with SetServerResponseCallback.
        sfs.Send(new ExtensionRequest("claimDailyReward", parameters));
    }

    public void ClaimDailyDiamondsSubscription()
    {
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("claimDailyDiamondsSubscription", parameters));
    }

    public void SpinWheel(Action<ISFSObject> callback)
    {
        // Sends no arguments; the reply is handed unchanged to spinWheelCallback.
        spinWheelCallback = callback;
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("spinWheel", parameters));
    }

    public void GetCompletedDailyMissions(Action<ISFSObject> callback)
    {
        getCompletedDailyMissionsCallback = callback;
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getCompletedDailyMissions", parameters));
    }

    public void GetUserInfo(int userId, Action<ISFSObject> callback)
    {
        // The request goes out as getOtherUserInfo, and that command name, not the method name, is
        // the key its reply is routed by.
        otherUserInfoCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("getOtherUserInfo", parameters));
    }

    public void GetAchievements(int userId, Action<ISFSObject> callback)
    {
        // userId lets the same request fetch any player's achievements; replies for different
        // users share one slot, so overlapping requests cannot be told apart by the slot alone.
        getAchievementsCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("getAchievements", parameters));
    }

    public void ClaimAchievementReward(int achievementId, Action<ISFSObject> callback)
    {
        claimAchievementRewardCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("achievementId", achievementId);
        sfs.Send(new ExtensionRequest("claimAchievementReward", parameters));
    }

    public void GetVipRewards(Action<ISFSObject> callback)
    {
        getVipRewardsCallback = callback;

        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getVipRewards", parameters));
    }

    public void ClaimVipReward(int vipRewardId, Action<ISFSObject> callback)
    {
        claimVipRewardCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("vipRewardId", vipRewardId);
        sfs.Send(new ExtensionRequest("claimVipReward", parameters));
    }

    public void EditProfile(string newName, int newAvatar, Action<ISFSObject> callback)
    {
        // The new name travels as a UTF string under newUsername together with the avatar index;
        // no length or content check happens on this side.
        editProfileCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutUtfString("newUsername", newName);
        parameters.PutInt("newAvatar", newAvatar);
        sfs.Send(new ExtensionRequest("editProfile", parameters));
    }

    public void ChangeFriendStatus(int otherUserId, bool isFriend, Action<ISFSObject> callback)
    {
        // Both relation states go out under the same command; only the isFriend flag differs
        // between them.
        changeFriendStatusCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("otherUserId", otherUserId);
        parameters.PutBool("isFriend", isFriend);
        sfs.Send(new ExtensionRequest("changeFriendStatus", parameters));
    }

    public void GiveGift(int recepientId, int money, int rubies, Action<ISFSObject> callback)
    {
        // Both amounts are sent as given, with no range check here; a zero in either one is passed
        // through unchanged.
        giveGiftCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("recepientId", recepientId);
        parameters.PutInt("money", money);
        parameters.PutInt("rubies", rubies);
        sfs.Send(new ExtensionRequest("giveGift", parameters));
    }

    public void CreateSquad(string name, int squadType, int squadIcon, Action<ISFSObject> callback)
    {
        // squadType and squadIcon are plain integers with no local validation; the squad name
        // travels as a UTF string.
        createSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutUtfString("squadName", name);
        parameters.PutInt("squadType", squadType);
        parameters.PutInt("squadIcon", squadIcon);
        sfs.Send(new ExtensionRequest("createSquad", parameters));
    }

    public void EditSquad(int squadId, string newName, string newDescription, int newEmblem, int newAward, int squadType, Action<ISFSObject> callback)
    {
        // Every field is sent on each call, so there is no way through this method to send only
        // the changed ones.
        editSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        parameters.PutUtfString("newName", newName);
        parameters.PutUtfString("newDescription", newDescription);
        parameters.PutInt("newEmblem", newEmblem);
        parameters.PutInt("newAward", newAward);
        parameters.PutInt("squadType", squadType);
        sfs.Send(new ExtensionRequest("editSquad", parameters));
    }

    public void JoinSquad(int id, Action<ISFSObject> callback)
    {
        // JoinSquad and RequestJoinSquad send the same squadId payload under different commands,
        // each with its own callback slot.
        joinSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", id);
        sfs.Send(new ExtensionRequest("joinSquad", parameters));
    }

    public void RequestJoinSquad(int id, Action<ISFSObject> callback)
    {
        requestJoinSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", id);
        sfs.Send(new ExtensionRequest("requestJoinSquad", parameters));
    }

    public void AcceptInvite(int squadId, Action<ISFSObject> callback)
    {
        // AcceptInvite uses a dedicated field, while DeclineSquadInvitation below routes through
        // the generic table.
        acceptInviteCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        sfs.Send(new ExtensionRequest("acceptInvite", parameters));
    }

    public void DeclineSquadInvitation(int squadId, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        // Goes through the generic table, so the callback stays registered for
        // declineSquadInvitation until it is replaced or cleared.
        SendCommandAndWaitForResponse("declineSquadInvitation", parameters, callback);
    }

    public void LeaveSquad(Action<ISFSObject> callback)
    {
        // No squad id is sent; the payload is empty and only the command identifies the request.
        leaveSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("leaveSquad", parameters));
    }

    public void UpgradeSquad(int squadId, int moneySpent, Action<ISFSObject> callback)
    {
        upgradeSquadCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        // The money figure is sent under the key amount, not under the parameter's own name.
        parameters.PutInt("amount", moneySpent);
        sfs.Send(new ExtensionRequest("upgradeSquad", parameters));
    }

    public void AcceptJoinRequest(int squadId, int userId, Action<ISFSObject> callback)
    {
        // acceptJoinRequest, rejectJoinRequest and sendInvite all send squadId plus userId, each
        // with its own callback slot.
        acceptJoinRequestCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("acceptJoinRequest", parameters));
    }

    public void RejectJoinRequest(int squadId, int userId, Action<ISFSObject> callback)
    {
        rejectJoinRequestCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("rejectJoinRequest", parameters));
    }

    public void SendInvite(int squadId, int userId, Action<ISFSObject> callback)
    {
        sendInviteCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("sendInvite", parameters));
    }

    public void ChangeSquadMemberRank(int userId, int newRank, Action<ISFSObject> callback)
    {
        // Rank changes and kicks send only the target userId and no squad id.
        changeSquadMemberRankCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("userId", userId);
        parameters.PutInt("rank", newRank);
        sfs.Send(new ExtensionRequest("changeSquadMemberRank", parameters));
    }

    public void KickSquadMember(int userId, Action<ISFSObject> callback)
    {
        kickSquadMemberCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("userId", userId);
        sfs.Send(new ExtensionRequest("kickSquadMember", parameters));
    }

    public void GetSquadList(bool onlyOpen, string searchString, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutBool("onlyOpen", onlyOpen);
        parameters.PutUtfString("searchString", searchString);

        // The slot is filled after the payload is built; because replies are dispatched only from
        // ProcessEvents in Update, setting it any time before Send returns is enough.
        getSquadListCallback = callback;
        sfs.Send(new ExtensionRequest("getSquadList", parameters));
    }

    public void GetPlayerRankings(Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();

        getPlayerRankingsCallback = callback;
        sfs.Send(new ExtensionRequest("getPlayerRankings", parameters));
    }

    public void GetFriendRankings(Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();

        getFriendRankingsCallback = callback;
        sfs.Send(new ExtensionRequest("getFriendRankings", parameters));
    }

    public void GetEventRankings()
    {
        SFSObject parameters = new SFSObject();
        // The reply goes to the public getEventRankingsCallback, which callers assign directly.
        sfs.Send(new ExtensionRequest("getEventRankings", parameters));
    }

    public void GetPreviousEventRankings()
    {
        SFSObject parameters = new SFSObject();
        // Same command as GetEventRankings, with previousEvent set to true. Both replies arrive
        // under getEventRankings in one slot, so a caller that needs to tell them apart has to
        // track which one it asked for last.
        parameters.PutBool("previousEvent",true);
        sfs.Send(new ExtensionRequest("getEventRankings", parameters));
    }

    public void ClaimEventScoreReward(int rewardId, Action<ISFSObject> callback)
    {
        // Reward claims for the player's event and for the squad event use separate commands and
        // separate slots.
        claimEventScoreRewardCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("rewardId", rewardId);
        sfs.Send(new ExtensionRequest("claimEventScoreReward", parameters));
    }

    public void GetSquadEventRankings()
    {
        SFSObject parameters = new SFSObject();
        // Mirrors GetEventRankings for squads; the reply goes to the public
        // getSquadEventRankingsCallback.
        sfs.Send(new ExtensionRequest("getSquadEventRankings", parameters));
    }

    public void GetPreviousSquadEventRankings()
    {
        SFSObject parameters = new SFSObject();
        // As with the player rankings, the previous-event flag is the only difference, and both
        // replies share getSquadEventRankingsCallback.
        parameters.PutBool("previousEvent", true);
        sfs.Send(new ExtensionRequest("getSquadEventRankings", parameters));
    }

    public void ClaimSquadEventScoreReward(int rewardId, Action<ISFSObject> callback)
    {
        claimSquadEventScoreRewardCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("rewardId", rewardId);
        sfs.Send(new ExtensionRequest("claimSquadEventScoreReward", parameters));
    }

    public void GetSquadInfo(int squadId, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);

        // getSquadInfo and getSquadMembers are separate requests with separate slots; both send
        // only squadId.
        getSquadInfoCallback = callback;
        sfs.Send(new ExtensionRequest("getSquadInfo", parameters));
    }

    public void GetSquadMembers(int squadId, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("squadId", squadId);

        getSquadMembersCallback = callback;
        sfs.Send(new ExtensionRequest("getSquadMembers", parameters));
    }

    public void ChatEnter(int chatRoom, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        // The integer chatRoom selects the room. Entering and leaving each have a slot, while
        // messages that arrive later come as chatNewMessage and updateChatMembers commands to the
        // callbacks set through the setters.
        parameters.PutInt("chatRoom", chatRoom);

        chatEnterCallback = callback;
        sfs.Send(new ExtensionRequest("chatEnter", parameters));
    }

    public void ChatLeave(int chatRoom, Action<ISFSObject> callback)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("chatRoom", chatRoom);

        chatLeaveCallback = callback;
        sfs.Send(new ExtensionRequest("chatLeave", parameters));
    }

    public void ChatSendMessage(int chatRoom, string message)
    {
        // Registers nothing, and OnExtensionResponse has no chatSendMessage branch.
        SFSObject parameters = new SFSObject();
        parameters.PutUtfString("message", message);
        parameters.PutInt("chatRoom", chatRoom);
        sfs.Send(new ExtensionRequest("chatSendMessage", parameters));
    }

    public void GetSecondsToEnergyRecharge(Action<ISFSObject> callback)
    {
        // The raw reply goes to getSecondsToEnergyRechargeCallback; the seconds value is not read
        // here.
        getSecondsToEnergyRechargeCallback = callback;

        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getSecondsToEnergyRecharge", parameters));
    }

    public void PayToRecoverEnergy()
    {
        SFSObject parameters = new SFSObject();
        // Same recoverEnergy command as ViewAdToRecoverEnergy, without the viewAd flag. No branch
        // handles a recoverEnergy reply, so one reaches code only through
        // SetServerResponseCallback.
        sfs.Send(new ExtensionRequest("recoverEnergy", parameters));
    }

    public void ViewAdToRecoverEnergy()
    {
        ISFSObject parameters = new SFSObject();
        // The only difference from PayToRecoverEnergy is viewAd set to true; declaring the payload
        // as ISFSObject rather than SFSObject does not change what is sent.
        parameters.PutBool("viewAd", true);
        sfs.Send(new ExtensionRequest("recoverEnergy", parameters));
    }

    public void CreateOrFindGame(int mapId, Constants.GameType gameType)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("mapId", mapId);
        // The enum is sent as its integer value; the reply goes to the public
        // CreateFindGameCallback.
        parameters.PutInt("gameType", (int)gameType);
        sfs.Send(new ExtensionRequest("createOrFindGame", parameters));
    }


    
    public void SpendEnergy()
    {
        SFSObject parameters = new SFSObject();
        // Sends an empty spendEnergy request; no branch handles a reply to it.
        sfs.Send(new ExtensionRequest("spendEnergy", parameters));
    }

    public void PurchaseIngameCurrency(string purchaseToken,int currencyType, int shopItemId, Action<ISFSObject> callback)
    {
        // The purchase token, currency type and shop item id go under separate keys; the reply
        // goes to purchaseIngameCurrencyCallback.
        purchaseIngameCurrencyCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("currencyType", currencyType);
        parameters.PutInt("shopItemId", shopItemId);
        parameters.PutUtfString("purchaseToken", purchaseToken);
        sfs.Send(new ExtensionRequest("purchaseIngameCurrency", parameters));
    }

    public void PurchaseIngameCurrency(string purchaseToken, ShopItemIngameCurrency item, Action<ISFSObject> callback)
    {
        // Unpacks CurrencyType and ShopItemId from the item and reuses the integer overload, so
        // both overloads share one callback slot.
        PurchaseIngameCurrency(purchaseToken, item.CurrencyType, item.ShopItemId, callback);
    }

    public void PurchasePromo(string purchaseToken, int promoId, Action<ISFSObject> callback)
    {
        // Writes the table directly, with the same effect as SetServerResponseCallback for
        // purchasePromo; the entry stays registered after the reply.
        serverResponsesCallback["purchasePromo"] = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("promoId", promoId);
        parameters.PutUtfString("purchaseToken", purchaseToken);
        sfs.Send(new ExtensionRequest("purchasePromo", parameters));
    }

    public void PurchaseShopItem(int shopItemGroup, int shopItemId, Action<ISFSObject> callback)
    {
        // The group and id together pick the item; the reply goes to purchaseShopItemCallback.
        purchaseShopItemCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("shopItemGroup", shopItemGroup);
        parameters.PutInt("shopItemId", shopItemId);
        sfs.Send(new ExtensionRequest("purchaseShopItem", parameters));
    }

    public void PurchaseDiamondsSubscription(Action<ISFSObject> callback)
    {
        purchaseDiamondsSubscriptionCallback = callback;

        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("purchaseDiamondsSubscription", parameters));
    }

    public void PurchaseWeapon(int weaponId, Action<ISFSObject> callback)
    {
        purchaseWeaponCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId", weaponId);
        sfs.Send(new ExtensionRequest("purchaseWeapon", parameters));
    }

    public void PurchaseWeaponUpgrade(int weaponId, Constants.WeaponUpgrade upgradeType, Action<ISFSObject> callback)
    {
        // The upgrade enum is sent as its integer value, so the numbering of
        // Constants.WeaponUpgrade has to line up with what the server reads.
        purchaseWeaponUpgradeCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId", weaponId);
        parameters.PutInt("upgradeType", (int)upgradeType);
        sfs.Send(new ExtensionRequest("purchaseWeaponUpgrade", parameters));
    }

    public void SkipWeaponUpgradeDelay(int weaponId)
    {
        // No callback is stored; a weaponUpgradeDelivered command, if the server sends one, goes
        // to the public weaponUpgradeDeliveredCallback.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId", weaponId);
        sfs.Send(new ExtensionRequest("skipWeaponUpgradeDelay", parameters));
    }

    public void EquipWeapon(int weaponId)
    {
        // Equipping sends only weaponId, stores no callback, and no branch handles an equipWeapon
        // reply.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId", weaponId);
        sfs.Send(new ExtensionRequest("equipWeapon", parameters));
    }

    public void PurchaseArmor(Constants.ArmorSlot slot, int armorId, Action<ISFSObject> callback)
    {
        // The armor slot enum travels as an integer beside armorId.
        purchaseArmorCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("armorSlot", (int)slot);
        parameters.PutInt("armorId", armorId);
        sfs.Send(new ExtensionRequest("purchaseArmor", parameters));
    }

    public void PurchaseArmorUpgrade(int armorId, Constants.ArmorUpgrade upgradeType, Action<ISFSObject> callback)
    {
        purchaseArmorUpgradeCallback = callback;

        // Same pattern as PurchaseWeaponUpgrade, with Constants.ArmorUpgrade sent as its integer
        // value.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("armorId", armorId);
        parameters.PutInt("upgradeType", (int)upgradeType);
        sfs.Send(new ExtensionRequest("purchaseArmorUpgrade", parameters));
    }

    public void SkipArmorUpgradeDelay(int armorId)
    {
        // No callback is stored; an armorUpgradeDelivered command, if one arrives, goes to
        // armorUpgradeDeliveredCallback.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("armorId", armorId);
        sfs.Send(new ExtensionRequest("skipArmorUpgradeDelay", parameters));
    }

    public void EquipArmor(Constants.ArmorSlot slot,int armorId)
    {
        // Armor is identified by slot and id only, while accessory equipping below also needs a
        // weaponId.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("armorSlot", (int)slot);
        parameters.PutInt("armorId", armorId);
        sfs.Send(new ExtensionRequest("equipArmor", parameters));
    }

    public void PurchaseAccessory(Constants.AccessorySlot slot, int accessoryId, Action<ISFSObject> callback)
    {
        // Buying an accessory names a slot but no weapon; the weapon is named only when it is
        // equipped.
        purchaseAccessoryCallback = callback;

        SFSObject parameters = new SFSObject();
        parameters.PutInt("accessorySlot", (int)slot);
        parameters.PutInt("accessoryId", accessoryId);
        sfs.Send(new ExtensionRequest("purchaseAccessory", parameters));
    }

    public void EquipAccessory(int weaponId, Constants.AccessorySlot slot, int accessoryId)
    {
        // weaponId, slot and accessoryId together describe the placement; UnequipAccessory sends
        // the same weaponId and slot without an accessoryId.
        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId",weaponId);
        parameters.PutInt("accessorySlot", (int)slot);
        parameters.PutInt("accessoryId", accessoryId);
        sfs.Send(new ExtensionRequest("equipAccessory", parameters));
    }

    public void UnequipAccessory(int weaponId, Constants.AccessorySlot slot)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("weaponId", weaponId);
        parameters.PutInt("accessorySlot", (int)slot);
        sfs.Send(new ExtensionRequest("unequipAccessory", parameters));
    }

    public void GetInviteablePlayers(Action<ISFSObject> callback)
    {
        // The reply goes to the private getInviteablePlayersCallback.
        getInviteablePlayersCallback = callback;
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getInviteablePlayers", parameters));
    }

    public void InvitePlayerToDuel(int invitedPlayer)
    {
        SFSObject parameters = new SFSObject();
        // Duel invitations fix gameType to Duel; InvitePlayerToParty sends the same inviteToGame
        // command with a type the caller picks.
        parameters.PutInt("gameType",(int)Constants.GameType.Duel);
        parameters.PutInt("invitedUserId", invitedPlayer);
        sfs.Send(new ExtensionRequest("inviteToGame", parameters));
    }

    public void InvitePlayerToParty(int invitedPlayer, Constants.GameType gameType)
    {
        SFSObject parameters = new SFSObject();
        parameters.PutInt("gameType",(int)gameType);
        parameters.PutInt("invitedUserId", invitedPlayer);
        sfs.Send(new ExtensionRequest("inviteToGame", parameters));
    }

    public void WithdrawInvitation()
    {
        // Withdraw, accept and decline send empty payloads, so no invitation id travels with them;
        // their replies go to the matching public callbacks.
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("withdrawInvitation", parameters));
    }

    public void AcceptGameInvitation()
    {
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("acceptGameInvitation", parameters));
    }

    public void DeclineInvitation()
    {
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("declineInvitation", parameters));
    }

    public void ChangeGameType(Constants.GameType newType)
    {
        SFSObject parameters = new SFSObject();
        // The new type is sent as its enum integer; the reply goes to ChangeGameTypeCallback.
        parameters.PutInt("gameType",(int)newType);
        sfs.Send(new ExtensionRequest("changeGameType", parameters));
    }

    public void ChangeGameMap(int mapId)
    {
        SFSObject parameters = new SFSObject();
        // The key here is map, while CreateOrFindGame sends its map under mapId.
        parameters.PutInt("map", mapId);
        sfs.Send(new ExtensionRequest("changeGameMap", parameters));
    }

    public void LeaveGameRoom()
    {
        SFSObject parameters = new SFSObject();
        // leaveGameRoom and leaveGame are distinct commands; neither stores a callback.
        sfs.Send(new ExtensionRequest("leaveGameRoom", parameters));
    }

    public void JoinGame()
    {
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("joinGame", parameters));
    }

    public void LeaveGame()
    {
        // Like SendCommandWithoutCallback, falls back to the shared connection when sfs is null.
        if(sfs == null)
        {
            sfs = SmartFoxConnection.Connection;
        }
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("leaveGame", parameters));
    }

    public void GetGameRoomData(Action<ISFSObject> callback)
    {
        // The reply goes to the private getGameRoomDataCallback.
        getGameRoomDataCallback = callback;
        SFSObject parameters = new SFSObject();
        sfs.Send(new ExtensionRequest("getGameRoomData", parameters));
    }

    #region Callback setters

    /// <summary>
    /// Each setter replaces the earlier callback; passing null turns that push off, since every
    /// branch in OnExtensionResponse checks for null first.
    /// </summary>
    public void SetChatNewMessageCallback(Action<ISFSObject> callback)
    {
        chatNewMessageCallback = callback;
    }

    public void SetChatMembersUpdateCallback(Action<ISFSObject> callback)
    {
        chatMembersUpdateCallback = callback;
    }

    public void SetNewSquadChatMessageCallback(Action<ISFSObject> callback)
    {
        newSquadChatMessageCallback = callback;
    }

    public void SetMoneyUpdateCallback(Action<ISFSObject> callback)
    {
        moneyUpdateCallback = callback;
    }

    public void SetDiamondsUpdateCallback(Action<ISFSObject> callback)
    {
        diamondsUpdateCallback = callback;
    }

    public void SetEnergyUpdateCallback(Action<ISFSObject> callback)
    {
        energyUpdateCallback = callback;
    }

    public void SetRankUpdateCallback(Action<ISFSObject> callback)
    {
        rankUpdateCallback = callback;
    }

    public void SetLevelUpdateCallback(Action<ISFSObject> callback)
    {
        levelUpdateCallback = callback;
    }

    public void SetAchievementsUpdateCallback(Action<ISFSObject> callback)
    {
        achievementsUpdateCallback = callback;
    }

    public void SetVipStatusUpdateCallback(Action<ISFSObject> callback)
    {
        vipStatusUpdateCallback = callback;
    }

    public void SetUsersOnlineUpdateCallback(Action<ISFSObject> callback)
    {
        usersOnlineUpdateCallback = callback;
    }

    public void SetConnectionLostCallback(Action<BaseEvent> callback)
    {
        // Runs from OnConnectionLost, including the case OnApplicationFocus triggers.
        connectionLostCallback = callback;
    }

    public void SetConnectionErrorCallback(Action callback)
    {
        // Runs only when a connect attempt reports failure, before the client is replaced.
        connectionErrorCallback = callback;
    }

    public void SetLoggedInCallback(Action<BaseEvent> callback)
    {
        // Runs at the end of OnLogin, after ServerData has been initialized.
        loggedInCallback = callback;
    }

    #endregion

    #region Error handling

    public void AttemptConnect()
    {
        // Opens a connection on the current sfs, which may be the fresh client made after a failed
        // attempt; the outcome arrives as a CONNECTION event handled by OnConnection, which logs
        // in on success.
        sfs.Connect(ServerSettings.ActiveServer.IP, ServerSettings.ActiveServer.Port);
    }

    void OnConnectionLost(BaseEvent evt)
    {
        // Only forwards the event; no state is reset here.
        if (connectionLostCallback != null)
        {
            connectionLostCallback.Invoke(evt);
        }
    }

    void OnConnection(BaseEvent evt)
    {
        // The success entry is cast straight to bool; true leads to an automatic login and false
        // to the recovery path below.
        if ((bool)evt.Params["success"])
        {
            ISFSObject loginParameters = new SFSObject();
            // The debugging account logs in with the stored DeviceGuid alone; otherwise the Google
            // email and token saved in PlayerPrefs are sent. PlayerPrefs.GetString returns an
            // empty string for a missing key.
            if (DebugSettings.Asset.UseDebuggingAccount)
            {
                loginParameters.PutUtfString("deviceGuid", PlayerPrefs.GetString("DeviceGuid"));
            }
            else
            {
                loginParameters.PutInt("socialMedia", (int)MySocialMedia.Google);
                loginParameters.PutUtfString("email", PlayerPrefs.GetString("Account_Email"));
                loginParameters.PutUtfString("token", PlayerPrefs.GetString("Account_SocialMediaToken"));
            }
            // Username and password are empty and the identity travels in loginParameters; the
            // zone is a literal. The server answers with a LOGIN or a LOGIN_ERROR event.
            sfs.Send(new LoginRequest("", "", "MainGameZone", loginParameters));
        }
        else
        {
            if (connectionErrorCallback != null)
            {
                connectionErrorCallback.Invoke();
            }

            // Swaps in a new SmartFox, publishes it through SmartFoxConnection.Connection, and
            // attaches the same six handlers as Awake, so the next AttemptConnect starts from an
            // unused client.
            sfs = new SmartFox();
            SmartFoxConnection.Connection = sfs;
            sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        }
    }

    void OnLogin(BaseEvent evt)
    {
        // startSession is the first extension request sent after login, and it goes out before the
        // login data is read.
        sfs.Send(new ExtensionRequest("startSession",new SFSObject()));

        ISFSObject parameters = (ISFSObject)evt.Params["data"];
        // serverData is passed to ServerData.Initialize with no check that it is present.
        ISFSObject serverData = parameters.GetSFSObject("serverData");

        // The unread count is optional; when the key is missing the earlier value on LoggedInUser
        // is kept.
        if (parameters.ContainsKey("unreadSquadChatMessages"))
        {
            SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages = parameters.GetInt("unreadSquadChatMessages");
        }

        SmartFoxConnection.ServerData.Initialize(serverData);

        // The callback runs last, so it sees the server data and unread count already stored.
        if (loggedInCallback != null)
        {
            loggedInCallback.Invoke(evt);
        }
    }

    void OnLoginError(BaseEvent evt)
    {
        // Listeners are removed before Disconnect, so the events the disconnect raises no longer
        // reach this component's handlers; the user data is then reset and the Authorization scene
        // loaded.
        sfs.RemoveAllEventListeners();
        sfs.Disconnect();
        SmartFoxConnection.LoggedInUser = new LoggedInUserData();

        SceneManager.LoadScene("Authorization");
    }

    public void ForceLogout()
    {
        // Runs the local logout path without sending anything to the server: it clears stored
        // credentials and returns to Authorization.
        OnLogout(new BaseEvent(""));
    }

    void OnLogout(BaseEvent evt)
    {
        // Removing the listeners first stops any further events from reaching this component while
        // the scene changes.
        sfs.RemoveAllEventListeners();
        SmartFoxConnection.LoggedInUser = new LoggedInUserData();

        // In debugging-account mode the Account_ entries and the Google sign-in are left alone;
        // DeviceGuid, which that mode logs in with, is deleted in both modes.
        PlayerPrefs.DeleteKey("Username");
        PlayerPrefs.DeleteKey("PasswordHash");
        PlayerPrefs.DeleteKey("SocialMedia");
        PlayerPrefs.DeleteKey("SocialMediaId");
        PlayerPrefs.DeleteKey("DeviceGuid");
        if (!DebugSettings.Asset.UseDebuggingAccount)
        {
            PlayerPrefs.DeleteKey("Account_Email");
            PlayerPrefs.DeleteKey("Account_SocialMediaToken");
            GoogleSignIn.DefaultInstance.SignOut();
        }
        // PlayerPrefs.Save writes the deletions to disk immediately instead of waiting for the
        // application to quit.
        PlayerPrefs.Save();

        SceneManager.LoadScene("Authorization");
    }

    #endregion

    void OnExtensionResponse(BaseEvent evt)
    {
        // Every extension reply and push carries its command name under cmd and its payload under
        // params.
        string cmd = (string)evt.Params["cmd"];

        // The payload is cast to the concrete SFSObject before being handled as ISFSObject.
        ISFSObject parameters = (SFSObject)evt.Params["params"];

        // The table wins over every branch below. A key that RemoveServerResponseCallback left
        // holding null falls through to the chain, and commands that match nothing anywhere end
        // the method without calling anything.
        if (serverResponsesCallback.ContainsKey(cmd) && serverResponsesCallback[cmd] != null)
        {
            serverResponsesCallback[cmd].Invoke(parameters);
        }
        else if (cmd == "serverRestartAlert")
        {
            // The timestamp is stored before the panel is activated; SetActive(true) runs the
            // panel's enable logic at once, so that logic already finds the new value in
            // ServerData.
            SmartFoxConnection.ServerData.ServerRestartTimestamp = parameters.GetLong("serverRestartTimestamp");

            ComponentGetter.Instance.PanelServerRestart.gameObject.SetActive(true);
        }
        else if (cmd == "getProfileInfo")
        {
            // On a reply without success the old profile data is kept, but both callbacks below
            // still run.
            if (parameters.GetBool("success"))
            {
                SmartFoxConnection.LoggedInUser.InitProfileInfo(parameters);
            }

            if (mainMenuProfileInfoCallback != null)
            {
                mainMenuProfileInfoCallback.Invoke();
            }

            // The per-request callback runs once: it is cleared before it runs, so a later reply or
            // profileUpdate push does not repeat it, while a reload it starts keeps its own.
            if (profileInfoCallback != null)
            {
                Action callback = profileInfoCallback;
                profileInfoCallback = null;
                callback.Invoke();
            }
        }
        else if (cmd == "spinWheel")
        {
            if (spinWheelCallback != null)
            {
                // Every branch from here on follows one pattern: a null check, then the reply
                // payload passed untouched to the field for that command.
                spinWheelCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getCompletedDailyMissions")
        {
            if (getCompletedDailyMissionsCallback != null)
            {
                getCompletedDailyMissionsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getOtherUserInfo")
        {
            if (otherUserInfoCallback != null)
            {
                otherUserInfoCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getAchievements")
        {
            if (getAchievementsCallback != null)
            {
                getAchievementsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "claimAchievementReward")
        {
            if (claimAchievementRewardCallback != null)
            {
                claimAchievementRewardCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getVipRewards")
        {
            if (getVipRewardsCallback != null)
            {
                getVipRewardsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "claimVipReward")
        {
            if(claimVipRewardCallback != null)
            {
                claimVipRewardCallback.Invoke(parameters);
            }
        }
        else if (cmd == "editProfile")
        {
            if (editProfileCallback != null)
            {
                editProfileCallback.Invoke(parameters);
            }
        }
        else if (cmd == "changeFriendStatus")
        {
            if (changeFriendStatusCallback != null)
            {
                changeFriendStatusCallback.Invoke(parameters);
            }
        }
        else if (cmd == "giveGift")
        {
            if (giveGiftCallback != null)
            {
                giveGiftCallback.Invoke(parameters);
            }
        }
        else if (cmd == "createSquad")
        {
            if (createSquadCallback != null)
            {
                createSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "editSquad")
        {
            if (editSquadCallback != null)
            {
                editSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "joinSquad")
        {
            if (joinSquadCallback != null)
            {
                joinSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "requestJoinSquad")
        {
            if (requestJoinSquadCallback != null)
            {
                requestJoinSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "leaveSquad")
        {
            if (leaveSquadCallback != null)
            {
                leaveSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "upgradeSquad")
        {
            if (upgradeSquadCallback != null)
            {
                upgradeSquadCallback.Invoke(parameters);
            }
        }
        else if (cmd == "acceptJoinRequest")
        {
            if (acceptJoinRequestCallback != null)
            {
                acceptJoinRequestCallback.Invoke(parameters);
            }
        }
        else if (cmd == "rejectJoinRequest")
        {
            if (rejectJoinRequestCallback != null)
            {
                rejectJoinRequestCallback.Invoke(parameters);
            }
        }
        else if (cmd == "acceptInvite")
        {
            if (acceptInviteCallback != null)
            {
                acceptInviteCallback.Invoke(parameters);
            }
        }
        else if (cmd == "sendInvite")
        {
            if (sendInviteCallback != null)
            {
                sendInviteCallback.Invoke(parameters);
            }
        }
        else if (cmd == "changeSquadMemberRank")
        {
            if (changeSquadMemberRankCallback != null)
            {
                changeSquadMemberRankCallback.Invoke(parameters);
            }
        }
        else if (cmd == "kickSquadMember")
        {
            if (kickSquadMemberCallback != null)
            {
                kickSquadMemberCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getSquadList")
        {
            if (getSquadListCallback != null)
            {
                getSquadListCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getPlayerRankings")
        {
            if (getPlayerRankingsCallback != null)
            {
                getPlayerRankingsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getFriendRankings")
        {
            if (getFriendRankingsCallback != null)
            {
                getFriendRankingsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getEventRankings")
        {
            if (getEventRankingsCallback != null)
            {
                // Replies to both the current and the previous event rankings arrive here, since
                // both requests use the same command.
                getEventRankingsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "claimEventScoreReward")
        {
            if (claimEventScoreRewardCallback != null)
            {
                claimEventScoreRewardCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getSquadEventRankings")
        {
            if (getSquadEventRankingsCallback != null)
            {
                getSquadEventRankingsCallback.Invoke(parameters);
            }
        }
        else if (cmd == "claimSquadEventScoreReward")
        {
            if (claimSquadEventScoreRewardCallback != null)
            {
                claimSquadEventScoreRewardCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getSquadInfo")
        {
            if (getSquadInfoCallback != null)
            {
                getSquadInfoCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getSquadMembers")
        {
            if (getSquadMembersCallback != null)
            {
                getSquadMembersCallback.Invoke(parameters);
            }
        }
        else if (cmd == "chatEnter")
        {
            if(chatEnterCallback != null)
            {
                chatEnterCallback.Invoke(parameters);
            }
        }
        else if (cmd == "chatLeave")
        {
            if(chatLeaveCallback != null)
            {
                chatLeaveCallback.Invoke(parameters);
            }
        }
        else if (cmd == "chatNewMessage")
        {
            if(chatNewMessageCallback != null)
            {
                // No method in this class sends chatNewMessage or updateChatMembers; these
                // callbacks fire only on messages the server sends unprompted.
                chatNewMessageCallback.Invoke(parameters);
            }
        }
        else if (cmd == "newSquadChatMessage")
        {
            if (newSquadChatMessageCallback != null)
            {
                newSquadChatMessageCallback.Invoke(parameters);
            }
        }
        else if (cmd == "updateChatMembers")
        {
            if(chatMembersUpdateCallback != null)
            {
                chatMembersUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseIngameCurrency")
        {
            if (purchaseIngameCurrencyCallback != null)
            {
                purchaseIngameCurrencyCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseShopItem")
        {
            if (purchaseShopItemCallback != null)
            {
                purchaseShopItemCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseDiamondsSubscription")
        {
            if (purchaseDiamondsSubscriptionCallback != null)
            {
                purchaseDiamondsSubscriptionCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseWeapon")
        {
            if (purchaseWeaponCallback != null)
            {
                purchaseWeaponCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseWeaponUpgrade")
        {
            if (purchaseWeaponUpgradeCallback != null)
            {
                purchaseWeaponUpgradeCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseArmor")
        {
            if (purchaseArmorCallback != null)
            {
                purchaseArmorCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseArmorUpgrade")
        {
            if (purchaseArmorUpgradeCallback != null)
            {
                purchaseArmorUpgradeCallback.Invoke(parameters);
            }
        }
        else if (cmd == "purchaseAccessory")
        {
            if (purchaseAccessoryCallback != null)
            {
                purchaseAccessoryCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getSecondsToEnergyRecharge")
        {
            if (getSecondsToEnergyRechargeCallback != null)
            {
                getSecondsToEnergyRechargeCallback.Invoke(parameters);
            }
        }
        else if (cmd == "createOrFindGame")
        {
            if (CreateFindGameCallback != null)
            {
                // Receives the reply to CreateOrFindGame, which stores no callback of its own.
                CreateFindGameCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getInviteablePlayers")
        {
            if (getInviteablePlayersCallback != null)
            {
                getInviteablePlayersCallback.Invoke(parameters);
            }
        }
        else if (cmd == "gameInvitation")
        {
            if (GameInvitationCallback != null)
            {
                // gameInvitation, inviteToGameRoom, repeatDeclineTimeout and
                // repeatDeclineTimeoutEnd are never sent by this class; their callbacks run only
                // on messages the server sends.
                GameInvitationCallback.Invoke(parameters);
            }
        }
        else if (cmd == "withdrawInvitation")
        {
            if (WithdrawInvitationCallback != null)
            {
                WithdrawInvitationCallback.Invoke(parameters);
            }
        }
        else if (cmd == "acceptGameInvitation")
        {
            if (AcceptGameInvitationCallback != null)
            {
                AcceptGameInvitationCallback.Invoke(parameters);
            }
        }
        else if (cmd == "inviteToGameRoom")
        {
            if (InviteToGameRoomCallback != null)
            {
                InviteToGameRoomCallback.Invoke(parameters);
            }
        }
        else if (cmd == "declineInvitation")
        {
            if (DeclineInvitationCallback != null)
            {
                DeclineInvitationCallback.Invoke(parameters);
            }
        }
        else if (cmd == "repeatDeclineTimeout")
        {
            if(RepeatDeclineTimeoutCallback != null)
            {
                RepeatDeclineTimeoutCallback.Invoke(parameters);
            }
        }
        else if (cmd == "repeatDeclineTimeoutEnd")
        {
            if (RepeatDeclineTimeoutEndCallback != null)
            {
                RepeatDeclineTimeoutEndCallback.Invoke(parameters);
            }
        }
        else if (cmd == "changeGameType")
        {
            if (ChangeGameTypeCallback != null)
            {
                ChangeGameTypeCallback.Invoke(parameters);
            }
        }
        else if (cmd == "changeGameMap")
        {
            if (ChangeGameMapCallback != null)
            {
                ChangeGameMapCallback.Invoke(parameters);
            }
        }
        else if (cmd == "playerEnterGameRoom")
        {
            if (PlayerEnterGameRoomCallback != null)
            {
                // playerEnterGameRoom, playerLeftGameRoom, playerJoinedGame, gameRoomClosed and
                // gameRoomStarted likewise have no request method here and are driven by the
                // server alone.
                PlayerEnterGameRoomCallback.Invoke(parameters);
            }
        }
        else if (cmd == "playerLeftGameRoom")
        {
            if (PlayerLeftGameRoomCallback != null)
            {
                PlayerLeftGameRoomCallback.Invoke(parameters);
            }
        }
        else if (cmd == "playerJoinedGame")
        {
            if (PlayerJoinedGameCallback != null)
            {
                PlayerJoinedGameCallback.Invoke(parameters);
            }
        }
        else if (cmd == "gameRoomClosed")
        {
            if (GameRoomClosedCallback != null)
            {
                GameRoomClosedCallback.Invoke(parameters);
            }
        }
        else if (cmd == "gameRoomStarted")
        {
            if (GameRoomStartedCallback != null)
            {
                GameRoomStartedCallback.Invoke(parameters);
            }
        }
        else if (cmd == "getGameRoomData")
        {
            if (getGameRoomDataCallback != null)
            {
                getGameRoomDataCallback.Invoke(parameters);
            }
        }
        else if (cmd == "profileUpdate")
        {
            // A profileUpdate push triggers a fresh getProfileInfo request. Its reply goes through
            // the getProfileInfo branch, so both profile callbacks, including any pending one-shot
            // callback, run only then.
            sfs.Send(new ExtensionRequest("getProfileInfo", new SFSObject()));
        }
        else if (cmd == "moneyUpdate")
        {
            if (moneyUpdateCallback != null)
            {
                moneyUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "diamondsUpdate")
        {
            if (diamondsUpdateCallback != null)
            {
                diamondsUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "energyUpdate")
        {
            if (energyUpdateCallback != null)
            {
                energyUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "rankUpdate")
        {
            if (rankUpdateCallback != null)
            {
                rankUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "levelUpdate")
        {
            if (levelUpdateCallback != null)
            {
                levelUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "achievementsUpdate")
        {
            if (achievementsUpdateCallback != null)
            {
                achievementsUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "vipStatusUpdate")
        {
            // Stores the new VIP values on LoggedInUser before the callback runs, so listeners can
            // read them from there or from the payload.
            SmartFoxConnection.LoggedInUser.VipStatus = parameters.GetInt("vipStatus");
            SmartFoxConnection.LoggedInUser.VipProgress = parameters.GetInt("vipProgress");

            if (vipStatusUpdateCallback != null)
            {
                vipStatusUpdateCallback.Invoke(parameters);
            }
        }
        else if (cmd == "usersOnlineUpdate")
        {
            // The online count is stored in ServerData before the callback, so code reading
            // ServerData inside the callback already sees the new value.
            SmartFoxConnection.ServerData.UsersOnline = parameters.GetInt("usersOnline");

            if (usersOnlineUpdateCallback != null)
            {
                usersOnlineUpdateCallback.Invoke(parameters);
            }
        }
        else if(cmd == "weaponUpgradeDelivered")
        {
            if(weaponUpgradeDeliveredCallback != null)
            {
                // Set directly by other code; this class has no setter for the delivered-upgrade
                // callbacks.
                weaponUpgradeDeliveredCallback.Invoke(parameters);
            }
        }
        else if (cmd == "armorUpgradeDelivered")
        {
            // The last branch; a command that reaches past it, such as recoverEnergy or
            // equipWeapon without a table entry, is dropped with nothing called.
            if (armorUpgradeDeliveredCallback != null)
            {
                armorUpgradeDeliveredCallback.Invoke(parameters);
            }
        }
    }
}
