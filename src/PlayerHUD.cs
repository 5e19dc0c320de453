/*
 * Runs the in-match heads-up display. Awake binds to the object named "Player" and to scene
 * managers found by type, applies layout preferences, and decides whether the match must wait
 * before starting. Each frame, Update refreshes the health, reload, ability, ammo and timer
 * displays, expires damage indicators, fades controls while thermal vision is on, and drives the
 * local death and respawn countdown. Button handlers pass zoom, booster and thermal-vision
 * requests to the gun, the AbilitiesManager, the ThermoVisionController and the server connector.
 * PlayerDeath, Respawn, OnRoundOver and StartReplay move the HUD between the alive, dead and
 * round-over states, which are shared through playerAlive, roundOver and curRespawnTimer.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Ez.Pooly;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerHUD : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance. It is filled on first access rather than in Awake.
    /// </summary>
    private static PlayerHUD _instance;
    public static PlayerHUD Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed HUD as null, which triggers a new
            // search. If no PlayerHUD exists, null is returned and the search is repeated on the
            // next access.
            if (_instance == null)
                _instance = FindObjectOfType<PlayerHUD>();
            return _instance;
        }
    }

    /// <summary>
    /// Serializable so each team's panel can be wired in the inspector. There is one instance per
    /// team, and UpdateScoreboard fills both.
    /// </summary>
    [Serializable]
    public class TeamScoreboardDisplay
    {
        public GameObject LeaderMarker;
        public Text TextTotalScore;
        public GameObject ScoreboardEntriesContainer;
        public GameObject PrefabTeamScoreboardEntry;
        public GameObject PrefabTeamScoreboardKillerEntry;
        public Sprite Stroke;

        /// <summary>
        /// Spawns one pooled row per player, in list order, under ScoreboardEntriesContainer. It
        /// removes no existing rows: UpdateScoreboard despawns every team row first, so calling
        /// this twice without that step leaves two sets of rows.
        /// </summary>
        public void DisplayTeamScores(List<PlayerInGame> teamPlayers, int totalScore)
        {
            foreach (PlayerInGame playerScore in teamPlayers)
            {
                // The player whose Id matches the logged-in user's CurrentGameKillerId gets the
                // killer-variant row plus DisplayKillerInfo; everyone else gets the plain row. In
                // both cases the second argument marks the local player's row.
                if (SmartFoxConnection.LoggedInUser.CurrentGameKillerId != playerScore.Id)
                {
                    var newEntry = Pooly.Spawn("TeamScoreboardEntry", Vector3.zero, Quaternion.identity, Vector3.one, ScoreboardEntriesContainer.transform).gameObject;
                    newEntry.GetComponent<ScoreboardEntry>().ImageStroke.sprite = Stroke;
                    newEntry.GetComponent<ScoreboardEntry>().DisplayScoreData(playerScore, playerScore.Id == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
                }
                else
                {
                    var newEntry = Pooly.Spawn("TeamScoreboardEntry_Killer", Vector3.zero, Quaternion.identity, Vector3.one, ScoreboardEntriesContainer.transform).gameObject;
                    newEntry.GetComponent<ScoreboardEntry>().ImageStroke.sprite = Stroke;
                    newEntry.GetComponent<ScoreboardEntry>().DisplayScoreData(playerScore, playerScore.Id == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
                    newEntry.GetComponent<ScoreboardEntry>().DisplayKillerInfo(playerScore);
                }
            }

            // The total is summed by the caller; this only prints it.
            TextTotalScore.text = totalScore.ToString();
        }
    }

    /// <summary>
    /// While false, Update keeps the waiting-for-players panel up and holds back OnGameStarted, and
    /// OnRoundOver loads the main menu instead of showing results.
    /// </summary>
    public bool GameReady = true;

    /// <summary>
    /// Animator state name played on WinnerAppearObject when the round-over screen opens.
    /// </summary>
    private string panelFadeIn = "Panel Open";
    private string panelFadeOut = "Panel Close";

    // The HUD is also used by TrainingMap, which has no IngameManager object.
    // Therefore, we have to find the player by its tag.
    public GameObject Player;
    /// <summary>
    /// When true, Update skips the death and respawn countdown and OnRoundOver goes straight to the
    /// main menu.
    /// </summary>
    public bool IsTraining;

    /// <summary>
    /// Filled by InitScopeDisplay with the scope's images named exactly "Image". They turn red
    /// while an enemy is targeted and black when cleared, but only for weapons whose
    /// ShouldHighlightCrosshairInZoom is true.
    /// </summary>
    private List<Image> gunScopeDisplayHighlightableImages = new List<Image>();

    /// <summary>
    /// Pooled scoring messages in spawn order. Indices passed to RemoveScoringMessageByIndex refer
    /// to positions in this list.
    /// </summary>
    private List<GameObject> scoringMessageObjects = new List<GameObject>();

    /// <summary>
    /// True if either scoreboard panel is active itself, whatever the game type. IsScoreboardActive
    /// instead checks only the panel for the current game type, through activeInHierarchy.
    /// </summary>
    public bool ScoreboardOpen => scoreboardPanel.activeSelf || teamScoreboardPanel.activeSelf;

    public int respawnWait = 10;
    private float damageIndicatorDuration = 1.5f;

    /// <summary>
    /// Cleared by PlayerDeath and set again by Respawn and StartReplay. It gates the scoreboard
    /// toggle, booster activation and thermal vision.
    /// </summary>
    [HideInInspector] public bool playerAlive = true;

    //Ambient Sound scripts
    private AmbientSound ambientThermal;

    /// <summary>
    /// Taken from the player's children in Awake. SwitchZoomingDisplay enables it while zoomed,
    /// except during the tutorial.
    /// </summary>
    private VignetteCustom vignetteShader;

    #region Components

    /// <summary>
    /// Targets for RepositionBoostersOnTop. The booster buttons move to these objects' world
    /// positions and scale to upperPositionScale, and their charge labels move to
    /// upperPositionTextLocalPosition.
    /// </summary>
    [Header("Alternative UI positions")]
    [SerializeField] private GameObject upperPositionThermalVision;
    [SerializeField] private GameObject upperPositionTracker;
    [SerializeField] private GameObject upperPositionAdrenaline;
    [SerializeField] private GameObject upperPositionOneShot;
    [SerializeField] private float upperPositionScale;
    [SerializeField] private Vector2 upperPositionTextLocalPosition;

    [Header("Panels")]
    public GameObject RoundOverPanel;
    public Text[] TextDailyMissions;
    public Text TextWinner;
    [SerializeField] private Image imageWinnerAvatar;
    [SerializeField] private Image imageWinnerRank;
    public Animator WinnerAppearObject;
    [SerializeField] private GameObject winnerAboveScoreboard;
    [SerializeField] private Text textWinnerAbove;
    [SerializeField] private Image imageWinnerAboveAvatar;
    [SerializeField] private Image imageWinnerAboveRank;
    public GameObject ObjectReplay;
    [SerializeField] private Button buttonReplay;
    [SerializeField] private GameObject replayTimer;
    [SerializeField] private Button buttonFinish;

    [SerializeField] private Image imageCharm;
    [SerializeField] private Image imageCamoflage;
    [SerializeField] private Image imageBullets;

    [SerializeField] private Text textCharmCount;
    [SerializeField] private Text textCamouflageCount;
    [SerializeField] private Text textBulletsCount;

    public Text TextReplayTimer;
    public GameObject RespawnPanel;
    public GameObject LoadingPanel;

    public Text RespawnTimerText;

    public RespawnForDiamonds RespawnForDiamondsComponent;

    [SerializeField] private ConfirmationDialog panelConfirmation;
    public GameObject BadConnection;

    /// <summary>
    /// Panel with three children that are shown one at a time: lost, reconnect attempt and
    /// connection problems. The connection callbacks and Reconnect switch between them.
    /// </summary>
    [SerializeField] private GameObject panelConnectionLost;
    [SerializeField] private GameObject connectionLost;
    [SerializeField] private GameObject reconnectAttempt;
    [SerializeField] private GameObject connectionProblems;

    [Header("Scoreboard")]
    [SerializeField] private Button scoreboardButton;
    [SerializeField] private Image scoreboardIcon;
    public GameObject scoreboardPanel;
    public GameObject leaveBattleButton;
    public GameObject scoreboardEntriesContainer;
    public GameObject scoreboardEntryPrefab;
    public GameObject scoreboardKillerEntryPrefab;

    public GameObject teamScoreboardPanel;
    public GameObject leaveBattleTeamButton;
    public GameObject redTeamScoreboardEntriesContainer;
    public Text redTeamTotalScore;
    public Text redTeamTotalKills;
    public Text redTeamTotalDeaths;
    public GameObject blueTeamScoreboardEntriesContainer;
    public Text blueTeamTotalScore;
    public Text blueTeamTotalKills;
    public Text blueTeamTotalDeaths;
    public GameObject teamScoreboardEntryPrefab;

    /// <summary>
    /// Both containers are scaled to zero at round over and grown back by their "scale" DOTween
    /// animation in OnWinnerTweenComplete.
    /// </summary>
    [SerializeField] private GameObject deathmatchScoreboardContainer;
    [SerializeField] private GameObject teamScoreboardContainer;

    [Header("Team Deathmatch Scoreboards")]
    public TeamScoreboardDisplay TeamAlphaScoreboard;
    public TeamScoreboardDisplay TeamBravoScoreboard;

    [Header("Stats")]
    public GameObject HealthBarPanel;
    public Image HealthBar;
    [SerializeField] private GameObject timerPanel;
    public Text RoundTimerText;
    public GameObject AmmoDisplay;
    [SerializeField] private Image ammoIcon;
    public Text AmmoTextZooming;
    public GameObject InfoBarPanel;

    [Header("Reloading")]
    public Image ReloadTimerBar;
    public Text ReloadTimerText;
    public ReloadingMinigame ReloadingMinigameObject;

    public Text KillsText;
    public Text DeathsText;
    public Text ScoreText;

    [Header("Boosters")]
    public Button AdrenalineButton;
    public Button OneShotKillButton;
    public Button TrackerButton;
    public Image AdrenalineIcon;
    public Image OneShotKillIcon;
    public Image TrackerIcon;
    public Text ChargesAdrenalineText;
    public Text ChargesOneShotKillText;
    public Text ChargesTrackerText;
    public Text TrackerTimerText;
    /// <summary>
    /// Set from HasAbility(OneShotKill) in Awake and again in StartReplay after accessories are
    /// spent. While true, DisplayAbilityIcons paints the one-shot icon in the auto colour.
    /// </summary>
    private bool oneShotAccessoryEquipped = false;

    public GameObject BoosterButtonsContainer;
    public GameObject ActionButtonsContainer;

    [Header("Buttons")]
    [SerializeField] private Image thermalVisionIcon;
    [SerializeField] private Image zoomIcon;
    [SerializeField] private Image shootIcon;

    [Header("Thermal Vision")]
    public ThermoVisionController ThermoController;
    public Button ThermalVisionButton;
    private Text thermalVisionBatteryText;

    [Header("Zooming")]
    [SerializeField] private GameObject radialZoomSliderObject;
    public RadialScopeSlider zoomSlider;
    [SerializeField] private Slider verticalZoomSlider;
    public Text textZoomFactor;
    [SerializeField] private Text textZoomFactorVertical;
    public Image unzoomedCrosshair;
    public Image zoomingCrosshair;
    public Image zoomingSliderImage;
    public Image zoomingSliderHandle;
    public GameObject enemyDataDisplay;
    public GameObject gunGraphicsCrosshair;
    public GameObject gunGraphicsZooming;
    /// <summary>
    /// Read from the "VerticalZoomSlider" preference in Awake, where 1 means on. It chooses which
    /// slider feeds OnZoom and which label receives the zoom factor.
    /// </summary>
    [HideInInspector] public bool VerticalZoomSliderOn;
    /// <summary>
    /// Remembers that the zoom view is up, so SwitchZoomingDisplay clears the enemy data only on
    /// the transition into zoom and not on every call.
    /// </summary>
    private bool zoomingOn;
    private Vector3 initZoomingGraphicsPosition;
    public GameObject GunScopeDisplayContainer;
    /// <summary>
    /// Null until InitScopeDisplay spawns a scope, which is why Update checks it before use.
    /// </summary>
    private CrosshairCenter crosshairCenter;

    [Header("Messages")]
    public GameObject messagesContainer;
    public GameObject messagePrefab;
    public MessageDisplay MessageDisplay;
    public GameObject scoringMessagesContainer;
    public GameObject scoringMessagePrefab;

    [Header("Damage Indicators")]
    public GameObject damageIndicatorContainer;
    public GameObject damageIndicatorPrefab;
    /// <summary>
    /// Each entry pairs an indicator object with its remaining lifetime. CountdownDamageIndicators
    /// expires entries one by one, while PlayerDeath and CleanupInterface destroy them all at once.
    /// </summary>
    private List<DamageIndicatorEntry> activeDamageIndicators = new List<DamageIndicatorEntry>();

    public GameObject panelWaitingForOtherPlayers;

    /// <summary>
    /// Gradient stops for the health bar: full colour at scaled health 1, middle at 0.5 and empty
    /// at 0. The adrenaline colour replaces the gradient while adrenaline is active.
    /// </summary>
    private Color colorHealthFull = new Color(0f, 0.8f, 0f);
    private Color colorHealthMiddle = new Color(0.8f, 0.8f, 0f);
    private Color colorHealthEmpty = new Color(0.8f, 0f, 0f);
    private Color colorHealthAdrenaline = new Color(1f, 0.35f, 0f);
    /// <summary>
    /// Shared by the booster icons and the thermal-vision button: the active colour marks a running
    /// ability, and the auto colour marks the matching auto flag set.
    /// </summary>
    private Color colorActiveAbility = new Color(0f, 0.5f, 0f);
    private Color colorAutoAbility = new Color(0.5f, 0.35f, 0.1f);

    #endregion

    #region Managers

    [Header("Managers")]
    private DamageManager damageManager;
    private GunHanddle gunHanddle;
    private FPSController fpsController;
    private FPSInputControllerMobile fpsInputControllerMobile;
    private TimerManager timerManager;
    private ScoreManager scoreManager;
    private MessageManager messageManager;
    private AbilitiesManager abilitiesManager;
    private ResourceManager resourceManager;
    private OnlineGameManager onlineGameManager;
    private GameplayServerConnector serverConnector;

    #endregion

    /// <summary>
    /// Seconds until respawn, above zero only while dead. PlayerDeath sets it from server data,
    /// Update counts it down, and Respawn and CleanupInterface zero it. The death check in Update
    /// requires it to be zero, so PlayerDeath fires once per death rather than on every frame at 0
    /// hp.
    /// </summary>
    private float curRespawnTimer;
    /// <summary>
    /// Set by OnRoundOver and cleared by StartReplay. While true, Update does only the start and
    /// waiting-panel checks, and the ability, scoreboard and thermal inputs are refused.
    /// </summary>
    [HideInInspector] public bool roundOver;
    /// <summary>
    /// Time.time of the last adrenaline tap that reached the end of OnAbilityAdrenaline. A later
    /// tap within 0.3 s of it switches on auto mode.
    /// </summary>
    private float lastAdrenalineTouchTime;

    void Awake()
    {
        IngameComponentGetter.Instance.VerticalZoomSlider = verticalZoomSlider;

        Debug.Log("HUD awake");

        VerticalZoomSliderOn = (PlayerPrefs.GetInt("VerticalZoomSlider", 0) == 1);
        // Found by name here. The component references below are taken only in this branch, so a
        // player found later by Update's tag search does not refill them.
        Player = GameObject.Find("Player");
        if (Player)
        {
            // The ambient thermal sound starts disabled and is enabled only while thermal vision
            // is on. Several methods use it without a null check, so they rely on the player
            // having been found here.
            ambientThermal = Player.GetComponent<AmbientSound>();
            ambientThermal.enabled = false;
            vignetteShader = Player.GetComponentInChildren<VignetteCustom>();
        }

        // Replaces any inspector value with the controller singleton. The battery label is the
        // Text found under the thermal button.
        ThermoController = ThermoVisionController.Instance;
        thermalVisionBatteryText = ThermalVisionButton.GetComponentInChildren<Text>();

        // During the tutorial the button layout preferences are ignored, so the tutorial keeps the
        // scene layout.
        if (!SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            UpdateUIForPlayerPrefs();
        }

        SetupZoomSliderDisplay();

        // With an empty battery, or in the tutorial, the thermal button is hidden. Otherwise the
        // controller's battery is seeded from the user's stored value and shown on the button.
        if (SmartFoxConnection.LoggedInUser.GetThermalVisionBattery() == 0 || SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            ThermalVisionButton.gameObject.SetActive(false);
        }
        else
        {
            ThermoController.battery = SmartFoxConnection.LoggedInUser.GetThermalVisionBattery();
            DisplayThermalVisionBattery();
        }

        if (Player)
        {
            damageManager = Player.GetComponent<DamageManager>();
            gunHanddle = Player.GetComponent<GunHanddle>();
            fpsController = Player.GetComponent<FPSController>();
            fpsInputControllerMobile = Player.GetComponent<FPSInputControllerMobile>();

            // Without a mobile input controller the on-screen action buttons are hidden.
            // OnActionButtonShoot and OnActionButtonZoom use that controller without a check, so
            // hiding the buttons keeps those handlers from being reached.
            if (fpsInputControllerMobile == null)
            {
                ActionButtonsContainer.SetActive(false);
            }
        }

        timerManager = FindObjectOfType<TimerManager>();
        scoreManager = FindObjectOfType<ScoreManager>();
        messageManager = FindObjectOfType<MessageManager>();
        abilitiesManager = FindObjectOfType<AbilitiesManager>();
        resourceManager = FindObjectOfType<ResourceManager>();
        onlineGameManager = FindObjectOfType<OnlineGameManager>();
        serverConnector = FindObjectOfType<GameplayServerConnector>();

        initZoomingGraphicsPosition = gunGraphicsZooming.transform.position;

        oneShotAccessoryEquipped = SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.OneShotKill);

        UpdateAbilitiesDisplay();

        // Duel, Party and TeamParty matches entered from the start, outside the tutorial, begin
        // not ready. For example, a Duel with JoiningGameInProgress set keeps GameReady true and
        // starts at once.
        if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Duel || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Party || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamParty)
        {
            if (!SmartFoxConnection.LoggedInUser.JoiningGameInProgress && !SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                GameReady = false;
            }
        }

        // Arms the one-time OnGameStarted call, which Update makes on the first frame where
        // GameReady is true.
        justStartedGame = true;

        // The connection-loss UI is wired only under standard game logic outside the tutorial.
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            SetupConnectionLossCallbacks();
        }
    }

    private void UpdateUIForPlayerPrefs()
    {
        // Only the value 1 moves the boosters. A missing key reads as 0 and keeps the scene
        // layout.
        if (PlayerPrefs.GetInt("ButtonsOnTop", 0) == 1)
        {
            RepositionBoostersOnTop();
        }
    }

    /// <summary>
    /// Each booster's anchors are set to the top-right corner (1,1) before it is moved, so its
    /// position is held relative to that corner. The thermal-vision button is only moved; it is
    /// neither reanchored nor rescaled.
    /// </summary>
    private void RepositionBoostersOnTop()
    {
        ThermalVisionButton.transform.position = upperPositionThermalVision.transform.position;

        TrackerButton.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1f, 1f);
        TrackerButton.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
        TrackerButton.transform.position = upperPositionTracker.transform.position;
        TrackerButton.transform.localScale = new Vector3(upperPositionScale, upperPositionScale);
        ChargesTrackerText.transform.localPosition = upperPositionTextLocalPosition;
        ChargesTrackerText.alignment = TextAnchor.UpperCenter;

        AdrenalineButton.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1f, 1f);
        AdrenalineButton.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
        AdrenalineButton.transform.position = upperPositionAdrenaline.transform.position;
        AdrenalineButton.transform.localScale = new Vector3(upperPositionScale, upperPositionScale);
        ChargesAdrenalineText.transform.localPosition = upperPositionTextLocalPosition;
        ChargesAdrenalineText.alignment = TextAnchor.UpperCenter;

        OneShotKillButton.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1f, 1f);
        OneShotKillButton.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
        OneShotKillButton.transform.position = upperPositionOneShot.transform.position;
        OneShotKillButton.transform.localScale = new Vector3(upperPositionScale, upperPositionScale);
        ChargesOneShotKillText.transform.localPosition = upperPositionTextLocalPosition;
        ChargesOneShotKillText.alignment = TextAnchor.UpperCenter;
    }

    /// <summary>
    /// Leaves exactly one zoom slider active, matching VerticalZoomSliderOn.
    /// </summary>
    private void SetupZoomSliderDisplay()
    {
        if (VerticalZoomSliderOn)
        {
            radialZoomSliderObject.SetActive(false);
            verticalZoomSlider.gameObject.SetActive(true);
        }
        else
        {
            radialZoomSliderObject.SetActive(true);
            verticalZoomSlider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called once by Update when the match becomes ready, and again at the end of StartReplay. For
    /// the weapon named "weapon_rg_excalibur" it sets autoOn and goes through OnThermalVision,
    /// which still refuses when the round is over, the player is dead or a toggle is in progress.
    /// </summary>
    private void OnGameStarted()
    {
        if (SmartFoxConnection.LoggedInUser.ActiveWeapon.BaseWeapon.Name.Equals("weapon_rg_excalibur"))
        {
            ThermoController.autoOn = true;
            OnThermalVision();
        }
    }

    private void SetupConnectionLossCallbacks()
    {
        // On loss, the panel opens with only the "lost" child visible.
        GameplayServerConnector.Instance.SetConnectionLostCallback(evt =>
        {
            panelConnectionLost.SetActive(true);
            connectionLost.SetActive(true);
            reconnectAttempt.SetActive(false);
            connectionProblems.SetActive(false);
        });

        // On error, the HUD switches to the "problems" child but does not change whether the panel
        // itself is active.
        GameplayServerConnector.Instance.SetConnectionErrorCallback(() =>
        {
            connectionLost.SetActive(false);
            reconnectAttempt.SetActive(false);
            connectionProblems.SetActive(true);
        });
    }

    /// <summary>
    /// Starts a connection attempt and shows the reconnect child. The outcome comes back through
    /// the callbacks set up above.
    /// </summary>
    public void Reconnect()
    {
        serverConnector.AttemptConnect();

        connectionLost.SetActive(false);
        connectionProblems.SetActive(false);
        reconnectAttempt.SetActive(true);
    }

    /// <summary>
    /// The start check and the waiting panel run before the roundOver early return, so they still
    /// work on the results screen. All live refreshes below need the player object.
    /// </summary>
    void Update()
    {
        if (justStartedGame && GameReady)
        {
            justStartedGame = false;
            OnGameStarted();
        }

        // Shown only while the match is not ready and the round is not over.
        panelWaitingForOtherPlayers.SetActive(!roundOver && !GameReady);

        if (roundOver)
        {
            return;
        }

        if (Player)
        {
            // The scope crosshair follows the thermal-vision state only while zooming and only
            // after InitScopeDisplay has run.
            if (gunHanddle.CurrentGun.Zooming && crosshairCenter != null)
            {
                crosshairCenter.displayThermalVision(ThermoController.isTVEnabled);
            }

            DisplayHealthBar();

            UpdatePlayerDamagedDisplay();

            DisplayReloadBar();

            DisplayAbilityIcons();

            {
                // 0-bullet = counted as mag 1 for display
                int zoomingMagazinesDisplayed = gunHanddle.CurrentGun.Clip + 1;

                // Magazines shown are Clip + 1, so Clip 2 shows "x 3". With Clip 0, the count is 0
                // if the chamber is empty (AmmoIn 0) and 1 if AmmoIn is 1.
                if (zoomingMagazinesDisplayed == 1 && gunHanddle.CurrentGun.AmmoIn <= 0)
                {
                    zoomingMagazinesDisplayed = 0;
                }

                if (AmmoTextZooming)
                    AmmoTextZooming.text = "x " + zoomingMagazinesDisplayed;
            }

            if (RoundTimerText && !SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                // Negative time is clamped to zero for display. For example, 125.4 s gives
                // Floor(2.09) = 2 and FloorToInt(5.4) = 5, shown as "2:05".
                float currTime = Mathf.Max(timerManager.curTime, 0);
                RoundTimerText.text = Mathf.Floor(currTime / 60) + ":" + Mathf.FloorToInt(currTime % 60).ToString("D2");
                // Uses the unclamped time rounded up, so 5.2 stays white and 4.9 turns red.
                // Nothing here restores white; StartReplay does, and the transparency pass keeps
                // the red tint.
                if (Mathf.CeilToInt(timerManager.curTime) <= 5)
                {
                    RoundTimerText.color = Color.red;
                }
            }

            CountdownDamageIndicators();

            UpdateInterfaceTransparency();

            // In matches where server-side logic runs, the countdown still ticks, but neither
            // PlayerDeath nor Respawn is called from here.
            if (!IsTraining && !SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                // The timer check makes this fire once per death: PlayerDeath sets the timer above
                // zero, which blocks re-entry until it expires.
                if (damageManager.hp <= 0 && curRespawnTimer <= 0f)
                {
                    if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
                    {
                        PlayerDeath();
                    }
                }

                if (curRespawnTimer > 0f)
                {
                    curRespawnTimer -= Time.deltaTime;

                    // Shows whole seconds rounded up, so 9.2 displays "10" and 0.3 displays "1".
                    RespawnTimerText.text = Mathf.CeilToInt(curRespawnTimer).ToString();

                    // Clamped to exactly zero so the next death check can pass again.
                    if (curRespawnTimer <= 0f)
                    {
                        curRespawnTimer = 0f;

                        if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
                        {
                            Respawn();
                        }
                    }
                }
            }
        }
        else
        {
            // Repeats every frame until a player is found, unlocking the mouse each time.
            Player = GameObject.FindGameObjectWithTag("Player");

            MouseLock.MouseLocked = false;
        }
    }

    /// <summary>
    /// Set in Awake and cleared by Update after OnGameStarted runs, so that call happens once per
    /// scene load.
    /// </summary>
    private bool justStartedGame = false;

    /// <summary>
    /// Runs every frame after DisplayAbilityIcons has set the icon colours. With thermal vision on,
    /// alpha drops to 0.5; otherwise the Color(r, g, b) constructor restores alpha 1. Tinted
    /// elements keep their RGB so ability colours and the red timer survive, while the plain labels
    /// and icons are forced to white.
    /// </summary>
    void UpdateInterfaceTransparency()
    {
        if (ThermoController.isTVEnabled)
        {
            if (AdrenalineIcon)
                AdrenalineIcon.color = new Color(AdrenalineIcon.color.r, AdrenalineIcon.color.g, AdrenalineIcon.color.b, 0.5f);

            if (OneShotKillIcon)
                OneShotKillIcon.color = new Color(OneShotKillIcon.color.r, OneShotKillIcon.color.g, OneShotKillIcon.color.b, 0.5f);

            if (TrackerIcon)
                TrackerIcon.color = new Color(TrackerIcon.color.r, TrackerIcon.color.g, TrackerIcon.color.b, 0.5f);

            if (zoomIcon)
                zoomIcon.color = new Color(1f, 1f, 1f, 0.5f);

            if (shootIcon)
                shootIcon.color = new Color(1f, 1f, 1f, 0.5f);

            if (thermalVisionIcon)
                thermalVisionIcon.color = new Color(thermalVisionIcon.color.r, thermalVisionIcon.color.g, thermalVisionIcon.color.b, 0.5f);

            if (thermalVisionBatteryText)
                thermalVisionBatteryText.color = new Color(1f, 1f, 1f, 0.5f);

            if (ChargesAdrenalineText)
                ChargesAdrenalineText.color = new Color(1f, 1f, 1f, 0.5f);

            if (ChargesOneShotKillText)
                ChargesOneShotKillText.color = new Color(1f, 1f, 1f, 0.5f);

            if (ChargesTrackerText)
                ChargesTrackerText.color = new Color(1f, 1f, 1f, 0.5f);

            if (TrackerTimerText)
                TrackerTimerText.color = new Color(TrackerTimerText.color.r, TrackerTimerText.color.g, TrackerTimerText.color.b, 0.5f);

            if (RoundTimerText)
                RoundTimerText.color = new Color(RoundTimerText.color.r, RoundTimerText.color.g, RoundTimerText.color.b, 0.5f);

            if (AmmoTextZooming)
                AmmoTextZooming.color = new Color(AmmoTextZooming.color.r, AmmoTextZooming.color.g, AmmoTextZooming.color.b, 0.5f);

            if (ammoIcon)
                ammoIcon.color = new Color(ammoIcon.color.r, ammoIcon.color.g, ammoIcon.color.b, 0.5f);

            if (zoomingSliderImage)
                zoomingSliderImage.color = new Color(1f, 1f, 1f, 0.5f);

            if (zoomingSliderHandle)
                zoomingSliderHandle.color = new Color(1f, 1f, 1f, 0.5f);

            if (unzoomedCrosshair)
                unzoomedCrosshair.color = new Color(1f, 1f, 1f, 0.5f);

            if (textZoomFactor)
                textZoomFactor.color = new Color(textZoomFactor.color.r, textZoomFactor.color.g, textZoomFactor.color.b, 0.5f);
        }
        else
        {
            if (AdrenalineIcon)
                AdrenalineIcon.color = new Color(AdrenalineIcon.color.r, AdrenalineIcon.color.g, AdrenalineIcon.color.b);

            if (OneShotKillIcon)
                OneShotKillIcon.color = new Color(OneShotKillIcon.color.r, OneShotKillIcon.color.g, OneShotKillIcon.color.b);

            if (TrackerIcon)
                TrackerIcon.color = new Color(TrackerIcon.color.r, TrackerIcon.color.g, TrackerIcon.color.b);

            if (zoomIcon)
                zoomIcon.color = new Color(1f, 1f, 1f);

            if (shootIcon)
                shootIcon.color = new Color(1f, 1f, 1f);

            if (thermalVisionIcon)
                thermalVisionIcon.color = new Color(thermalVisionIcon.color.r, thermalVisionIcon.color.g, thermalVisionIcon.color.b);

            if (thermalVisionBatteryText)
                thermalVisionBatteryText.color = new Color(1f, 1f, 1f);

            if (ChargesAdrenalineText)
                ChargesAdrenalineText.color = new Color(1f, 1f, 1f);

            if (ChargesOneShotKillText)
                ChargesOneShotKillText.color = new Color(1f, 1f, 1f);

            if (ChargesTrackerText)
                ChargesTrackerText.color = new Color(1f, 1f, 1f);

            if (TrackerTimerText)
                TrackerTimerText.color = new Color(TrackerTimerText.color.r, TrackerTimerText.color.g, TrackerTimerText.color.b);

            if (RoundTimerText)
                RoundTimerText.color = new Color(RoundTimerText.color.r, RoundTimerText.color.g, RoundTimerText.color.b);

            if (AmmoTextZooming)
                AmmoTextZooming.color = new Color(AmmoTextZooming.color.r, AmmoTextZooming.color.g, AmmoTextZooming.color.b);

            if (ammoIcon)
                ammoIcon.color = new Color(ammoIcon.color.r, ammoIcon.color.g, ammoIcon.color.b);

            if (zoomingSliderImage)
                zoomingSliderImage.color = new Color(1f, 1f, 1f);

            if (zoomingSliderHandle)
                zoomingSliderHandle.color = new Color(1f, 1f, 1f);

            if (unzoomedCrosshair)
                unzoomedCrosshair.color = new Color(1f, 1f, 1f);

            if (textZoomFactor)
                textZoomFactor.color = new Color(textZoomFactor.color.r, textZoomFactor.color.g, textZoomFactor.color.b);
        }
    }

    /// <summary>
    /// Removal happens in a second pass so indices stay valid during the countdown loop.
    /// </summary>
    private void CountdownDamageIndicators()
    {
        List<int> expiredIndicators = new List<int>();

        for (int i = 0; i < activeDamageIndicators.Count; i++)
        {
            activeDamageIndicators[i].timer -= Time.deltaTime;
            if (activeDamageIndicators[i].timer <= 0f)
            {
                Destroy(activeDamageIndicators[i].indicator);
                expiredIndicators.Add(i);
            }
        }

        // j counts the removals already made. For example, expired indices [1, 3] become
        // RemoveAt(1) and then RemoveAt(3 - 1 = 2), which is the original item 3.
        int j = 0;
        foreach (int i in expiredIndicators)
        {
            activeDamageIndicators.RemoveAt(i - j);
            j++;
        }
    }

    /// <summary>
    /// Scaled health is expected in 0..1 and is used directly as the fill amount.
    /// </summary>
    public void DisplayHealthBar()
    {
        if (HealthBar)
        {
            float scaledHealth = damageManager.GetScaledHealth();
            // A tiny positive health would be invisible on the bar, so 0.008 is drawn as 0.015.
            // Exactly 0 stays empty.
            if (scaledHealth <= 0.01 && scaledHealth > 0)
            {
                scaledHealth = 0.015f;
            }

            HealthBar.fillAmount = scaledHealth;

            if (!abilitiesManager.IsAdrenalineActive())
            {
                // The upper half blends middle to full and the lower half blends empty to middle.
                // For example, 0.75 gives t = 0.5 between (0.8, 0.8, 0) and (0, 0.8, 0), which is
                // (0.4, 0.8, 0); 0.25 gives (0.8, 0.4, 0).
                if (scaledHealth >= 0.5f)
                {
                    HealthBar.color = Color.Lerp(colorHealthMiddle, colorHealthFull, (scaledHealth - 0.5f) * 2);
                }
                else
                {
                    HealthBar.color = Color.Lerp(colorHealthEmpty, colorHealthMiddle, scaledHealth * 2);
                }
            }
            else
            {
                HealthBar.color = colorHealthAdrenaline;
            }
        }
    }

    /// <summary>
    /// When dead, the label is hidden and the gun is not queried. Otherwise the label shows the
    /// gun's remaining reload seconds while reloading and is hidden at all other times.
    /// </summary>
    public void DisplayReloadBar()
    {
        if (damageManager.IsDead())
        {
            ReloadTimerText.gameObject.SetActive(false);
            return;
        }

        GunMecanim currentGun = gunHanddle.CurrentGun;

        if (currentGun.isReloading())
        {
            currentGun.GetReloadPercentage();
            int remaining = currentGun.GetReloadTimeRemaining();

            ReloadTimerText.text = remaining.ToString();
            ReloadTimerText.gameObject.SetActive(true);
        }
        else
        {
            ReloadTimerText.text = "";

            ReloadTimerText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Re-enables the button, reloads the battery from the user's stored value and clears auto
    /// mode. The repaint comes last so its colour reflects the cleared autoOn.
    /// </summary>
    public void ResetThermalVision()
    {
        ThermalVisionButton.GetComponent<Image>().color = Color.white;
        ThermalVisionButton.interactable = true;

        ThermoController.battery = SmartFoxConnection.LoggedInUser.GetThermalVisionBattery();
        DisplayThermalVisionBattery();

        ThermoController.autoOn = false;
        UpdateThermalVisionButton();
    }

    /// <summary>
    /// Locks the button and silences the ambient sound. It does not turn the thermal controller
    /// off.
    /// </summary>
    public void DisableThermalVision()
    {
        ThermalVisionButton.GetComponent<Image>().color = Color.white;
        ThermalVisionButton.interactable = false;
        ambientThermal.enabled = false;
    }

    public void HighlightThermalVision()
    {
        ThermalVisionButton.GetComponent<Image>().color = colorActiveAbility;
    }

    /// <summary>
    /// The battery is rounded up, so 12.1 shows "13". Outside standard logic the label shows "-".
    /// </summary>
    public void DisplayThermalVisionBattery()
    {
        thermalVisionBatteryText.text = DebugSettings.Asset.StandardGameLogicActive ? Mathf.CeilToInt(ThermoController.battery).ToString() : "-";
    }

    /// <summary>
    /// Standard matches show real charge counts, and a button is usable only with at least one
    /// charge (0 disables it). The tutorial shows "-" and unlocks each button once its stage is
    /// reached. Any other mode shows "-" with all buttons enabled.
    /// </summary>
    public void UpdateAbilitiesDisplay()
    {
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            ChargesAdrenalineText.text = SmartFoxConnection.LoggedInUser.BoosterAdrenaline.ToString();
            ChargesOneShotKillText.text = SmartFoxConnection.LoggedInUser.BoosterOneShotKill.ToString();
            ChargesTrackerText.text = SmartFoxConnection.LoggedInUser.BoosterTracker.ToString();

            AdrenalineButton.interactable = SmartFoxConnection.LoggedInUser.BoosterAdrenaline > 0;
            OneShotKillButton.interactable = SmartFoxConnection.LoggedInUser.BoosterOneShotKill > 0;
            TrackerButton.interactable = SmartFoxConnection.LoggedInUser.BoosterTracker > 0;
        }
        else if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            ChargesAdrenalineText.text = "-";
            ChargesOneShotKillText.text = "-";
            ChargesTrackerText.text = "-";

            AdrenalineButton.interactable = TutorialController.Instance.currentStage >= TutorialStage.UseAdrenaline;
            OneShotKillButton.interactable = TutorialController.Instance.currentStage >= TutorialStage.UseOneshot;
            TrackerButton.interactable = TutorialController.Instance.currentStage >= TutorialStage.UseTracker;
        }
        else
        {
            ChargesAdrenalineText.text = "-";
            ChargesOneShotKillText.text = "-";
            ChargesTrackerText.text = "-";

            AdrenalineButton.interactable = true;
            OneShotKillButton.interactable = true;
            TrackerButton.interactable = true;
        }
    }

    /// <summary>
    /// Each icon's colour priority is auto, then active, then white. The one-shot icon also shows
    /// the auto colour when oneShotAccessoryEquipped is set.
    /// </summary>
    public void DisplayAbilityIcons()
    {
        if (abilitiesManager.AdrenalineAuto)
        {
            AdrenalineIcon.color = colorAutoAbility;
        }
        else if (abilitiesManager.IsAdrenalineActive())
        {
            AdrenalineIcon.color = colorActiveAbility;
        }
        else
        {
            AdrenalineIcon.color = Color.white;
        }

        if (abilitiesManager.OneshotAuto || oneShotAccessoryEquipped)
        {
            OneShotKillIcon.color = colorAutoAbility;
        }
        else if (abilitiesManager.IsOneShotKillActive())
        {
            OneShotKillIcon.color = colorActiveAbility;
        }
        else
        {
            OneShotKillIcon.color = Color.white;
        }

        if (abilitiesManager.TrackerAuto)
        {
            TrackerIcon.color = colorAutoAbility;
        }
        else if (abilitiesManager.IsTrackerActive())
        {
            TrackerIcon.color = colorActiveAbility;
        }

        // This second check paints the tracker icon white whenever the tracker is not running, so
        // the auto colour lasts only while the tracker is active. The countdown label is visible
        // only then.
        if (abilitiesManager.IsTrackerActive())
        {
            TrackerTimerText.gameObject.SetActive(true);
        }
        else
        {
            TrackerIcon.color = Color.white;
            TrackerTimerText.gameObject.SetActive(false);
        }
    }

    public void UpdateTrackerTimer()
    {
        TrackerTimerText.text = abilitiesManager.GetTrackerTimerSeconds().ToString();
    }

    /// <summary>
    /// Rebuilds the whole list from MessageManager on every call.
    /// </summary>
    public void UpdateMessageList()
    {
        // Clean up
        for (int i = 0; i < messagesContainer.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop and every old child is reached.
            Destroy(messagesContainer.transform.GetChild(i).gameObject);
        }

        int addIndex = 0;

        // List in reverse order, recent at bottom
        for (int i = messageManager.messageList.Count - 1; i >= 0; i--)
        {
            var entry = messageManager.messageList[i];
            GameObject msgObj = Instantiate(messagePrefab, messagesContainer.transform);
            msgObj.GetComponent<Text>().text = entry.message;
            addIndex++;
        }
    }

    /// <summary>
    /// The spawned object is tracked so it can later be removed by index or despawned with the
    /// rest.
    /// </summary>
    public void AddScoringMessage(MessageEntry messageEntry)
    {
        var msgObject = Pooly.Spawn("ScoringMessageObject", Vector3.zero, Quaternion.identity, Vector3.one, scoringMessagesContainer.transform).gameObject;
        msgObject.GetComponent<Text>().text = messageEntry.message;
        scoringMessageObjects.Add(msgObject);
    }

    /// <summary>
    /// Indices must be ascending, because each removal shifts later items down and offset corrects
    /// for that. For example, [0, 2] on four messages removes item 0 and then position 1, which
    /// held the original item 2.
    /// </summary>
    public void RemoveScoringMessageByIndex(List<int> messagesToRemove)
    {
        int offset = 0;
        for (int i = 0; i < messagesToRemove.Count; i++)
        {
            int index = messagesToRemove[i];

            // Indices past the end of the list are skipped without counting toward offset.
            if (scoringMessageObjects.Count >= (index - offset) + 1)
            {
                Pooly.Despawn(scoringMessageObjects[index - offset].transform);
                scoringMessageObjects.RemoveAt(index - offset);
                offset++;
            }
        }
    }

    /// <summary>
    /// Despawns every tracked message and respawns one per entry in ScoreManager's list, so the
    /// display matches that list.
    /// </summary>
    public void UpdateScoringMessageList()
    {
        Utils.DespawnPoolyObjectsInList(scoringMessageObjects);

        // List in reverse order, recent at bottom
        for (int i = scoreManager.scoringMessagesList.Count - 1; i >= 0; i--)
        {
            var entry = scoreManager.scoringMessagesList[i];
            GameObject msgObj = Pooly
                .Spawn("ScoringMessageObject", Vector3.zero, Quaternion.identity, scoringMessagesContainer.transform).gameObject;
            msgObj.GetComponent<Text>().text = entry.message;
            scoringMessageObjects.Add(msgObj);
        }
    }

    /// <summary>
    /// Called with the enemy currently under the crosshair. Server games take the name and rank
    /// from OnlineGameManager and flag the enemy if it is the local player's VengeanceTarget. Bot
    /// games use the ScoreManager name, rank -1 and the enemy's isAvengerTarget. Debug and tutorial
    /// modes show fixed data at full health.
    /// </summary>
    public void UpdateEnemyDataDisplay(EnemyAdvanced enemy)
    {
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            // Only these two branches store playerId, which IsLookingAtEnemy compares against.
            if (SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
            {
                // Server-Based Games

                PlayerInGame enemyPlayer = onlineGameManager.GetPlayerById(enemy.playerIndex);

                string enemyName = enemyPlayer.PrintName;
                int enemyRank = enemyPlayer.Rank;
                float enemyHealth = enemy.GetComponent<DamageManager>().GetScaledHealth();

                enemyDataDisplay.GetComponent<OptimizedVisibility>().SetVisibility(true);
                enemyDataDisplay.GetComponent<EnemyDataDisplay>().playerId = enemy.playerIndex;
                enemyDataDisplay.GetComponent<EnemyDataDisplay>().UpdateData(enemyName, enemyRank, enemyHealth, onlineGameManager.GetLocalPlayerData().VengeanceTarget == enemy.playerIndex);
            }
            else
            {
                // Local Bot Games

                PlayerData data = scoreManager.GetPlayerData(enemy.playerIndex);

                string enemyName = data.name;

                float enemyHealth = enemy.GetComponent<DamageManager>().GetScaledHealth();

                enemyDataDisplay.GetComponent<OptimizedVisibility>().SetVisibility(true);
                enemyDataDisplay.GetComponent<EnemyDataDisplay>().playerId = enemy.playerIndex;
                enemyDataDisplay.GetComponent<EnemyDataDisplay>().UpdateData(enemyName, -1, enemyHealth, enemy.isAvengerTarget);
            }
        }
        else if (!SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            // Debug Mode
            enemyDataDisplay.GetComponent<OptimizedVisibility>().SetVisibility(true);
            enemyDataDisplay.GetComponent<EnemyDataDisplay>().UpdateData("Debug mode enemy", -1, 1.0f, false);
        }
        else
        {
            // Tutorial Mode
            enemyDataDisplay.GetComponent<OptimizedVisibility>().SetVisibility(true);
            enemyDataDisplay.GetComponent<EnemyDataDisplay>().UpdateData(LocalizationManager.GetTranslation("Tutorial/enemy_name"), TutorialController.Instance.currentEnemyRank, 1.0f, false);
        }

        // Targeting turns the scope images red; UnhighlightZoomCrosshair turns them black again.
        if (SmartFoxConnection.LoggedInUser.ActiveWeapon.ShouldHighlightCrosshairInZoom())
        {
            for (int i = 0; i < gunScopeDisplayHighlightableImages.Count; i++)
            {
                gunScopeDisplayHighlightableImages[i].color = Color.red;
            }
        }
    }

    /// <summary>
    /// Training dummies show their real health under a translated label with rank -1. This path
    /// uses SetActive rather than OptimizedVisibility and leaves playerId unchanged.
    /// </summary>
    public void UpdateDummyTargetDisplay(DummyTarget target)
    {
        float enemyHealth = target.GetComponent<DamageManager>().GetScaledHealth();

        enemyDataDisplay.SetActive(true);
        enemyDataDisplay.GetComponent<EnemyDataDisplay>().UpdateData(LocalizationManager.GetTranslation("Ingame/dummy"), -1, enemyHealth, false);
    }

    /// <summary>
    /// After ClearEnemyDataDisplay, the stored id is -1.
    /// </summary>
    public bool IsLookingAtEnemy(int playerId)
    {
        return enemyDataDisplay.GetComponent<EnemyDataDisplay>().playerId == playerId;
    }

    /// <summary>
    /// Resets the id, hides the panel and restores the scope crosshair colour in one call.
    /// </summary>
    public void ClearEnemyDataDisplay()
    {
        enemyDataDisplay.GetComponent<EnemyDataDisplay>().playerId = -1;
        enemyDataDisplay.GetComponent<OptimizedVisibility>().SetVisibility(false);
        UnhighlightZoomCrosshair();
    }

    public void UnhighlightZoomCrosshair()
    {
        if (SmartFoxConnection.LoggedInUser.ActiveWeapon.ShouldHighlightCrosshairInZoom())
        {
            for (int i = 0; i < gunScopeDisplayHighlightableImages.Count; i++)
            {
                gunScopeDisplayHighlightableImages[i].color = Color.black;
            }
        }
    }

    /// <summary>
    /// Moves the HUD into the dead state. The HUD and controls are hidden, abilities cleared,
    /// indicators and scoring messages removed, and the gun reset with zoom off. Thermal vision is
    /// switched off locally and through OnlineGameManager. The camera is turned to a fixed death
    /// view, and the respawn countdown starts with the scoreboard shown.
    /// </summary>
    public void PlayerDeath()
    {
        MasterAudio.PlaySound("ingame_death");

        playerAlive = false;

        HealthBarPanel.SetActive(false);
        AmmoDisplay.SetActive(false);

        scoreboardButton.gameObject.SetActive(false);

        ToggleActionUIVisibility(false);

        gunGraphicsCrosshair.SetActive(false);

        var weaponRarity = SmartFoxConnection.LoggedInUser.ActiveWeapon.BaseWeapon.Rarity;

        abilitiesManager.ClearActivatedAbilities();

        if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            // Local score bookkeeping applies to bot games only. Index 0 is the local player, as
            // in UpdateScoreboard's playerIndex == 0 check.
            scoreManager.OnDeath(0);
        }

        foreach (var activeDamageIndicator in activeDamageIndicators)
        {
            Destroy(activeDamageIndicator.indicator);
        }
        activeDamageIndicators.Clear();

        Utils.DespawnPoolyObjectsInList(scoringMessageObjects);
        ScoreManager.Instance.ClearMessages();

        // The minigame is hidden before the gun's reload state is reset.
        FinishReloadingMinigame();
        gunHanddle.CurrentGun.ResetToIdleState();
        gunHanddle.CurrentGun.ResetReloadTimers();
        gunHanddle.CurrentGun.Zooming = false;
        gunHanddle.CurrentGun.ResetReloadMinigameState();
        fpsController.HideGun();

        ThermalVisionButton.GetComponent<Image>().color = Color.white;

        // Clearing isTVInProgress lets OnThermalVision accept a toggle again after respawn.
        ThermoController.TurnOff();
        ThermoController.isTVInProgress = false;
        ambientThermal.enabled = false;

        onlineGameManager.SwitchThermalVision(false);

        // With the camera locked, the 0.5 s tween pitches the view from straight to -55 degrees at
        // yaw 180 without player input overriding it.
        fpsController.cameraLocked = true;
        fpsController.Aim(new Vector2(0f, 0f));
        fpsController.FPSmain.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        fpsController.FPSmain.transform.DOLocalRotate(new Vector3(-55f, 180f, 0f), 0.5f);

        // Taken from server data, so respawnWait does not set this countdown.
        curRespawnTimer = SmartFoxConnection.ServerData.TimerRespawn;
        RespawnPanel.SetActive(true);
        RespawnForDiamondsComponent.UpdateInterface();

        leaveBattleTeamButton.SetActive(false);
        leaveBattleButton.SetActive(false);

        // The scoreboard opens while dead. Respawn closes it again.
        DisplayScoreboard();
    }

    /// <summary>
    /// Undoes PlayerDeath. Health and adrenaline are reset, the HUD and controls return, any open
    /// confirmation dialog closes, and the camera is unlocked facing yaw -135.
    /// </summary>
    public void Respawn()
    {
        MasterAudio.StopAllOfSound("ingame_death");

        playerAlive = true;
        BloodDamage.instance.ClearPlayerDamaged();
        BloodDamage.instance.ClearBloodSplash();
        curRespawnTimer = 0;

        RespawnPanel.SetActive(false);

        scoreboardButton.gameObject.SetActive(true);
        HideScoreboard();

        leaveBattleButton.SetActive(true);
        leaveBattleTeamButton.SetActive(true);

        HealthBarPanel.SetActive(true);
        AmmoDisplay.SetActive(true);

        ToggleActionUIVisibility(true);
        gunGraphicsCrosshair.SetActive(true);

        abilitiesManager.ResetAdrenaline();
        damageManager.ResetMaximumHp();
        damageManager.RestoreHpFully();

        ThermoController.OnPlayerRespawn();

        if (ThermoController.autoOn)
        {
            ambientThermal.enabled = true;
        }

        gunHanddle.CurrentGun.ResetIdleStateTriggers();
        // Refills the gun. For example, ClipSize 5 gives Clip 4 with one round chambered, which
        // Update shows as "x 5".
        gunHanddle.CurrentGun.Clip = gunHanddle.CurrentGun.ClipSize - 1;
        gunHanddle.CurrentGun.AmmoIn = 1;
        fpsController.ShowGun();

        panelConfirmation.gameObject.SetActive(false);
        fpsController.cameraLocked = false;
        fpsController.ClearCameraInput();
        fpsController.FPSmain.transform.localRotation = Quaternion.Euler(0f, -135f, 0f);

        // Only the mobile input controller records the respawn time.
        if (fpsInputControllerMobile != null)
        {
            fpsInputControllerMobile.MarkRespawnTime();
        }
    }

    /// <summary>
    /// Works only while alive and during the round. Opening the scoreboard hides the action
    /// controls, and closing it brings them back.
    /// </summary>
    public void ToggleScoreboard()
    {
        if (playerAlive && !roundOver)
        {
            if (!IsScoreboardActive())
            {
                DisplayScoreboard();
                ToggleActionUIVisibility(false);
            }
            else
            {
                HideScoreboard();
                ToggleActionUIVisibility(true);
            }
        }
    }

    private void ToggleActionUIVisibility(bool isVisible)
    {
        BoosterButtonsContainer.gameObject.SetActive(isVisible);
        ActionButtonsContainer.gameObject.SetActive(isVisible);

        // The thermal button is touched only when the user has battery, so a button hidden in
        // Awake stays hidden.
        if (SmartFoxConnection.LoggedInUser.GetThermalVisionBattery() > 0)
        {
            ThermalVisionButton.gameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Both buttons are disabled after the replay request, so no second choice can be sent.
    /// </summary>
    public void ConfirmReplay()
    {
        serverConnector.WantReplay();
        buttonReplay.interactable = false;
        buttonFinish.interactable = false;
    }

    /// <summary>
    /// Opens the confirmation dialog with the camera locked. Cancel unlocks the camera; confirm
    /// leaves the server game under standard logic and loads the main menu.
    /// </summary>
    public void LeaveBattle()
    {
        panelConfirmation.SetQuestionMessage(LocalizationManager.GetTranslation("Ingame/confirm_leave_battle"));
        panelConfirmation.onConfirm = () =>
        {
            if (DebugSettings.Asset.StandardGameLogicActive)
            {
                serverConnector.Leave();
            }
            ToMainMenu();
        };
        panelConfirmation.onCancel = () => { fpsController.cameraLocked = false; };
        panelConfirmation.gameObject.SetActive(true);
        fpsController.cameraLocked = true;
    }

    /// <summary>
    /// Shows the loading panel, with main-menu info if it has the component, then loads the menu
    /// scene asynchronously.
    /// </summary>
    public void ToMainMenu()
    {
        // Every pooled clone is returned before the scene changes.
        Pooly.DespawnAllClones();

        if (DebugSettings.Asset.StandardGameLogicActive)
        {
            serverConnector.Leave();
        }

        LoadingPanel.SetActive(true);
        LoadingScreenMapInfo info = LoadingPanel.GetComponent<LoadingScreenMapInfo>();
        if (info != null)
        {
            info.DisplayMainMenuInfo();
        }
        SceneManager.LoadSceneAsync("MainMenu");
    }

    /// <summary>
    /// TeamBattle and TeamParty use the team panel, and every other type uses the free-for-all
    /// panel. The contents are rebuilt each time it opens.
    /// </summary>
    private void DisplayScoreboard()
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameType != Constants.GameType.TeamBattle && SmartFoxConnection.LoggedInUser.CurrentGameType != Constants.GameType.TeamParty)
        {
            scoreboardPanel.SetActive(true);
        }
        else
        {
            teamScoreboardPanel.SetActive(true);
        }

        UpdateScoreboard();
    }

    private void HideScoreboard()
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamBattle || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamParty)
        {
            teamScoreboardPanel.SetActive(false);
        }
        else
        {
            scoreboardPanel.SetActive(false);
        }
    }

    public bool IsScoreboardActive()
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamBattle || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamParty)
        {
            return teamScoreboardPanel.activeInHierarchy;
        }
        else
        {
            return scoreboardPanel.activeInHierarchy;
        }
    }

    /// <summary>
    /// Does nothing outside standard game logic. Both row variants are despawned before rebuilding,
    /// so repeated calls do not stack rows.
    /// </summary>
    public void UpdateScoreboard()
    {
        if (DebugSettings.Asset.StandardGameLogicActive)
        {
            if (SmartFoxConnection.LoggedInUser.CurrentGameType != Constants.GameType.TeamBattle && SmartFoxConnection.LoggedInUser.CurrentGameType != Constants.GameType.TeamParty)
            {
                Pooly.DespawnAllClonesOfPrefab("ScoreboardEntry");
                Pooly.DespawnAllClonesOfPrefab("ScoreboardEntry_Killer");

                // Bot games read ScoreManager, where playerIndex 0 is the local player. Server
                // games read OnlineGameManager, mark the local row by CurrentGamePlayerId and give
                // the killer a special row.
                if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
                {
                    // Bot Game

                    var playersList = scoreManager.GetSortedScoreList();

                    foreach (var playerScore in playersList)
                    {
                        var newEntry = Pooly.Spawn("ScoreboardEntry", Vector3.zero, Quaternion.identity, Vector3.one,
                            scoreboardEntriesContainer.transform).gameObject;
                        newEntry.GetComponent<ScoreboardEntry>().DisplayScoreData(playerScore, playerScore.playerIndex == 0);
                    }
                }
                else
                {
                    // Server Game

                    var playersList = onlineGameManager.GetSortedPlayersScore();

                    foreach (var playerScore in playersList)
                    {
                        if (SmartFoxConnection.LoggedInUser.CurrentGameKillerId != playerScore.Id)
                        {
                            var newEntry = Pooly.Spawn("ScoreboardEntry", Vector3.zero, Quaternion.identity, Vector3.one,
                                scoreboardEntriesContainer.transform).gameObject;
                            newEntry.GetComponent<ScoreboardEntry>().DisplayScoreData(playerScore, playerScore.Id == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
                        }
                        else
                        {
                            var newEntry = Pooly.Spawn("ScoreboardEntry_Killer", Vector3.zero, Quaternion.identity, Vector3.one,
                                scoreboardEntriesContainer.transform).gameObject;
                            newEntry.GetComponent<ScoreboardEntry>().DisplayScoreData(playerScore, playerScore.Id == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
                            newEntry.GetComponent<ScoreboardEntry>().DisplayKillerInfo(playerScore);
                        }
                    }
                }
            }
            else
            {
                // The Red team fills the Alpha display and the Blue team fills the Bravo display.
                // Totals are the sums of player scores.
                var teamAlphaPlayers = onlineGameManager.GetSortedPlayersScoreForTeam(Constants.PlayerTeam.Red);
                var teamBravoPlayers = onlineGameManager.GetSortedPlayersScoreForTeam(Constants.PlayerTeam.Blue);

                int alphaTotalScore = 0;
                int bravoTotalScore = 0;

                foreach (PlayerInGame player in teamAlphaPlayers)
                {
                    alphaTotalScore += player.Score;
                }
                foreach (PlayerInGame player in teamBravoPlayers)
                {
                    bravoTotalScore += player.Score;
                }

                Pooly.DespawnAllClonesOfPrefab("TeamScoreboardEntry");
                Pooly.DespawnAllClonesOfPrefab("TeamScoreboardEntry_Killer");

                TeamAlphaScoreboard.DisplayTeamScores(teamAlphaPlayers, alphaTotalScore);
                TeamBravoScoreboard.DisplayTeamScores(teamBravoPlayers, bravoTotalScore);

                // A tie goes to Alpha: with 30 against 30, only Alpha's leader marker shows.
                TeamAlphaScoreboard.LeaderMarker.SetActive(alphaTotalScore >= bravoTotalScore);
                TeamBravoScoreboard.LeaderMarker.SetActive(!(alphaTotalScore >= bravoTotalScore));
            }
        }
    }

    /// <summary>
    /// Ends the round. A match that never became ready, or a training session, goes straight to the
    /// main menu. Otherwise play stops, the HUD is cleared, and the results screen opens with the
    /// winner, accessories, daily missions and scoreboard.
    /// </summary>
    public void OnRoundOver()
    {
        MasterAudio.StopAllOfSound("ingame_death");

        // Forces a full garbage collection before the results screen is built.
        System.GC.Collect();

        if (!GameReady)
        {
            SceneManager.LoadScene("MainMenu");
            return;
        }

        // Auto flags are cleared first, so no booster or thermal vision restarts on its own during
        // the results screen.
        if (!IsTraining)
        {
            ThermoController.autoOn = false;
            ambientThermal.enabled = false;

            AbilitiesManager.Instance.AdrenalineAuto = false;
            AbilitiesManager.Instance.OneshotAuto = false;
            AbilitiesManager.Instance.TrackerAuto = false;

            FinishReloadingMinigame();
            gunHanddle.CurrentGun.ResetToIdleState();
            gunHanddle.CurrentGun.ResetReloadTimers();
            gunHanddle.CurrentGun.Zooming = false;
            gunHanddle.CurrentGun.ResetReloadMinigameState();

            InfoBarPanel.SetActive(false);
            timerPanel.SetActive(false);
            AmmoDisplay.SetActive(false);
            fpsController.FPSCamera.enabled = false;
            gunGraphicsCrosshair.SetActive(false);

            MessageDisplay.ClearMessages();
            ScoreManager.Instance.ClearMessages();

            CleanupInterface();

            scoreboardButton.gameObject.SetActive(false);
            ToggleActionUIVisibility(false);

            BloodDamage.instance.ClearPlayerDamaged();
            BloodDamage.instance.ClearBloodSplash();

            DisplayRemainingAccessories();

            RoundOverPanel.SetActive(true);

            DisplayDailyMissionProgress();

            if (DebugSettings.Asset.StandardGameLogicActive)
            {
                PlayerInGame winner = OnlineGameManager.Instance.GetWinningPlayer();

                TextWinner.text = winner.PrintName;
                imageWinnerRank.sprite = IconRepository.Instance.GetUserRankIcon(winner.Rank);
                imageWinnerAvatar.sprite = IconRepository.Instance.GetAvatarIcon(winner.Avatar);
                imageWinnerAvatar.GetComponent<UIEffectsController>().SetUIEffectByString(SmartFoxConnection.ServerData.Avatars[winner.Avatar].Effect);

                winnerAboveScoreboard.transform.localScale = Vector3.zero;

                WinnerAppearObject.Play("");
                WinnerAppearObject.Play(panelFadeIn);

                // After a 4 s wait, OnWinnerTweenComplete copies the winner above the scoreboard
                // and starts the scoreboard scale animations.
                Sequence winnerTween = DOTween.Sequence();
                winnerTween.AppendInterval(4f);
                winnerTween.AppendCallback(OnWinnerTweenComplete);
                winnerTween.Play();

                deathmatchScoreboardContainer.transform.localScale = Vector3.zero;
                teamScoreboardContainer.transform.localScale = Vector3.zero;

                // A fade with duration 0 sets alpha to zero immediately. OnScoreboardTweenComplete
                // fades the buttons back in.
                buttonReplay.GetComponentInChildren<Image>().DOFade(0f, 0f);
                buttonReplay.GetComponentInChildren<Text>().DOFade(0f, 0f);
                buttonFinish.GetComponentInChildren<Image>().DOFade(0f, 0f);
                buttonFinish.GetComponentInChildren<Text>().DOFade(0f, 0f);
                replayTimer.SetActive(false);
            }

            // Set only after the results setup, so Update keeps running its live refreshes until
            // here within this frame.
            roundOver = true;

            leaveBattleTeamButton.SetActive(false);
            leaveBattleButton.SetActive(false);

            buttonReplay.interactable = false;
            buttonFinish.interactable = false;

            DisplayScoreboard();
            scoreManager.RecordScore();

            // Victory is reported only in bot games where the local player (index 0) tops the
            // sorted list. Reading index 0 requires at least one score entry.
            if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic && scoreManager.GetSortedScoreList()[0].playerIndex == 0)
            {
                serverConnector.Victory();
            }

            // Writes any pending preference changes to disk.
            PlayerPrefs.Save();
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// Hides all three slot icons, then shows one for each fitted accessory with its icon and
    /// count. Accessories in other slots are ignored, and a second accessory in the same slot
    /// overwrites the first.
    /// </summary>
    private void DisplayRemainingAccessories()
    {
        imageBullets.gameObject.SetActive(false);
        imageCamoflage.gameObject.SetActive(false);
        imageCharm.gameObject.SetActive(false);

        var weaponAccessories = SmartFoxConnection.LoggedInUser.ActiveWeaponAccessories;

        foreach (var accessory in weaponAccessories)
        {
            // A fitted id the player holds no entry for is null, and shows nothing.
            if (accessory == null) continue;
            // Shows one less than Count, so a count of 3 displays "2".
            int amount = accessory.Count - 1;
            // Resources.Load returns null when no sprite exists at that path, which leaves the
            // image blank.
            var icon = Resources.Load<Sprite>("Images/Accessories/" + accessory.AccessoryDefinition.IconName);

            switch (accessory.Slot)
            {
                case Constants.AccessorySlot.Charm:
                    imageCharm.gameObject.SetActive(true);
                    imageCharm.sprite = icon;
                    textCharmCount.text = amount.ToString();
                    break;

                case Constants.AccessorySlot.Camouflage:
                    imageCamoflage.gameObject.SetActive(true);
                    imageCamoflage.sprite = icon;
                    textCamouflageCount.text = amount.ToString();
                    break;

                case Constants.AccessorySlot.Bullets:
                    imageBullets.gameObject.SetActive(true);
                    imageBullets.sprite = icon;
                    textBulletsCount.text = amount.ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// Reads the winner again and fills the row above the scoreboard. The row grows from the zero
    /// scale set in OnRoundOver.
    /// </summary>
    public void OnWinnerTweenComplete()
    {
        PlayerInGame winner = OnlineGameManager.Instance.GetWinningPlayer();

        textWinnerAbove.text = winner.PrintName;
        StartCoroutine(Utils.ResetComponent(textWinnerAbove.transform.parent.GetComponent<HorizontalLayoutGroup>()));
        imageWinnerAboveAvatar.sprite = IconRepository.Instance.GetAvatarIcon(winner.Avatar);
        imageWinnerAboveAvatar.GetComponent<UIEffectsController>().SetUIEffectByString(SmartFoxConnection.ServerData.Avatars[winner.Avatar].Effect);
        imageWinnerAboveRank.sprite = IconRepository.Instance.GetUserRankIcon(winner.Rank);

        // Grows to full size over 0.5 s.
        winnerAboveScoreboard.transform.DOScale(1f, 0.5f);

        deathmatchScoreboardContainer.GetComponent<DOTweenAnimation>().DORestartById("scale");
        teamScoreboardContainer.GetComponent<DOTweenAnimation>().DORestartById("scale");
    }

    /// <summary>
    /// Fades both buttons in over 1 s. Each becomes usable only when its image fade completes, and
    /// the replay timer appears together with the replay button.
    /// </summary>
    public void OnScoreboardTweenComplete()
    {
        buttonReplay.GetComponentInChildren<Image>().DOFade(1f, 1f).OnComplete(() =>
        {
            replayTimer.SetActive(true);
            buttonReplay.interactable = true;
        });

        buttonReplay.GetComponentInChildren<Text>().DOFade(1f, 1f);

        buttonFinish.GetComponentInChildren<Image>().DOFade(1f, 1f).OnComplete(() =>
        {
            buttonFinish.interactable = true;
        });
        buttonFinish.GetComponentInChildren<Text>().DOFade(1f, 1f);
    }

    /// <summary>
    /// Tears down live-play UI for the round end. Thermal vision, damage indicators, reload
    /// displays, abilities and any pending respawn are cleared, the mouse is unlocked, and the gun
    /// is hidden.
    /// </summary>
    private void CleanupInterface()
    {
        ThermalVisionButton.GetComponent<Image>().color = Color.white;
        ThermoController.TurnOff();

        foreach (var activeDamageIndicator in activeDamageIndicators)
        {
            Destroy(activeDamageIndicator.indicator);
        }
        activeDamageIndicators.Clear();

        ReloadTimerBar.gameObject.SetActive(false);
        ReloadTimerText.gameObject.SetActive(false);

        FinishReloadingMinigame();

        abilitiesManager.ClearActivatedAbilities();
        // The one-shot flag in ScoreManager's local player data is cleared separately from
        // ClearActivatedAbilities, before the icons are repainted.
        scoreManager.GetLocalPlayerData().oneShotKillActive = false;
        DisplayAbilityIcons();

        // If the round ends while dead, the countdown is dropped so the next round does not start
        // with a pending respawn.
        if (RespawnPanel.activeSelf)
        {
            RespawnPanel.SetActive(false);
            curRespawnTimer = 0f;
        }

        MouseLock.MouseLocked = false;

        HealthBarPanel.SetActive(false);
        RoundTimerText.enabled = false;

        ActionButtonsContainer.SetActive(false);

        gunHanddle.CurrentGun.Zooming = false;
        fpsController.HideGun();

        // The button and controller are reset again after the FPS controller's own thermal
        // switch-off, so they end in the off state.
        fpsController.TurnOffThermalVision();
        ThermalVisionButton.GetComponent<Image>().color = Color.white;
        ThermoController.TurnOff();

        panelConfirmation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counterpart to the HUD parts hidden by CleanupInterface, used by StartReplay.
    /// </summary>
    private void DisplayInterface()
    {
        ReloadTimerText.gameObject.SetActive(true);

        HealthBarPanel.SetActive(true);
        RoundTimerText.enabled = true;
        ToggleActionUIVisibility(true);

        fpsController.ShowGun();
    }

    /// <summary>
    /// Clears every mission slot, then fills one slot per daily mission progressed this match, in
    /// DailyMissions order.
    /// </summary>
    private void DisplayDailyMissionProgress()
    {
        foreach (var text in TextDailyMissions)
        {
            text.text = "";

            if (text.transform.parent)
            {
                text.transform.parent.gameObject.SetActive(false);
            }
        }

        int i = 0;

        // i indexes TextDailyMissions, so there must be at least as many slots as progressed
        // missions.
        foreach (var mission in SmartFoxConnection.LoggedInUser.DailyMissions)
        {
            if (SmartFoxConnection.LoggedInUser.MissionsProgressedIngame.Contains(mission.MissionType))
            {
                if (TextDailyMissions[i].transform.parent)
                {
                    TextDailyMissions[i].transform.parent.gameObject.SetActive(true);
                    StartCoroutine(Utils.ResetComponent(TextDailyMissions[i].transform.parent.GetComponent<HorizontalLayoutGroup>()));
                }

                // Appends a line such as "description: 3/5", using the mission's description text.
                TextDailyMissions[i].text += Constants.GetMissionDescriptionByType(mission.MissionType) + ": " + mission.Progress + "/" + mission.GoalAmount + "\n";
                i++;
            }
        }

        // Emptied so the next round reports only its own progress.
        SmartFoxConnection.LoggedInUser.MissionsProgressedIngame.Clear();
    }

    public void SetReplayVisibility(bool isVisible)
    {
        ObjectReplay.SetActive(isVisible);
    }

    /// <summary>
    /// Pads to two digits, so 7 shows "07".
    /// </summary>
    public void UpdateReplayTimer(int seconds)
    {
        TextReplayTimer.text = string.Format("{0:D2}", seconds);
    }

    /// <summary>
    /// Starts the next round in the same scene. Boosters, health, HUD and thermal battery are
    /// reset, and equipped accessories are spent before the one-shot flag is recomputed. The gun is
    /// refilled as in Respawn.
    /// </summary>
    public void StartReplay()
    {
        abilitiesManager.ResetAutomatedBoosters();
        abilitiesManager.ResetAdrenaline();

        damageManager.ResetMaximumHp();
        damageManager.RestoreHpFully();

        fpsController.FPSCamera.enabled = true;
        gunGraphicsCrosshair.SetActive(true);
        InfoBarPanel.SetActive(true);
        timerPanel.SetActive(true);
        AmmoDisplay.SetActive(true);
        DisplayInterface();

        ResetThermalVision();

        SetReplayVisibility(false);

        RoundOverPanel.SetActive(false);

        scoreboardButton.gameObject.SetActive(true);
        HideScoreboard();

        playerAlive = true;

        SmartFoxConnection.LoggedInUser.SpendEquippedAccessories();
        oneShotAccessoryEquipped = SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.OneShotKill);
        gunHanddle.CurrentGun.DisplayCharmCamouflage();

        gunHanddle.CurrentGun.ResetIdleStateTriggers();
        gunHanddle.CurrentGun.Clip = gunHanddle.CurrentGun.ClipSize - 1;
        gunHanddle.CurrentGun.AmmoIn = 1;
        fpsController.ShowGun();
        fpsController.cameraLocked = false;
        fpsController.ClearCameraInput();
        fpsController.FPSmain.transform.localRotation = Quaternion.Euler(0f, -135f, 0f);

        leaveBattleButton.SetActive(true);
        leaveBattleTeamButton.SetActive(true);

        RoundTimerText.color = Color.white;

        // roundOver and playerAlive are both set before OnGameStarted, because OnThermalVision
        // refuses to toggle unless both allow it.
        roundOver = false;

        OnGameStarted();
    }

    #region Weapon Control

    /// <summary>
    /// Assumes the mobile input controller exists. Awake hides these buttons when it does not.
    /// </summary>
    public void OnActionButtonShoot()
    {
        fpsInputControllerMobile.DoShoot();
    }

    /// <summary>
    /// Taps reach the minigame only while it is showing.
    /// </summary>
    public void OnActionButtonReload()
    {
        if (ReloadingMinigameObject.gameObject.activeSelf)
        {
            ReloadingMinigameObject.AttemptReload();
        }
    }

    /// <summary>
    /// In the tutorial, zoom is ignored before the UseZoom stage, and using it at that stage
    /// advances the tutorial.
    /// </summary>
    public void OnActionButtonZoom()
    {
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            if (TutorialController.Instance.currentStage < TutorialStage.UseZoom)
            {
                return;
            }

            if (TutorialController.Instance.currentStage == TutorialStage.UseZoom)
            {
                TutorialController.Instance.MoveToNextStage();
            }
        }

        fpsInputControllerMobile.DoZoom();

        // Checked after DoZoom, so it reflects the new state. Thermal vision is switched to match
        // the zoomed or unzoomed view.
        if (fpsInputControllerMobile.IsZooming())
        {
            MasterAudio.PlaySound("ingame_zoom_in");
            ThermoController.SwitchToFps();
        }
        else
        {
            MasterAudio.PlaySound("ingame_zoom_out");
            ThermoController.SwitchToGun();
        }
    }

    /// <summary>
    /// Applies the value of whichever slider is active and writes the label tied to that slider.
    /// </summary>
    public void OnZoom()
    {
        gunHanddle.CurrentGun.SetZoom(VerticalZoomSliderOn ? verticalZoomSlider.value : zoomSlider.value);
        // The label shows the factor this slider value gives. RoundToInt turns 7.6 into "8x".
        string zoomFactor = (Mathf.RoundToInt(gunHanddle.CurrentGun.ZoomFactor)).ToString("0") + "x";

        if (!VerticalZoomSliderOn)
        {
            textZoomFactor.text = zoomFactor;
        }
        else
        {
            textZoomFactorVertical.text = zoomFactor;
        }

        // Zoom tutorial
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            // Raising the slider to 0.75 or more completes the ZoomIn stage.
            if (TutorialController.Instance.currentStage == TutorialStage.ZoomIn)
            {
                var sliderValue = (VerticalZoomSliderOn ? verticalZoomSlider.value : zoomSlider.value);
                if (sliderValue >= 0.75f)
                {
                    TutorialController.Instance.MoveToNextStage();
                }
            }
        }
    }

    /// <summary>
    /// In the tutorial, a tap activates adrenaline once the stage allows it, and never enters auto
    /// mode.
    /// </summary>
    public void OnAbilityAdrenaline()
    {
        // Tutorial path
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            if (TutorialController.Instance.currentStage >= TutorialStage.UseAdrenaline)
            {
                MasterAudio.PlaySound("ingame_adrenaline");
                abilitiesManager.ActivateAdrenaline();
                UpdateAbilitiesDisplay();

                if (TutorialController.Instance.currentStage == TutorialStage.UseAdrenaline)
                {
                    TutorialController.Instance.MoveToNextStage();
                }
            }

            return;
        }
        // Standard In-Game Process

        if (abilitiesManager.AdrenalineAuto)
        {
            // A tap while in auto mode only leaves it, without spending a charge or updating the
            // tap time.
            abilitiesManager.AdrenalineAuto = false;
            return;
        }
        else if (abilitiesManager.IsAdrenalineActive() && !abilitiesManager.AdrenalineAuto && Time.time <= lastAdrenalineTouchTime + 0.3f)
        {
            // A second tap within 0.3 s of an activating tap enables auto mode. For example,
            // activating at 10.0 s and tapping again at 10.2 s sets auto and returns, keeping the
            // tap time at 10.0.
            abilitiesManager.AdrenalineAuto = true;
            return;
        }
        else
        {
            if (playerAlive)
            {
                // At full health with adrenaline already running, the tap activates nothing but
                // still records its time.
                if (!damageManager.IsAtFullHealth || !abilitiesManager.IsAdrenalineActive())
                {
                    if (!roundOver && SmartFoxConnection.LoggedInUser.BoosterAdrenaline > 0)
                    {
                        MasterAudio.PlaySound("ingame_adrenaline");
                        abilitiesManager.ActivateAdrenaline();
                        UpdateAbilitiesDisplay();
                    }
                }
            }
        }

        // Reached only by taps that did not return early, so this time anchors the 0.3 s window.
        lastAdrenalineTouchTime = Time.time;
    }

    /// <summary>
    /// Toggles one-shot kill. Starting it needs a live player, a running round and a charge; a tap
    /// while it is pending toggles auto mode instead.
    /// </summary>
    public void OnAbilityOneShotKill()
    {
        // With the one-shot ability from HasAbility (the same check behind
        // oneShotAccessoryEquipped), taps are ignored entirely.
        if (SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.OneShotKill))
        {
            return;
        }

        // Tutorial path
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            if (TutorialController.Instance.currentStage >= TutorialStage.UseOneshot)
            {
                MasterAudio.PlaySound("ingame_oneshot");
                abilitiesManager.ActivateOneShotKill();
                UpdateAbilitiesDisplay();

                if (TutorialController.Instance.currentStage == TutorialStage.UseOneshot)
                {
                    TutorialController.Instance.MoveToNextStage();
                }
            }

            return;
        }
        // Standard In-Game Process
        else
        {
            // While a one-shot is pending, a tap only toggles auto mode and never spends a
            // charge.
            if (abilitiesManager.IsOneShotKillActive())
            {
                abilitiesManager.OneshotAuto = !abilitiesManager.OneshotAuto;
                return;
            }

            // Charges are not checked against roundOver in the tutorial path, but here all three
            // conditions must hold.
            if (playerAlive && !roundOver && SmartFoxConnection.LoggedInUser.BoosterOneShotKill > 0)
            {
                MasterAudio.PlaySound("ingame_oneshot");
                abilitiesManager.ActivateOneShotKill();
                UpdateAbilitiesDisplay();
            }
        }
    }

    /// <summary>
    /// In the tutorial, a tap starts the tracker only when it is not already running.
    /// </summary>
    public void OnAbilityTracker()
    {
        // Tutorial path
        if (SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            if (!abilitiesManager.IsTrackerActive() && TutorialController.Instance.currentStage >= TutorialStage.UseTracker)
            {
                MasterAudio.PlaySound("ingame_tracker");
                abilitiesManager.ActivateTracker();
                UpdateAbilitiesDisplay();

                if (TutorialController.Instance.currentStage == TutorialStage.UseTracker)
                {
                    TutorialController.Instance.MoveToNextStage();
                }
            }

            return;
        }
        else
        {
            // A tap while the tracker runs toggles auto mode without spending a charge.
            if (abilitiesManager.IsTrackerActive())
            {
                abilitiesManager.TrackerAuto = !abilitiesManager.TrackerAuto;
                return;
            }

            if (playerAlive && !roundOver && SmartFoxConnection.LoggedInUser.BoosterTracker > 0)
            {
                MasterAudio.PlaySound("ingame_tracker");
                abilitiesManager.ActivateTracker();
                UpdateAbilitiesDisplay();
            }
        }
    }

    /// <summary>
    /// Toggles thermal vision. After each accepted toggle the button is repainted from the
    /// controller's state.
    /// </summary>
    public void OnThermalVision()
    {
        // Refused while a toggle is still in progress, which stops double requests.
        bool canToggle = !roundOver && playerAlive && !ThermoController.isTVInProgress;

        if (canToggle)
        {
            if (DebugSettings.Asset.StandardGameLogicActive)
            {
                // Under standard logic, switching on only requests it from the server, while
                // switching off also turns the controller off locally and at once.
                if (!ThermoController.isTVEnabled)
                {
                    MasterAudio.PlaySound("ingame_thermal_on");
                    ambientThermal.enabled = true;
                    serverConnector.ToggleThermalVision();

                    // The "weapon_rg_excalibur" weapon also enters auto mode when thermal vision
                    // is switched on by hand.
                    if (SmartFoxConnection.LoggedInUser.ActiveWeapon.BaseWeapon.Name.Equals("weapon_rg_excalibur"))
                        ThermoController.autoOn = true;
                }
                else
                {
                    MasterAudio.PlaySound("ingame_thermal_off");

                    ambientThermal.enabled = false;
                    ThermoController.TurnOff();

                    ThermoController.autoOn = false;

                    serverConnector.ToggleThermalVision();
                }
            }
            else
            {
                // Without standard logic, the controller toggles locally with no server round
                // trip.
                ThermoController.Toggle();
            }

            UpdateThermalVisionButton();
        }
    }

    /// <summary>
    /// Colour precedence is auto, then enabled, then white.
    /// </summary>
    public void UpdateThermalVisionButton()
    {
        ThermalVisionButton
            .GetComponent<Image>().color = ThermoController.autoOn ?
            colorAutoAbility :
            (ThermoController.isTVEnabled ?
                colorActiveAbility :
                Color.white);
    }

    #endregion

    /// <summary>
    /// Adds a hit-direction marker that lives for 0.85 s and shows the blood overlay. Does nothing
    /// once the round is over.
    /// </summary>
    public void DisplayDamageIndicator(Vector3 enemyPos)
    {
        if (!roundOver)
        {
            // World bearing from the enemy to the player in degrees, plus 90. For example, with
            // the player at the origin and the enemy at x = 10, Atan2(-10, 0) gives -90, so the
            // angle is 0.
            float angle = Mathf.Atan2(
                Player.transform.position.x - enemyPos.x,
                Player.transform.position.z - enemyPos.z) * 180 / Mathf.PI + 90;

            float viewAngle = fpsController.FPSmain.transform.rotation.eulerAngles.y - 90;

            var newIndicator = Instantiate(damageIndicatorPrefab, damageIndicatorContainer.transform);
            newIndicator.transform.rotation = Quaternion.identity;
            // Rotates by camera yaw minus 90, minus the bearing. For example, yaw 90 with bearing
            // 0 gives a 0-degree marker, and with bearing 270 it gives -270.
            newIndicator.transform.Rotate(0f, 0f, (viewAngle - angle));
            activeDamageIndicators.Add(new DamageIndicatorEntry(newIndicator, 0.85f));

            BloodDamage.instance.SetFixedDamage();
        }
    }

    /// <summary>
    /// Does nothing while the blood overlay component is disabled.
    /// </summary>
    public void UpdatePlayerDamagedDisplay()
    {
        if (!BloodDamage.instance.enabled)
        {
            return;
        }

        // Checked every frame: scaled health 0.25 sets the damaged overlay, and 0.31 clears it.
        if (damageManager.GetScaledHealth() <= 0.3f)
        {
            BloodDamage.instance.SetPlayerDamaged();
        }
        else
        {
            BloodDamage.instance.ClearPlayerDamaged();
        }
    }

    /// <summary>
    /// Replaces the scope overlay with the one named after the active weapon's PrefabName.
    /// </summary>
    public void InitScopeDisplay()
    {
        Utils.RemoveChildrenFromTransform(GunScopeDisplayContainer.transform);

        Weapon weapon = SmartFoxConnection.LoggedInUser.ActiveWeapon.BaseWeapon;

        // Loaded from Resources by path, so every weapon needs a matching "ScopeDisplay_" prefab
        // there.
        GameObject scopeDisplay = Instantiate<GameObject>(
            Resources.Load<GameObject>("Prefabs/Guns/ScopeDisplays/ScopeDisplay_" + weapon.PrefabName),
            GunScopeDisplayContainer.transform);

        gunScopeDisplayHighlightableImages.Clear();

        foreach (var i in scopeDisplay.GetComponentsInChildren<Image>())
        {
            // Only images named exactly "Image" change colour when an enemy is targeted.
            if (i.gameObject.name.Equals("Image"))
            {
                gunScopeDisplayHighlightableImages.Add(i);
            }
        }

        crosshairCenter = scopeDisplay.GetComponentInChildren<CrosshairCenter>();
    }

    /// <summary>
    /// Swaps between the zoom overlay and the normal crosshair, enabling the vignette only when
    /// zoomed outside the tutorial.
    /// </summary>
    public void SwitchZoomingDisplay(bool isZooming)
    {
        if (isZooming)
        {
            gunGraphicsZooming.GetComponent<OptimizedVisibility>().SetVisibility(true);

            if (!SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                vignetteShader.enabled = true;
            }

            gunGraphicsCrosshair.GetComponent<OptimizedVisibility>().SetVisibility(false);

            // The enemy panel is cleared only on entering zoom, so repeated zoomed calls keep the
            // current target.
            if (!zoomingOn)
            {
                zoomingOn = true;
                ClearEnemyDataDisplay();
            }
        }
        else
        {
            gunGraphicsZooming.GetComponent<OptimizedVisibility>().SetVisibility(false);

            if (!SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                vignetteShader.enabled = false;
            }

            gunGraphicsCrosshair.GetComponent<OptimizedVisibility>().SetVisibility(true);
            zoomingOn = false;
        }
    }

    /// <summary>
    /// Configures the minigame from the current gun, resets it and shows it.
    /// FinishReloadingMinigame hides it again.
    /// </summary>
    public void StartReloadingMinigame()
    {
        ReloadingMinigameObject.SafeZoneWidth = gunHanddle.CurrentGun.SafeZoneWidth;

        // Higher reload speed shortens the minigame: 2 s at speed 1.25 gives 1.6 s.
        ReloadingMinigameObject.MinigameDuration = gunHanddle.CurrentGun.ReloadMinigameDuration / gunHanddle.CurrentGun.ReloadSpeed;
        ReloadingMinigameObject.ReloadingGun = gunHanddle.CurrentGun;
        ReloadingMinigameObject.Reset();

        ReloadingMinigameObject.gameObject.SetActive(true);
    }

    public void FinishReloadingMinigame()
    {
        ReloadingMinigameObject.gameObject.SetActive(false);
    }

    public bool IsRoundOver()
    {
        return roundOver;
    }

    /// <summary>
    /// Reloads the active scene by name, which resets all HUD state.
    /// </summary>
    public void Tryagain()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Application.Quit has no effect in the Unity editor.
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }
}
