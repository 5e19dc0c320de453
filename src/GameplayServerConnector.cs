/*
 * Carries one gameplay scene's traffic over the shared SmartFox connection held by
 * SmartFoxConnection. Player actions go out as extension requests to the last joined room, and
 * server replies come back through OnExtensionResponse. There a handler registered by command name
 * takes priority over the public per-command callback fields. Start decides which listeners exist:
 * tutorial, standard battle, or a bare connection used only for connecting and logging in. Update
 * pumps the SmartFox event queue, so no handler here fires without it. AttemptConnect,
 * OnConnection and OnLogin or OnLoginError form a reconnect chain that ends by loading MainMenu or
 * Authorization.
 */
using Ez.Pooly;
using Google;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplayServerConnector : MonoBehaviour
{
    private Sfs2X.SmartFox sfs;
    /// <summary>
    /// Maps a command name to a handler that OnExtensionResponse checks before its switch. A
    /// non-null entry replaces the built-in case for that command, including "ping" and
    /// "playerLeftGameRoom". A null entry falls back to the switch.
    /// </summary>
    private Dictionary<string, Action<ISFSObject>> serverResponsesCallback = new Dictionary<string, Action<ISFSObject>>();
    /// <summary>
    /// Invoked by OnConnectionLost, both for real CONNECTION_LOST events and for the synthetic
    /// event OnApplicationFocus raises when the connection is down.
    /// </summary>
    private Action<BaseEvent> connectionLostCallback;
    /// <summary>
    /// Run by OnConnection when a connect attempt fails, before the SmartFox instance is replaced.
    /// </summary>
    private Action connectionErrorCallback;

    // Server connection callback methods
    public Action<ISFSObject> GameReadyCallback;
    public Action<ISFSObject> UpdateTimerCallback;
    public Action<ISFSObject> NewPlayerStatsCallback;
    public Action<ISFSObject> RemovePlayerStatsCallback;
    public Action<ISFSObject> SetPlayerStatsCallback;
    public Action<ISFSObject> UpdatePlayerStatsCallback;
    public Action<ISFSObject> UpdateMapPlayersCallback;
    public Action<ISFSObject> ThermalVisionCallback;
    public Action<ISFSObject> TakeDamageCallback;
    public Action<ISFSObject> PlayerKilledCallback;
    public Action<ISFSObject> OneShotCallback;
    public Action<ISFSObject> FirstBloodCallback;
    public Action<ISFSObject> HeadshotCallback;
    public Action<ISFSObject> HeadshotKillCallback;
    public Action<ISFSObject> AssistCallback;
    public Action<ISFSObject> KillStreakCallback;
    public Action<ISFSObject> VengeanceKillCallback;
    public Action<ISFSObject> QuickKillCallback;
    public Action<ISFSObject> RespawnCallback;
    public Action<ISFSObject> PowerupSpawnedCallback;
    public Action<ISFSObject> PowerupDespawnedCallback;
    public Action<ISFSObject> PowerupRemovedCallback;
    public Action<ISFSObject> GameEndCallback;
    public Action<ISFSObject> WaitingForReplayCallback;
    public Action<ISFSObject> UpdateWaitForReplayTimerCallback;
    public Action<ISFSObject> PlayerWantsReplayCallback;
    public Action<ISFSObject> StartReplayCallback;
    public Action<ISFSObject> LeaveCallback;
    public Action<ISFSObject> CreateFindGameCallback;

    /// <summary>
    /// Threshold in seconds for the "ping" extension reply, measured with Time.time.
    /// </summary>
    private static float MAX_PING_GOOD_CONNECTION = 0.4f; // Seconds
    /// <summary>
    /// Inclusive threshold for the lag monitor's lagValue in OnPingPong: 400 ms shows the
    /// bad-connection marker, 399 ms hides it.
    /// </summary>
    private static int MAX_PING_MILLISECONDS = 400;
    private static float PING_TIMER = 4.0f;
    private bool receivedPingResponse = true;

    private float enemyShotTimestamp;
    private float sentPingTimestamp;

    ////////////////////////////// Singleton
    private static GameplayServerConnector _instance;
    public static GameplayServerConnector Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not registered this object, for example
            // when Awake redirected to Authorization instead.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GameplayServerConnector>();
            }
            return _instance;
        }
    }
    //////////////////////////////

    void Awake()
    {
        // With no IconRepository instance the scene is left for Authorization, and neither the
        // analytics event nor the singleton registration happens.
        if (IconRepository.Instance == null)
        {
            SceneManager.LoadScene("Authorization");
        }
        else
        {
            // AppMetrica - Events
            if (!SmartFoxConnection.LoggedInUser.TutorialActive && DebugSettings.Asset.StandardGameLogicActive)
            {
                // Reports the active scene name and a simple description of the current game mode.
                // This happens only outside the tutorial and only when standard game logic is
                // active.
                Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                eventParameters.Add("Map", SceneManager.GetActiveScene().name);
                eventParameters.Add("GameType", Constants.GetSimpleGameModeDescription(SmartFoxConnection.LoggedInUser.CurrentGameType));
                AppMetrica.Instance.ReportEvent("StartBattle", eventParameters);
            }

            _instance = this;
        }
    }

    public SO.ServerSettings ServerSettings;

    // Start is called before the first frame update
    void Start()
    {
        // Play without connecting to M1 server, current GameObject also will be destroyed when scene unloads
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            // If the shared connection was never initialized, Start returns before assigning sfs
            // or adding listeners. sfs therefore stays null, and Update skips ProcessEvents.
            if (SmartFoxConnection.IsInitialized)
            {
                sfs = SmartFoxConnection.Connection;
                // Clears handlers registered on the shared connection by earlier code, so only
                // this object's handlers receive its events.
                sfs.RemoveAllEventListeners(); // Remove all event listeners from connection method
            }
            else
            {
                SceneManager.LoadScene("Authorization");
                return;
            }

            // Announces the player only when the client has already joined the room named in
            // CurrentGameRoomName; otherwise the HUD returns to the main menu.
            if (IsInGameRoom())
            {
                sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
                PlayerEnter();
            }
            else
            {
                FindObjectOfType<PlayerHUD>().ToMainMenu();
            }
        }

        // Tutorial mode clears all listeners again and keeps only extension responses. That is
        // enough for the createOrFindGame reply that ToBattle waits for.
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            sfs = SmartFoxConnection.Connection;
            sfs.RemoveAllEventListeners();
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }
        else {
            // Outside the tutorial these connection and login listeners are added. In a standard
            // battle they sit alongside the extension-response listener added above. When standard
            // logic is inactive, no extension-response listener is added at all.
            sfs = SmartFoxConnection.Connection;

            // Starts the SmartFox lag monitor with a 2-second interval; each measurement arrives
            // as a PING_PONG event handled by OnPingPong.
            sfs.EnableLagMonitor(true, 2);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);
        }
    }

    private void Update()
    {
        // Play without connecting to M1 server, current GameObject also will be destroyed when scene unloads
        if (DebugSettings.Asset.StandardGameLogicActive && sfs != null) 
        {
            // The SmartFox Unity client queues incoming events and dispatches them only from
            // ProcessEvents, so every handler in this class runs here, on the main thread, once
            // per frame.
            sfs.ProcessEvents();
        }
    }

    IEnumerator GamePing()
    {
        while (true)
        {
            if (receivedPingResponse == false)
            {
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            sentPingTimestamp = Time.time;
            receivedPingResponse = false;
            sfs.Send(new ExtensionRequest("ping", new SFSObject(), sfs.LastJoinedRoom));
            yield return new WaitForSeconds(PING_TIMER);
        }
    }

    public void SetServerResponseCallback(string response, Action<ISFSObject> callback)
    {
        // Indexer assignment means registering the same command twice replaces the earlier handler
        // instead of throwing.
        serverResponsesCallback[response] = callback;
    }

    public void SetConnectionLostCallback(Action<BaseEvent> callback)
    {
        connectionLostCallback = callback;
    }

    public void SetConnectionErrorCallback(Action callback)
    {
        connectionErrorCallback = callback;
    }

    bool IsInGameRoom()
    {
        // Compares each joined room's name exactly with CurrentGameRoomName. The result is false
        // when no room is joined or when the stored name matches none of them.
        foreach (Room room in sfs.JoinedRooms)
        {
            if (room.Name.Equals(SmartFoxConnection.LoggedInUser.CurrentGameRoomName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This and the other request senders below target sfs.LastJoinedRoom, so they rely on Start
    /// having assigned sfs and on the game room being the most recently joined one.
    /// </summary>
    public void PlayerEnter()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("playerEnter", reqObj, sfs.LastJoinedRoom));
    }

    public void ToggleThermalVision()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("toggleThermalVision", reqObj, sfs.LastJoinedRoom));
    }

    public void PlayerFire()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("playerFire", reqObj, sfs.LastJoinedRoom));
    }

    public void PlayerHitEnemy(int enemyId, int enemyPart, bool oneShot, bool zooming)
    {
        // Timestamp of the latest hit reported by this client, kept in Time.time seconds.
        enemyShotTimestamp = Time.time;

        // Part 1 counts as a headshot for daily mission progress. It is counted locally before the
        // request is sent, whatever the server decides.
        if (enemyPart == 1)
        {
            SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.PerformHeadshots, 1);
        }

        SFSObject reqObj = new SFSObject();
        // The server reads these four keys: enemyId, enemyPart, oneShot and zooming.
        reqObj.PutInt("enemyId", enemyId);
        reqObj.PutInt("enemyPart", enemyPart);
        reqObj.PutBool("oneShot", oneShot);
        reqObj.PutBool("zooming", zooming);
        sfs.Send(new ExtensionRequest("playerHitEnemy", reqObj, sfs.LastJoinedRoom));         
    }

    public void PowerupHit(int powerupId)
    {
        SFSObject reqObj = new SFSObject();
        // The powerup id travels under the key "spawnId", not "powerupId".
        reqObj.PutInt("spawnId", powerupId);
        sfs.Send(new ExtensionRequest("powerupHit", reqObj, sfs.LastJoinedRoom));
    }

    public void Respawn()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("respawn", reqObj, sfs.LastJoinedRoom));
    }

    public void UseBooster(int boosterType)
    {
        SFSObject reqObj = new SFSObject();
        reqObj.PutInt("boosterType", boosterType);
        sfs.Send(new ExtensionRequest("useBooster", reqObj, sfs.LastJoinedRoom));
    }

    public void CheckTime()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("checkTime", reqObj, sfs.LastJoinedRoom));
    }

    public void Leave()
    {
        // LeaveRoomRequest without arguments leaves the last joined room; it is sent only while
        // the client is in the current game room.
        if (IsInGameRoom())
        {
            sfs.Send(new LeaveRoomRequest());
        }
    }

    public void WantReplay()
    {
        SFSObject reqObj = new SFSObject();
        sfs.Send(new ExtensionRequest("wantsReplay", reqObj, sfs.LastJoinedRoom));
    }

    public void EnemyKilled(bool isHeadshot)
    {
        SFSObject reqObj = new SFSObject();
        reqObj.PutBool("isHeadshot", isHeadshot);
        
        sfs.Send(new ExtensionRequest("enemyKilled", reqObj, sfs.LastJoinedRoom));
    }

    public void GainScore(int amount)
    {
        SFSObject reqObj = new SFSObject();
        reqObj.PutInt("amount", amount);

        sfs.Send(new ExtensionRequest("gainScore", reqObj, sfs.LastJoinedRoom));
    }

    public void Death()
    {
        sfs.Send(new ExtensionRequest("death", new SFSObject(), sfs.LastJoinedRoom));
    }

    public void Victory()
    {
        sfs.Send(new ExtensionRequest("victory", new SFSObject(), sfs.LastJoinedRoom));
    }

    public void FinishTutorial()
    {
        sfs.Send(new ExtensionRequest("finishTutorial", new SFSObject(), sfs.LastJoinedRoom));

        // The local flag is set right after sending, without waiting for any server reply.
        SmartFoxConnection.LoggedInUser.TutorialDone = true;
    }

    public void ToBattle()
    {
        // The handler is stored before the request is sent, so it is in place when the reply
        // arrives. OnExtensionResponse calls it only while TutorialActive is true, and the handler
        // clears that flag first. Later replies therefore go through the normal battle dispatch.
        CreateFindGameCallback = (response) =>
        {
            SmartFoxConnection.LoggedInUser.TutorialActive = false;
            // The reply supplies the room to join as "openRoom" and the game type as an int that
            // is cast to Constants.GameType.
            string roomName = response.GetUtfString("openRoom");
            Constants.GameType gameType = (Constants.GameType)response.GetInt("gameType");

            SmartFoxConnection.Connection.Send(new JoinRoomRequest(roomName));

            // Resets battle state for the new room. The player id is set to -1 and
            // RunningServerSideLogic and JoiningGameInProgress are set to true.
            SmartFoxConnection.LoggedInUser.BattleStats = new BattleStats();
            SmartFoxConnection.LoggedInUser.CurrentGameRoomName = roomName;
            SmartFoxConnection.LoggedInUser.CurrentGameType = gameType;
            SmartFoxConnection.LoggedInUser.CurrentGamePlayerId = -1;
            SmartFoxConnection.LoggedInUser.RunningServerSideLogic = true;
            SmartFoxConnection.LoggedInUser.JoiningGameInProgress = true;

            PlayerHUD.Instance.LoadingPanel.SetActive(true);  // Need to cover screen before actually starting battle
            // Map index 0 is used both for the loading screen and for the scene loaded, matching
            // the mapId 0 sent in the request.
            PlayerHUD.Instance.LoadingPanel.GetComponent<LoadingScreenMapInfo>().DisplayMapInfo(SmartFoxConnection.ServerData.Maps[0], gameType);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SmartFoxConnection.ServerData.Maps[0].Scene);
        };

        SFSObject reqObj = new SFSObject();
        reqObj.PutInt("mapId", 0);
        reqObj.PutInt("gameType", (int)SmartFoxConnection.LoggedInUser.CurrentGameType);
        // No room is passed, so this request goes to the zone-level extension rather than the room
        // extension used by gameplay requests.
        sfs.Send(new ExtensionRequest("createOrFindGame", reqObj));
    }

    public void AttemptConnect()
    {
        // Uses the IP and port of the active server in ServerSettings; the outcome arrives later
        // as a CONNECTION event handled by OnConnection.
        sfs.Connect(ServerSettings.ActiveServer.IP, ServerSettings.ActiveServer.Port);
    }

    #region Event handlers
    private void OnConnectionLost(BaseEvent evt)
    {
        if (connectionLostCallback != null)
        {
            connectionLostCallback(evt);
        }
    }

    private void OnConnection(BaseEvent evt)
    {
        // The "success" parameter decides between logging in and resetting the connection object.
        if ((bool)evt.Params["success"])
        {
            SFSObject sfsObject = new SFSObject();

            // Debug token - for testing purposes
            if (DebugSettings.Asset.UseDebuggingAccount)
            {
                // A debugging account identifies itself only by the device GUID stored in
                // PlayerPrefs.
                sfsObject.PutUtfString("deviceGuid", PlayerPrefs.GetString("DeviceGuid"));
            }
            // Social media token - for login purposes
            else
            {
                // Otherwise the login carries the stored Google email and token, marked with the
                // Google social media type.
                sfsObject.PutInt("socialMedia", (int)MySocialMedia.Google);
                sfsObject.PutUtfString("email", PlayerPrefs.GetString("Account_Email"));
                sfsObject.PutUtfString("token", PlayerPrefs.GetString("Account_SocialMediaToken"));
            }
            // User name and password are empty because identity travels in the params object; the
            // login targets the zone "MainGameZone".
            sfs.Send(new LoginRequest("", "", "MainGameZone", sfsObject));
        }
        else
        {
            // On failure the error callback runs first. A fresh SmartFox instance then replaces
            // both the local and the shared connection, and this object's listeners are registered
            // on it so a later AttemptConnect reaches these handlers again.
            if (connectionErrorCallback != null)
            {
                connectionErrorCallback();
            }
            sfs = new SmartFox();
            SmartFoxConnection.Connection = sfs;
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        }
    }

    private void OnLogin(BaseEvent evt)
    {
        // Despawns every pooled clone before the scene change, then starts the session through the
        // zone extension.
        Pooly.DespawnAllClones();
        sfs.Send(new ExtensionRequest("startSession", new SFSObject()));

        ISFSObject responseParams = (ISFSObject)evt.Params["data"];
        ISFSObject serverConfig = responseParams.GetSFSObject("serverData");

        // The unread squad chat count is updated only when the key is present; otherwise the
        // previous value stays.
        if (responseParams.ContainsKey("unreadSquadChatMessages"))
        {
            SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages = responseParams.GetInt("unreadSquadChatMessages");
        }

        // Server data is initialized from "serverData" before MainMenu starts loading.
        SmartFoxConnection.ServerData.Initialize(serverConfig);

        SceneManager.LoadSceneAsync("MainMenu");
    }

    private void OnLoginError(BaseEvent evt)
    {
        // Listeners are removed before Disconnect, so this disconnection does not reach
        // OnConnectionLost.
        sfs.RemoveAllEventListeners();
        sfs.Disconnect();

        // Only devices with social media account should be able to log out
        if (!DebugSettings.Asset.UseDebuggingAccount)
        {
            // Stored social credentials are erased and the Google session is signed out only for
            // non-debug accounts. The debug device GUID stays.
            PlayerPrefs.DeleteKey("Account_Email");
            PlayerPrefs.DeleteKey("Account_SocialMediaToken");
            PlayerPrefs.Save();

            GoogleSignIn.DefaultInstance.SignOut();
        }

        // The user data is replaced with a fresh instance before returning to Authorization.
        SmartFoxConnection.LoggedInUser = new LoggedInUserData();
        SceneManager.LoadScene("Authorization");
    }

    private void OnPingPong(BaseEvent evt)
    {
        // lagValue is in milliseconds from the lag monitor and is compared with the inclusive 400
        // ms threshold.
        PlayerHUD.Instance.BadConnection.SetActive((int)evt.Params["lagValue"] >= MAX_PING_MILLISECONDS);   
    }

    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject responseParams = (SFSObject)evt.Params["params"];

        // Outside the tutorial, a registered handler wins and returns early; otherwise the switch
        // below calls the matching public callback field if it is set. Commands with no case are
        // ignored.
        if (!SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            if (serverResponsesCallback.ContainsKey(cmd) && serverResponsesCallback[cmd] != null)
            {
                serverResponsesCallback[cmd](responseParams);
                return;
            }
            switch (cmd)
            {
                case "ping":
                {
                    receivedPingResponse = true;
                    // Elapsed Time.time since the ping was sent. For example, sent at 10.0 and
                    // answered at 10.5 gives 0.5, which exceeds 0.4 and shows the bad-connection
                    // marker.
                    if (Time.time - sentPingTimestamp > MAX_PING_GOOD_CONNECTION)
                    {
                        PlayerHUD.Instance.BadConnection.SetActive(true); // Bad connection
                    }
                    else
                    {
                        PlayerHUD.Instance.BadConnection.SetActive(false);
                    }
                    break;
                }
                case "gameReady":
                {
                    if (GameReadyCallback != null) GameReadyCallback(responseParams);
                    break;
                }
                case "updateTimer":
                {
                    if (UpdateTimerCallback != null) UpdateTimerCallback(responseParams);
                    break;
                }
                case "newPlayerStats":
                {
                    if (NewPlayerStatsCallback != null) NewPlayerStatsCallback(responseParams);
                    break;
                }
                case "removePlayerStats":
                {
                    if (RemovePlayerStatsCallback != null) RemovePlayerStatsCallback(responseParams);
                    break;
                }
                case "setPlayerStats":
                {
                    if (SetPlayerStatsCallback != null) SetPlayerStatsCallback(responseParams);
                    break;
                }
                case "updatePlayerStats":
                {
                    if (UpdatePlayerStatsCallback != null) UpdatePlayerStatsCallback(responseParams);
                    break;
                }
                case "updateMapPlayers":
                {
                    if (UpdateMapPlayersCallback != null) UpdateMapPlayersCallback(responseParams);
                    break;
                }
                case "thermalVision":
                {
                    if (ThermalVisionCallback != null) ThermalVisionCallback(responseParams);
                    break;
                }
                case "takeDamage":
                {
                    if (TakeDamageCallback != null) TakeDamageCallback(responseParams);
                    break;
                }
                case "playerKilled":
                {
                    if (PlayerKilledCallback != null) PlayerKilledCallback(responseParams);
                    break;
                }
                case "oneShot":
                {
                    if (OneShotCallback != null) OneShotCallback(responseParams);
                    break;
                }
                case "firstBlood":
                {
                    if (FirstBloodCallback != null) FirstBloodCallback(responseParams);
                    break;
                }
                case "headshot":
                {
                    if (HeadshotCallback != null) HeadshotCallback(responseParams);
                    break;
                }
                case "headshotKill":
                {
                    if (HeadshotKillCallback != null) HeadshotKillCallback(responseParams);
                    break;
                }
                case "assist":
                {
                    if (AssistCallback != null) AssistCallback(responseParams);
                    break;
                }
                case "killStreak":
                {
                    if (KillStreakCallback != null) KillStreakCallback(responseParams);
                    break;
                }
                case "vengeanceKill":
                {
                    if (VengeanceKillCallback != null) VengeanceKillCallback(responseParams);
                    break;
                }
                case "quickKill":
                {
                    if (QuickKillCallback != null) QuickKillCallback(responseParams);
                    break;
                }
                case "respawn":
                {
                    if (RespawnCallback != null) RespawnCallback(responseParams);
                    break;
                }
                case "powerupSpawned":
                {
                    if (PowerupSpawnedCallback != null) PowerupSpawnedCallback(responseParams);
                    break;
                }
                case "powerupDespawned":
                {
                    if (PowerupDespawnedCallback != null) PowerupDespawnedCallback(responseParams);
                    break;
                }
                case "powerupRemoved":
                {
                    if (PowerupRemovedCallback != null) PowerupRemovedCallback(responseParams);
                    break;
                }
                case "gameEnd":
                {
                    if (GameEndCallback != null) GameEndCallback(responseParams);
                    break;
                }
                case "waitingForReplay":
                {
                    if (WaitingForReplayCallback != null) WaitingForReplayCallback(responseParams);
                    break;
                }
                case "updateWaitForReplayTimer":
                {
                    if (UpdateWaitForReplayTimerCallback != null) UpdateWaitForReplayTimerCallback(responseParams);
                    break;
                }
                case "playerWantsReplay":
                {
                    if (PlayerWantsReplayCallback != null) PlayerWantsReplayCallback(responseParams);
                    break;
                }
                case "startReplay":
                {
                    if (StartReplayCallback != null) StartReplayCallback(responseParams);
                    break;
                }
                case "leave":
                {
                    if (LeaveCallback != null) LeaveCallback(responseParams);
                    break;
                }
                case "playerLeftGameRoom":
                {
                    // Only clears the current room's player list; no callback field is invoked for
                    // this command.
                    SmartFoxConnection.LoggedInUser.CurrentGameRoomData.Players.Clear();
                    break;
                }
            }
        }
        else if (cmd.Equals("createOrFindGame") && CreateFindGameCallback != null)
        {
            CreateFindGameCallback(responseParams);
        }
    }

    /// <summary>
    /// Runs on both gaining and losing focus. Outside the tutorial with standard logic, it asks the
    /// server to check time.
    /// </summary>
    void OnApplicationFocus()
    {
        // Play without connecting to M1 server, current GameObject also will be destroyed when scene unloads
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            CheckTime();
        }
        // A dropped connection is reported through OnConnectionLost with an empty-typed event, so
        // the lost-connection callback also sees disconnections noticed on focus changes.
        if (!SmartFoxConnection.Connection.IsConnected) {
            OnConnectionLost(new BaseEvent(""));
        }
    }
    #endregion
}
