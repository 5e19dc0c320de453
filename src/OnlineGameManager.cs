/*
 * Keeps the client's view of an online match in step with the gameplay server. Awake gathers the
 * scene's managers and spawn points, then subscribes handlers to GameplayServerConnector
 * callbacks; each handler reads fields from an ISFSObject and updates shared state. That state is
 * the Players stat list, the OtherPlayers map from player id to a pooled remote model, and the
 * PowerupsOnMap map from spawn id to powerup. The handlers pass it to the HUD, timer, score,
 * damage and message managers. When standard game logic is off and the tutorial is inactive, a
 * local test mode can instead place bots and health powerups on every spawn point.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ez.Pooly;
using Sfs2X.Entities.Data;


public class OnlineGameManager : MonoBehaviour {

    /// <summary>
    /// Cached scene instance; the Instance getter fills it lazily with FindObjectOfType on first
    /// access and again whenever the cached object has been destroyed.
    /// </summary>
    private static OnlineGameManager _instance;

    public static OnlineGameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<OnlineGameManager>();
            }

            return _instance;
        }
    }

    public GameObject Player;
    private DamageManager damageManager;
    private PlayerHUD playerHUD;
    private AbilitiesManager abilitiesManager;
    private ScoreManager scoreManager;
    private MessageManager messageManager;
    private TimerManager timerManager;
    public GameObject PlayerSpawnPointsContainer;
    /// <summary>
    /// SpawnPoint components under the enemy container; the server's "spawnId" values index this
    /// list directly.
    /// </summary>
    private List<SpawnPoint> PlayerSpawnPoints;
    public GameObject AlliedPlayerSpawnPointsContainer;
    /// <summary>
    /// Spawn points for allies; a slot is picked through AlliesSpawnPointsMap rather than by a
    /// server index.
    /// </summary>
    private List<SpawnPoint> AlliedPlayerSpawnPoints;
    public GameObject PowerupSpawnPointsContainer;
    /// <summary>
    /// Direct children of the powerup container in hierarchy order; the server's powerup "spawnId"
    /// indexes this list.
    /// </summary>
    private List<GameObject> PowerupSpawnPoints;

    public GameObject PlayerTarget;
    public GameObject[] DummyTargets;

    public GameObject OtherPlayerPrefab;
    /// <summary>
    /// Pool prefab names indexed by the server's "powerupType" value.
    /// </summary>
    public string[] PowerupPrefabs;
    /// <summary>
    /// Scoreboard data for every player in the match, the local player included; filled by
    /// AddNewPlayer and SetPlayerStats.
    /// </summary>
    public List<PlayerInGame> Players = new List<PlayerInGame>();

    private bool isThermalVisionActive = false;

    public GameplayServerConnector serverConnector;

    /// <summary>
    /// Runs before any server callback can arrive, so all lookups and subscriptions happen here.
    /// The displayKillMessages field initializer runs when the object is constructed, before Awake,
    /// so the PlayerPrefs value read here is the one that applies; a missing key defaults to 1,
    /// which turns kill messages on.
    /// </summary>
    public void Awake() {
      displayKillMessages = PlayerPrefs.GetInt("KillMessages", 1) == 1;

      Player = GameObject.Find("Player");
      PlayerSpawnPointsContainer = GameObject.Find("SpawnPositions_Enemies");
      AlliedPlayerSpawnPointsContainer = GameObject.Find("SpawnPositions_Allied");
      PowerupSpawnPointsContainer = GameObject.Find("SpawnPositions_Powerups");
      // Player must exist in the scene; Find returns null otherwise and this GetComponent call
      // would throw.
      damageManager = Player.GetComponent<DamageManager>();
      playerHUD = FindObjectOfType<PlayerHUD>();
      abilitiesManager = FindObjectOfType<AbilitiesManager>();
      scoreManager = FindObjectOfType<ScoreManager>();
      messageManager = FindObjectOfType<MessageManager>();
      timerManager = FindObjectOfType<TimerManager>();

      PlayerSpawnPoints = new List<SpawnPoint>();
      // Each container is optional; when it is missing its list stays empty instead of null.
      if(PlayerSpawnPointsContainer != null) {
        foreach(SpawnPoint child in PlayerSpawnPointsContainer.GetComponentsInChildren<SpawnPoint>()) {
          PlayerSpawnPoints.Add(child);
        }
      }

      AlliedPlayerSpawnPoints = new List<SpawnPoint>();
      if(AlliedPlayerSpawnPointsContainer != null) {
        foreach(SpawnPoint child in AlliedPlayerSpawnPointsContainer.GetComponentsInChildren<SpawnPoint>()) {
          AlliedPlayerSpawnPoints.Add(child);
        }
      }

      PowerupSpawnPoints = new List<GameObject>();
		if (PowerupSpawnPointsContainer != null)
		{
			for (int i = 0; i < PowerupSpawnPointsContainer.transform.childCount; i++)
			{
				PowerupSpawnPoints.Add(PowerupSpawnPointsContainer.transform.GetChild(i).gameObject);
			}
		}

      PlayerTarget = GameObject.FindGameObjectWithTag("Player");
      DummyTargets = GameObject.FindGameObjectsWithTag("DummyBotTarget");

      // Server-driven logic and the local positioning test exclude each other, and both are
      // skipped while the tutorial is active.
      if(DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive) {

        serverConnector = FindObjectOfType<GameplayServerConnector>();

        serverConnector.GameReadyCallback += GameReady;

        serverConnector.UpdateTimerCallback += UpdateTimer;

        serverConnector.NewPlayerStatsCallback += AddNewPlayer;
        serverConnector.RemovePlayerStatsCallback += RemovePlayer;
        serverConnector.SetPlayerStatsCallback += SetPlayerStats;
        serverConnector.UpdatePlayerStatsCallback += UpdatePlayerStats;
        serverConnector.UpdateMapPlayersCallback += UpdatePlayersOnMap;
        serverConnector.ThermalVisionCallback += ThermalVision;

        // This response is registered by command name through SetServerResponseCallback, unlike
        // the other handlers, which are attached to delegate properties.
        serverConnector.SetServerResponseCallback("shootAndMiss", ShootAndMiss);

        serverConnector.TakeDamageCallback += TakeDamage;
        serverConnector.PlayerKilledCallback += PlayerKilled;

        serverConnector.FirstBloodCallback += FirstBlood;
        serverConnector.OneShotCallback += OneShot;
        serverConnector.AssistCallback += Assist;
        serverConnector.HeadshotCallback += Headshot;
        serverConnector.HeadshotKillCallback += HeadshotKill;
        serverConnector.KillStreakCallback += KillStreak;
        serverConnector.VengeanceKillCallback += VengeanceKill;
        serverConnector.QuickKillCallback += QuickKill;

        serverConnector.RespawnCallback += Respawn;

        serverConnector.PowerupSpawnedCallback += SpawnPowerup;
        serverConnector.PowerupDespawnedCallback += DespawnPowerup;
        serverConnector.PowerupRemovedCallback += RemovePowerup;

        serverConnector.GameEndCallback += GameEnd;

        serverConnector.WaitingForReplayCallback += WaitingForReplay;
        serverConnector.UpdateWaitForReplayTimerCallback += UpdateWaitForReplayTimer;
        serverConnector.PlayerWantsReplayCallback += PlayerWantsReplay;
        serverConnector.StartReplayCallback += StartReplay;

        serverConnector.LeaveCallback += Leave;

      //Initialize bots in local testing
      } else if(!SmartFoxConnection.LoggedInUser.TutorialActive && DebugSettings.Asset.EnemyPositionsTest) {
        // Test mode only: no server messages drive these objects, and the bots are keyed into
        // OtherPlayers directly.
        InitializeEnemyPositioningTest();
        InitializePowerupsPositioningTest();
      }
    }

    private void InitializeEnemyPositioningTest() {
      // Test bots get ids 1, 2, 3 and so on in the order of PlayerSpawnPoints. With four spawn
      // points the keys are 1 to 4, and each bot takes a random pose from its own spawn point.
      int playerIndex = 1;
      foreach(SpawnPoint point in PlayerSpawnPoints) {
        GameObject EnemyBot = Pooly.Spawn("BotNewModel", point.transform.position, Quaternion.identity).gameObject;
        EnemyAdvanced advanced = EnemyBot.GetComponent<EnemyAdvanced>();
        advanced.enabled = true;
        advanced.isBot = true;
        advanced.isAllied = false;
        advanced.spawnPoint = point.gameObject;
        advanced.spawnPointComponent = point;
        advanced.spawnPose = point.GetRandomPose();
        advanced.camouflage = 0;
        advanced.InitThermalDetectionTimer();
        advanced.SwitchThermalVision(isThermalVisionActive);
        advanced.ActivateComponents();
        advanced.InitModelRandom();
        OtherPlayers.Add(playerIndex, advanced);
        playerIndex++;
      }  
    }

    private void InitializePowerupsPositioningTest() {
      // Places a health powerup on every powerup spawn point; the instances are not tracked in
      // PowerupsOnMap.
      foreach(GameObject point in PowerupSpawnPoints) {
        GameObject Powerup = Pooly.Spawn("Powerup_Health", point.transform.position, Quaternion.identity).gameObject;
      }
    }

    /// <summary>
    /// Linear search over Players; returns the first player with the id, or null when none matches.
    /// </summary>
    public PlayerInGame GetPlayerById(int id) {
      foreach(PlayerInGame player in Players) {
        if(player.Id == id) {
          return player;
        }
      }
      return null;
    }

    /// <summary>
    /// Finds the local player by the id AddNewPlayer stored on LoggedInUser; returns null until the
    /// server has sent that player's stats.
    /// </summary>
    public PlayerInGame GetLocalPlayerData() {
      return GetPlayerById(SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
    }

    /// <summary>
    /// Returns false when local data is not yet available, so callers never dereference a null
    /// player here.
    /// </summary>
    public bool IsAvengerTargetForLocalPlayer(int playerId) {
      if(GetLocalPlayerData() == null) {
        return false;
      }
      return GetLocalPlayerData().VengeanceTarget == playerId;
    }

    /// <summary>
    /// Maps a remote player id to its pooled model. An entry can stay while its model is disabled,
    /// and UpdatePlayersOnMap treats such an entry as needing a fresh model.
    /// </summary>
    public Dictionary<int, EnemyAdvanced> OtherPlayers = new Dictionary<int, EnemyAdvanced>();
    /// <summary>
    /// Gives each allied player id a fixed index into AlliedPlayerSpawnPoints, assigned in order of
    /// first appearance.
    /// </summary>
    public Dictionary<int, int> AlliesSpawnPointsMap = new Dictionary<int, int>();
    /// <summary>
    /// Keyed by powerup spawn id, so at most one powerup can sit on each spawn point; Add throws if
    /// a key is already present.
    /// </summary>
    public Dictionary<int, Powerup> PowerupsOnMap = new Dictionary<int, Powerup>();

    private bool displayKillMessages = false;
    private bool displayScoringMessages = false;

    /// <summary>
    /// Sorts a copy, so Players keeps its order. The comparer puts higher scores first and breaks
    /// ties by lower Id. For example, scores 10 and 7 give the 10 first, and two players on 5
    /// points with ids 3 and 5 give id 3 first.
    /// </summary>
    public List<PlayerInGame> GetSortedPlayersScore() {
      List<PlayerInGame> sortedPlayers = new List<PlayerInGame>();
      foreach(PlayerInGame player in Players) {
        sortedPlayers.Add(player);
      }
      sortedPlayers.Sort((a, b) => a.Score != b.Score ? a.Score >= b.Score ? -1 : 1 : (a.Id >= b.Id ? (a.Id <= b.Id ? 0 : 1) : -1));
      return sortedPlayers;
    }

    /// <summary>
    /// Uses the same ordering as GetSortedPlayersScore, limited to players on the given team.
    /// </summary>
    public List<PlayerInGame> GetSortedPlayersScoreForTeam(Constants.PlayerTeam team) {
      List<PlayerInGame> sortedPlayers = new List<PlayerInGame>();
      foreach(PlayerInGame player in Players) {
        if(player.Team == team)
        {
          sortedPlayers.Add(player);
        }
      }
      sortedPlayers.Sort((a, b) => a.Score != b.Score ? a.Score >= b.Score ? -1 : 1 : (a.Id >= b.Id ? (a.Id <= b.Id ? 0 : 1) : -1));
      return sortedPlayers;
    }

    /// <summary>
    /// Takes the first entry of the sorted list, so it expects at least one player in the ranked
    /// set. Game types not listed in the switch return null.
    /// </summary>
    public PlayerInGame GetWinningPlayer() {
      Constants.GameType gameType = SmartFoxConnection.LoggedInUser.CurrentGameType;
      switch(gameType) {
        case Constants.GameType.Deathmatch:
        case Constants.GameType.Duel:
        case Constants.GameType.Party:
          return GetSortedPlayersScore()[0];
        
        case Constants.GameType.TeamBattle:
        case Constants.GameType.TeamParty:
          Constants.PlayerTeam team = GetWinningTeam();
          return GetSortedPlayersScoreForTeam(team)[0];
      } 

      return null;
    }
    
    /// <summary>
    /// Compares the summed scores of the two teams. For example, Red 40 against Blue 40 is a tie
    /// and returns Red, and Red 30 against Blue 45 returns Blue.
    /// </summary>
    public Constants.PlayerTeam GetWinningTeam() {
      int redScore = GetTotalScoreForTeam(Constants.PlayerTeam.Red);
      int blueScore = GetTotalScoreForTeam(Constants.PlayerTeam.Blue);
      if(redScore < blueScore) {
        return Constants.PlayerTeam.Blue;
      }
      return Constants.PlayerTeam.Red;  //if it's a tie or red score higher, return Red
    }

    private int GetTotalScoreForTeam(Constants.PlayerTeam team) {
      int totalScore = 0;
      foreach(PlayerInGame player in Players) {
        if(player.Team == team) {
          totalScore += player.Score;
        }
      }
      return totalScore;
    }

    /// <summary>
    /// Stores the state so test bots created later start with it. Only non-allied models are
    /// switched, so allies are left as they are.
    /// </summary>
    public void SwitchThermalVision(bool isOn) {
      isThermalVisionActive = isOn;
      foreach(EnemyAdvanced player in OtherPlayers.Values) {
        if(!player.isAllied) {
          player.SwitchThermalVision(isOn);
        }
      }
    }
    
    //Server callbacks below --------------------------------------------------

    private void GameReady(ISFSObject sfsObject) {
      // Both the HUD and the timer are only told that play has started; the server message's
      // contents are not read.
      playerHUD.GameReady = true;
      timerManager.GameReady = true;
    }

    private void UpdateTimer(ISFSObject sfsObject) {
      // The server sends milliseconds and the timer holds seconds, so 90500 becomes 90.5.
      timerManager.curTime = sfsObject.GetLong("timeLeft") / 1000f;
    }

    /// <summary>
    /// Adds without checking for an existing id. When the entry belongs to the logged-in user, its
    /// id and team are stored on LoggedInUser, and every "is this me" comparison in this class
    /// depends on them.
    /// </summary>
    private void AddNewPlayer(ISFSObject sfsObject) {
      PlayerInGame player = new PlayerInGame(sfsObject);

      Players.Add(player);
      if(player.UserId == SmartFoxConnection.LoggedInUser.UserId) {
        SmartFoxConnection.LoggedInUser.CurrentGamePlayerId = player.Id;
        SmartFoxConnection.LoggedInUser.CurrentGamePlayerTeam = player.Team;
      }
      // The scoreboard is refreshed only while it is open, so a closed scoreboard is not redrawn
      // for every change.
      if(playerHUD.IsScoreboardActive()) {
        playerHUD.UpdateScoreboard();
      }
    }

    /// <summary>
    /// Removes only the first matching entry. The model is despawned only if one exists, because
    /// players who never appeared on the map have no entry in OtherPlayers.
    /// </summary>
    private void RemovePlayer(ISFSObject sfsObject) {
      int playerId = sfsObject.GetInt("playerId");
			int playerIndex = -1;
			for (int i = 0; i < Players.Count; ++i)
			{
				if (Players[i].Id == playerId)
				{
					playerIndex = i;
					break;
				}
			}
			if (playerIndex > -1)
			{
				Players.RemoveAt(playerIndex);

				EnemyAdvanced playerModel;
				OtherPlayers.TryGetValue(playerId, out playerModel);
				
				if(playerModel != null) {
					OtherPlayers.Remove(playerId);
					Pooly.Despawn(playerModel.transform);
				}
			}
      
    }

    private void UpdatePlayerStats(ISFSObject sfsObject) {
      ISFSArray stats = sfsObject.GetSFSArray("stats");
      // Each entry's "id" must already be in Players; GetPlayerById returns null for an unknown
      // id, and calling UpdateScoringStats on it would throw.
      foreach(ISFSObject playerStat in (IEnumerable)stats) {
        PlayerInGame player = GetPlayerById(playerStat.GetInt("id"));
        player.UpdateScoringStats(playerStat);
      }

      if(playerHUD.IsScoreboardActive()) {
        playerHUD.UpdateScoreboard();
      }
    }

    /// <summary>
    /// Rebuilds the whole list through AddNewPlayer, so the local player's id and team are set
    /// again from the new data.
    /// </summary>
    private void SetPlayerStats(ISFSObject sfsObject) {
      Players.Clear();

      ISFSArray stats = sfsObject.GetSFSArray("stats");
      foreach(ISFSObject playerStat in (IEnumerable)stats) {
        AddNewPlayer(playerStat);
      }
    }

    /// <summary>
    /// Ignored once the round is over, so no models are spawned or updated after the game ends.
    /// </summary>
    private void UpdatePlayersOnMap(ISFSObject sfsObject) {

      if(PlayerHUD.Instance.roundOver) {
        return;
      }

      ISFSArray playerStats = sfsObject.GetSFSArray("players");
      foreach(ISFSObject playerStat in (IEnumerable)playerStats) {
        // The local player has no model in OtherPlayers; its own DamageManager receives the
        // server's health values instead.
        if(playerStat.GetInt("id") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {    //UPDATING OWN HEALTH
          damageManager.InitMaximumHp(playerStat.GetInt("maxHealth"));
          damageManager.hp = playerStat.GetInt("health");
        } else if(IsOtherPlayerEnemy(GetPlayerById(playerStat.GetInt("id")))) {
          bool isInitializedModel = OtherPlayers.ContainsKey(playerStat.GetInt("id"));
          
          // A model is created when none is recorded or the recorded one is disabled. A player
          // reported with zero health gets no model until a later update shows health above zero.
          if(!isInitializedModel || !OtherPlayers[playerStat.GetInt("id")].enabled) {  //IF NEW ENEMY POSITION, INITIALIZE MODEL
            if(playerStat.GetInt("health") > 0) {
              // The spawn position comes from PlayerSpawnPoints at the index given by "spawnId",
              // so that value must lie within the list's range.
              GameObject EnemyBot = Pooly.Spawn("BotNewModel", PlayerSpawnPoints[playerStat.GetInt("spawnId")].transform.position, Quaternion.identity).gameObject;
              EnemyAdvanced advanced = EnemyBot.GetComponent<EnemyAdvanced>();
              advanced.enabled = true;
              advanced.playerIndex = playerStat.GetInt("id");
              advanced.isBot = playerStat.GetBool("isBot");
              advanced.isAllied = false;
              advanced.spawnPointId = playerStat.GetInt("spawnId");
              advanced.spawnPoint = PlayerSpawnPoints[playerStat.GetInt("spawnId")].gameObject;
              advanced.spawnPointComponent = PlayerSpawnPoints[playerStat.GetInt("spawnId")];
              advanced.spawnPose = (Constants.SpawnPose)playerStat.GetInt("pose");
              advanced.camouflage = playerStat.GetInt("camouflage");
              advanced.ActivateComponents();
              advanced.InitModel(GetPlayerById(playerStat.GetInt("id")));
              advanced.InitThermalDetectionTimer();
              // The new enemy follows the current thermal vision state of the controller, not the
              // isThermalVisionActive field.
              advanced.SwitchThermalVision(ThermoVisionController.Instance.isTVEnabled);
              DamageManager playerDamageManager = EnemyBot.GetComponent<DamageManager>();
              playerDamageManager.InitMaximumHp(playerStat.GetInt("maxHealth"));
              playerDamageManager.hp = playerStat.GetInt("health");
              // Replacing a disabled model: the old instance has its
              // shouldClearUpOnlinePlayersList flag cleared, and its entry is removed before the
              // new model is added under the same id, because Dictionary.Add would throw on a
              // duplicate key.
              if(isInitializedModel) {
                OtherPlayers[playerStat.GetInt("id")].shouldClearUpOnlinePlayersList = false;
                OtherPlayers.Remove(playerStat.GetInt("id"));
              }
              OtherPlayers.Add(playerStat.GetInt("id"), advanced);
            }
          } else {                          //OR UPDATE EXISTING ONES
            
            EnemyAdvanced enemyPlayer = OtherPlayers[playerStat.GetInt("id")];
            if(playerStat.GetInt("health") > 0) {
              enemyPlayer.isBot = playerStat.GetBool("isBot");
              DamageManager playerDamageManager = enemyPlayer.GetComponent<DamageManager>();
              playerDamageManager.InitMaximumHp(playerStat.GetInt("maxHealth"));
              playerDamageManager.hp = playerStat.GetInt("health");
              // A changed "spawnId" moves the existing model to the new spawn point's position
              // instead of spawning a new one.
              if(enemyPlayer.spawnPointId != playerStat.GetInt("spawnId")) {  //new spawn point - teleport
                enemyPlayer.spawnPointId = playerStat.GetInt("spawnId");
                enemyPlayer.transform.position = PlayerSpawnPoints[playerStat.GetInt("spawnId")].transform.position;
              }
            } else {    //despawn player if dead
              // The model is despawned but the OtherPlayers entry is not removed here;
              // OnPlayerDespawned is the method that removes entries.
              Pooly.Despawn(enemyPlayer.transform);
            }
          }
        } else {    //update or instantiate allied players
          
          bool isInitializedModel = OtherPlayers.ContainsKey(playerStat.GetInt("id"));
          
          if(!isInitializedModel || !OtherPlayers[playerStat.GetInt("id")].enabled) {  //IF NEW PLAYER, INITIALIZE MODEL
            if(playerStat.GetInt("health") > 0) {
              GameObject alliedPlayer = null;

              // Allies keep their slot across respawns. A new ally takes the next free index,
              // equal to the map's current count. With two allies already mapped to 0 and 1, a
              // third ally gets slot 2.
              if(AlliesSpawnPointsMap.ContainsKey(playerStat.GetInt("id"))) {
                alliedPlayer = AlliedPlayerSpawnPoints[AlliesSpawnPointsMap[playerStat.GetInt("id")]].gameObject;
              } else {
                alliedPlayer = AlliedPlayerSpawnPoints[AlliesSpawnPointsMap.Keys.Count].gameObject;
                AlliesSpawnPointsMap.Add(playerStat.GetInt("id"), AlliesSpawnPointsMap.Keys.Count);
              }

              // Unlike enemies, allies also take the spawn point's rotation and always stand.
              GameObject EnemyBot = Pooly.Spawn("BotNewModel", alliedPlayer.transform.position, alliedPlayer.transform.rotation).gameObject;
              EnemyAdvanced advanced = EnemyBot.GetComponent<EnemyAdvanced>();
              advanced.enabled = true;
              advanced.playerIndex = playerStat.GetInt("id");
              advanced.isBot = playerStat.GetBool("isBot");
              advanced.isAllied = true;
              advanced.spawnPoint = alliedPlayer;
              advanced.spawnPose = Constants.SpawnPose.Standing;
              // Allies are not tracked and do not show thermal vision.
              advanced.SetIsTracked(false);
              advanced.InitModel(GetPlayerById(playerStat.GetInt("id")));
              advanced.SwitchThermalVision(false);
              DamageManager playerDamageManager = EnemyBot.GetComponent<DamageManager>();
              playerDamageManager.InitMaximumHp(playerStat.GetInt("maxHealth"));
              playerDamageManager.hp = playerStat.GetInt("health");
              if(isInitializedModel) {
                OtherPlayers[playerStat.GetInt("id")].shouldClearUpOnlinePlayersList = false;
                OtherPlayers.Remove(playerStat.GetInt("id"));
              }
              OtherPlayers.Add(playerStat.GetInt("id"), advanced);
            }
          }
        }
      }
    }

    /// <summary>
    /// In Deathmatch, Duel and Party every other player is an enemy. In other game types an enemy
    /// is any player whose team differs from the local player's.
    /// </summary>
    private bool IsOtherPlayerEnemy(PlayerInGame player) {
      if(SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Deathmatch
      || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Duel
      || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Party)
      {
        return true;
      }
      return !(SmartFoxConnection.LoggedInUser.CurrentGamePlayerTeam == player.Team);
    }

    private void ThermalVision(ISFSObject sfsObject) {
      // Turning on only calls TurnOn when the controller is not already enabled. Turning off
      // always resets the controller, drains the battery, disables auto-on, updates the HUD and
      // switches every enemy model off.
      if(sfsObject.GetBool("isOn")) {
        if(!ThermoVisionController.Instance.isTVEnabled) {
          ThermoVisionController.Instance.TurnOn();
          playerHUD.UpdateThermalVisionButton();
        }
      } else {
        ThermoVisionController.Instance.TurnOff();
        ThermoVisionController.Instance.battery = 0;
        ThermoVisionController.Instance.autoOn = false;
        playerHUD.DisplayThermalVisionBattery();
        playerHUD.DisableThermalVision();
        SwitchThermalVision(false);
      }
    }

    /// <summary>
    /// Plays only the missed-shot animation of the shooter's model; it does nothing if the shooter
    /// has no model.
    /// </summary>
    private void ShootAndMiss(ISFSObject sfsObject) {
      EnemyAdvanced advanced;
      OtherPlayers.TryGetValue(sfsObject.GetInt("sourceId"), out advanced);
      if(advanced != null) {
        advanced.ShootAndMiss();
      }
    }

    /// <summary>
    /// Two separate effects. First the shooter's model, if it belongs to another player and is
    /// enabled, plays the shot toward the target. Then the target's health is applied, either to
    /// the local player or to a remote model.
    /// </summary>
    private void TakeDamage(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") != SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        EnemyAdvanced advanced;
        OtherPlayers.TryGetValue(sfsObject.GetInt("sourceId"), out advanced);
        if(advanced != null && advanced.enabled) {
          advanced.ShootAtOtherPlayer(sfsObject.GetInt("targetId"));
        }
      }

      if(sfsObject.GetInt("targetId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {    //local player is taking damage
        // The server's "targetHealth" replaces local health outright; no damage amount is
        // subtracted on the client.
        damageManager.hp = sfsObject.GetInt("targetHealth");
        EnemyAdvanced advanced;
        OtherPlayers.TryGetValue(sfsObject.GetInt("sourceId"), out advanced);
        if(advanced != null) {
          // The damage indicator needs the shooter's position, so it appears only when the shooter
          // has a model in OtherPlayers.
          playerHUD.DisplayDamageIndicator(advanced.transform.position);
        }
        abilitiesManager.OnDamageTaken();
      } else {      //other player or me, seeing others player's behaviour
        if(OtherPlayers.ContainsKey(sfsObject.GetInt("targetId"))) {
          EnemyAdvanced otherPlayer = OtherPlayers[sfsObject.GetInt("targetId")];
          if(otherPlayer.enabled) {
            otherPlayer.TakeDamage(sfsObject.GetInt("targetHealth"), sfsObject.GetInt("bodyPart"));
          }

          // The hit sound plays for any damaged remote player that survives, even when its model
          // is disabled.
          if(sfsObject.GetInt("targetHealth") > 0) {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_hit_enemy"); 
          }
        }
      }
    }

    /// <summary>
    /// Kills are ignored after the round ends and when the victim is neither the local player nor
    /// in OtherPlayers.
    /// </summary>
    private void PlayerKilled(ISFSObject sfsObject) {

      if(PlayerHUD.Instance.roundOver) {
        return;
      }

      if(sfsObject.GetInt("targetId") != SmartFoxConnection.LoggedInUser.CurrentGamePlayerId && !OtherPlayers.ContainsKey(sfsObject.GetInt("targetId"))) {
        return;
      }

      // When the local player is the killer, the kill score is always shown. Daily missions count
      // only when the victim's model exists, since headshot and pose data come from that model.
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreKill, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_kill"));
        if(OtherPlayers.ContainsKey(sfsObject.GetInt("targetId"))) {
          EnemyAdvanced killedInstance = OtherPlayers[sfsObject.GetInt("targetId")];
          SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.KillEnemies, 1);

          if(killedInstance.lastHitHeadshot) {
            SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.KillEnemiesHeadshot, 1);
          }

          if(killedInstance.spawnPose == Constants.SpawnPose.Standing) {
            SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.KillEnemiesStanding, 1);
          } else if(killedInstance.spawnPose == Constants.SpawnPose.Crouching) {
            SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.KillEnemiesCrouching, 1);
          }
        }
      }

      if(sfsObject.GetInt("targetId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        // Stores who killed the local player until Respawn or GameEnd resets it to -1.
        SmartFoxConnection.LoggedInUser.CurrentGameKillerId = sfsObject.GetInt("sourceId");
        playerHUD.PlayerDeath();
      } else if(OtherPlayers.ContainsKey(sfsObject.GetInt("targetId"))) {
        EnemyAdvanced killedPlayer = OtherPlayers[sfsObject.GetInt("targetId")];
        if(killedPlayer.enabled) {
          killedPlayer.Die();
        }
        
        if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
          DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_kill_enemy"); 
        }
      }

      // Clears the HUD's enemy info when the dead player is the one being looked at.
      if(PlayerHUD.Instance.IsLookingAtEnemy(sfsObject.GetInt("targetId"))) {
        PlayerHUD.Instance.ClearEnemyDataDisplay();
      }

      if(displayKillMessages) {
        PlayerInGame sourcePlayer = GetPlayerById(sfsObject.GetInt("sourceId"));
        PlayerInGame targetPlayer = GetPlayerById(sfsObject.GetInt("targetId"));
        PlayerHUD.Instance.MessageDisplay.AddPlayerKillMessage(sourcePlayer, targetPlayer);
      }
    }

    /// <summary>
    /// Removes the entry for the given id even when it is already missing; Dictionary.Remove then
    /// just returns false.
    /// </summary>
    public void OnPlayerDespawned(int id) {
      OtherPlayers.Remove(id);
    }

    /// <summary>
    /// The bonus handlers below only show a message when the local player earned the bonus. All
    /// except KillStreak use a fixed score from ScoreManager.
    /// </summary>
    private void FirstBlood(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreFirstBlood, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_first_blood"));
      }
    }

    private void OneShot(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreOneshot, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_oneshot"));
      }
    }

    private void Assist(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreAssist, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_assist"));
      }
    }

    private void Headshot(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreHeadshot, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_headshot"));
      }
    }
    private void HeadshotKill(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreHeadshotKill, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_headshot_kill"));
      }
    }
    private void KillStreak(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        // Kill streaks are the one bonus whose amount comes from the server message.
        scoreManager.AddScoringMessageForLocalPlayer(sfsObject.GetInt("score"), I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_kill_streak"));
      }
    }

    private void VengeanceKill(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreAvenger, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_vengeance"));
      }
    }

    private void QuickKill(ISFSObject sfsObject) {
      if(sfsObject.GetInt("sourceId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        scoreManager.AddScoringMessageForLocalPlayer(scoreManager.scoreQuickKill, I2.Loc.LocalizationManager.GetTranslation("Ingame/scoring_quick_kill"));
      }
    }

    /// <summary>
    /// Only the local player's respawn is handled here; remote players reappear through
    /// UpdatePlayersOnMap.
    /// </summary>
    private void Respawn(ISFSObject sfsObject) {

      if(PlayerHUD.Instance.roundOver) {
        return;
      }

      if(sfsObject.GetInt("playerId") == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        SmartFoxConnection.LoggedInUser.CurrentGameKillerId = -1;
        playerHUD.Respawn();
      }
    }

    /// <summary>
    /// The prefab is chosen by "powerupType" and the position by "spawnId". The spawn id is stored
    /// on the powerup and used as its PowerupsOnMap key, so a second spawn on an occupied point
    /// throws.
    /// </summary>
    private void SpawnPowerup(ISFSObject sfsObject) {
      GameObject Powerup = Pooly.Spawn(PowerupPrefabs[sfsObject.GetInt("powerupType")], PowerupSpawnPoints[sfsObject.GetInt("spawnId")].transform.position, Quaternion.identity).gameObject;
      Powerup.GetComponent<Powerup>().spawnId = sfsObject.GetInt("spawnId");
      Powerup.GetComponent<Powerup>().abilitiesManager = abilitiesManager;
      PowerupsOnMap.Add(sfsObject.GetInt("spawnId"), Powerup.GetComponent<Powerup>());
    }

    /// <summary>
    /// The entry is removed right away while the pooled object is returned only after the despawn
    /// animation's callback, so later messages no longer find a powerup that is still animating
    /// out.
    /// </summary>
    private void DespawnPowerup(ISFSObject sfsObject) {
      GameObject powerup = PowerupsOnMap[sfsObject.GetInt("spawnId")].gameObject;
      PowerupsOnMap.Remove(sfsObject.GetInt("spawnId"));
      powerup.GetComponent<Powerup>().DespawnAnimate(()=>{
        Pooly.Despawn(powerup.transform);
      });
    }

    /// <summary>
    /// When another player picks up the powerup, that player's enabled model plays a shot at it.
    /// When the local player picks it up, the pickup sound plays instead.
    /// </summary>
    private void RemovePowerup(ISFSObject sfsObject) {
      if(sfsObject.GetInt("shooterId") != SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        EnemyAdvanced advanced;
        OtherPlayers.TryGetValue(sfsObject.GetInt("shooterId"), out advanced);
        if(advanced != null && advanced.enabled) {
          advanced.ShootAtPowerup(sfsObject.GetInt("spawnId"));
        }
      } else {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_collect_powerup"); 
      }

      // The translated template has "%1" replaced with the collector's name and "%2" with a
      // translated powerup name. For example, a health powerup looks up "Ingame/powerup_medikit",
      // and a diamond looks up "Ingame/powerup_ruby".
      string message = I2.Loc.LocalizationManager.GetTranslation("Ingame/msg_powerup").Replace("%1", GetPlayerById(sfsObject.GetInt("shooterId")).PrintNameNoSquad);
      string powerupText = "";
      switch(PowerupsOnMap[sfsObject.GetInt("spawnId")].type) {
        case PowerupType.POWERUP_HEALTH:
          powerupText += "powerup_medikit";
          break;
        case PowerupType.POWERUP_ADRENALINE:
          powerupText += "powerup_adrenaline";
          break;
        case PowerupType.POWERUP_ONESHOT:
          powerupText += "powerup_oneshot";
          break;
        case PowerupType.POWERUP_TRACKER:
          powerupText += "powerup_tracker";
          break;
        case PowerupType.POWERUP_ENERGY:
          powerupText += "powerup_energy";
          break;
        case PowerupType.POWERUP_MONEY:
          powerupText += "powerup_money";
          break;
        case PowerupType.POWERUP_DIAMOND:
          powerupText += "powerup_ruby";
          break;
      }
      message = message.Replace("%2", I2.Loc.LocalizationManager.GetTranslation("Ingame/" + powerupText));
      messageManager.AddMessage(message);
      // The PowerupsOnMap entry is read for the particle prefab and position before it is removed
      // on the final line; reversing these steps would make the lookups fail.
      GameObject powerup = PowerupsOnMap[sfsObject.GetInt("spawnId")].gameObject;
      Pooly.Spawn(PowerupsOnMap[sfsObject.GetInt("spawnId")].DestroyedParticlePrefab, powerup.transform.position, powerup.transform.rotation);
      Pooly.Despawn(powerup.transform);
      PowerupsOnMap.Remove(sfsObject.GetInt("spawnId"));
    }

    /// <summary>
    /// Counts mission progress for playing, for team wins and for first place, then resets the
    /// per-game killer and vengeance state. It needs local player data to exist, because
    /// VengeanceTarget is set on it directly.
    /// </summary>
    private void GameEnd(ISFSObject sfsObject) {
      GC.Collect();

      SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.PlayBattles, 1);
      if(SmartFoxConnection.LoggedInUser.IsPlayingDeathmatch) {
        SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.PlaySingleBattles, 1);
      } else if(SmartFoxConnection.LoggedInUser.IsPlayingTeamBattle) {
        SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.PlayTeamBattles, 1);
      }
      if(SmartFoxConnection.LoggedInUser.IsPlayingTeamBattle && GetWinningTeam() == SmartFoxConnection.LoggedInUser.CurrentGamePlayerTeam) {
        SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.WinTeamBattles, 1);
      }
      if(GetWinningPlayer().Id == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId) {
        SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.WinBattles, 1);
        
        if(SmartFoxConnection.LoggedInUser.IsPlayingDeathmatch) {
          SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.WinSingleBattles, 1);
        } else if(SmartFoxConnection.LoggedInUser.IsPlayingTeamBattle) {
          SmartFoxConnection.LoggedInUser.TrackIngameDailyMissionProgress(Constants.DailyMissionType.GetFirstPlaceTeamBattle, 1);
        }
      }
      
      SmartFoxConnection.LoggedInUser.CurrentGameKillerId = -1;
      GetLocalPlayerData().VengeanceTarget = -1;
      
      playerHUD.OnRoundOver();

      // Battle stats are loaded and marked for display in every game type except Duel.
      if(SmartFoxConnection.LoggedInUser.CurrentGameType != Constants.GameType.Duel) {
        SmartFoxConnection.LoggedInUser.BattleStats.LoadFromSFS(sfsObject.GetSFSObject("battleStats"));
        SmartFoxConnection.LoggedInUser.BattleStats.ShouldBeShown = true; 
      }
    }

    private void WaitingForReplay(ISFSObject sfsObject) {
      playerHUD.SetReplayVisibility(true);
    }

    private void UpdateWaitForReplayTimer(ISFSObject sfsObject) {
      // Rounds milliseconds up to whole seconds, so 4200 ms shows as 5 and an exact 4000 ms shows
      // as 4.
      playerHUD.UpdateReplayTimer(Mathf.CeilToInt(sfsObject.GetLong("timeLeft") / 1000f));
    }

    /// <summary>
    /// Expects the id to be in Players; the scoreboard is refreshed whether or not it is open.
    /// </summary>
    private void PlayerWantsReplay(ISFSObject sfsObject) {
      int playerId = sfsObject.GetInt("playerId");
      GetPlayerById(playerId).WantsReplay = true;
      playerHUD.UpdateScoreboard();
    }

    /// <summary>
    /// Returns every remote model and powerup to the pool and empties both maps. Replay flags are
    /// reset, but Players and AlliesSpawnPointsMap are kept, so allies reuse their slots in the
    /// next round.
    /// </summary>
    private void StartReplay(ISFSObject sfsObject) {
      foreach(EnemyAdvanced player in OtherPlayers.Values) {
        Pooly.Despawn(player.transform);
      }
      foreach(Powerup powerup in PowerupsOnMap.Values) {
        Pooly.Despawn(powerup.transform);
      }
      OtherPlayers.Clear();
      PowerupsOnMap.Clear();

      foreach(PlayerInGame player in Players) {
        player.WantsReplay = false;
      }

      playerHUD.StartReplay();
    }
    
    /// <summary>
    /// Ignores the message contents and sends the HUD back to the main menu.
    /// </summary>
    private void Leave(ISFSObject sfsObject) {
      playerHUD.ToMainMenu();
    }

}
