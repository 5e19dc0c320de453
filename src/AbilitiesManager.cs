/*
 * Runs the player's three boosters (adrenaline, one-shot kill and tracker) from one scene object.
 * When standard game logic is on and no tutorial runs, each use is reported to the server and
 * takes one from the logged-in user's stock; otherwise the effect is applied at no cost. Effects
 * are written onto the PlayerData record that InitLocalPlayerData sets up, so that method must run
 * before any activation. The damage, one-shot-clear and tracker-timeout hooks fire a booster again
 * when its auto flag is set, and turn that flag off once the stock reaches zero.
 */
using UnityEngine;

public class AbilitiesManager : MonoBehaviour {
    private static AbilitiesManager _instance;
    public static AbilitiesManager Instance {
        get {
            // Found lazily on first access by searching the scene, and stays null if no instance
            // exists.
            if (_instance == null) {
                _instance = FindObjectOfType<AbilitiesManager>();
            }
            return _instance;
        }
    }

    // ---------- SHOP ability charges number ----------
    public int ChargesAdrenaline = 5;       // SHOP (number of adrenaline)
    public int ChargesOneShot = 5;          // SHOP (number of oneshot)
    public int ChargesTracker = 5;          // SHOP (number of tracker)
    /// <summary>
    /// Seconds a tracker lasts. Every activation resets the timer to this value rather than adding
    /// to it.
    /// </summary>
    private float TrackerDuration = 15f;    // SHOP (duration of tracker)

    // ---------- Auto Used Abilities ----------
    public bool AdrenalineAuto;
    public bool OneshotAuto;
    public bool TrackerAuto;

    // ---------- Connected Components ----------
    public GameObject Player;

    // ---------- Active abilities ----------
    private bool usedAdrenaline;
    /// <summary>
    /// Seconds of tracker left. Any value above zero means the tracker is on.
    /// </summary>
    private float curTrackerTimer;

    // ---------- Other class references ----------
    private DamageManager damageManager;
    private GunHanddle gunHanddle;
    private PlayerHUD playerHUD;
    private ScoreManager scoreManager; //Collect all class for kills. 
    private GameplayServerConnector serverConnector;
    
    [HideInInspector] public PlayerData localPlayer;

    private void Awake() {
        Player = GameObject.Find("Player");
        damageManager = Player.GetComponent<DamageManager>();
        gunHanddle = Player.GetComponent<GunHanddle>();
        playerHUD = FindObjectOfType<PlayerHUD>();
        scoreManager = FindObjectOfType<ScoreManager>();

        serverConnector = FindObjectOfType<GameplayServerConnector>();

        // In debug or tutorial mode the local record is built at once; in standard mode
        // localPlayer stays unset until InitLocalPlayerData is called.
        if (DebugSettings.Asset.StandardGameLogicActive == false || SmartFoxConnection.LoggedInUser.TutorialActive){
            InitLocalPlayerData();
        }
    }

    public void InitLocalPlayerData(){
        // Standard mode takes the record from ScoreManager, and falls back to a fresh local record
        // with its own DamageManager when no ScoreManager is found.
        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive){
            scoreManager = FindObjectOfType<ScoreManager>();
            if (scoreManager != null) {
                localPlayer = scoreManager.GetLocalPlayerData();
            } else {
                localPlayer = new PlayerData("Player", 0);
                localPlayer.damageManager = Player.GetComponent<DamageManager>();
            }
        } else {
            localPlayer = new PlayerData("Player", 0);
            localPlayer.damageManager = Player.GetComponent<DamageManager>();
        }
    }

    private void Update() {
        // Counts down each frame. For example, with 0.01 s left and a 0.016 s frame the timer ends
        // at -0.006. DisableTracker then resets it to 0 before OnTrackerTimeout runs, so a
        // re-activation sees an expired timer and tags the enemies again.
        if (curTrackerTimer > 0f) {
            curTrackerTimer -= Time.deltaTime;
            if (curTrackerTimer <= 0f) {
                DisableTracker();
                OnTrackerTimeout();
            } else {
                playerHUD.UpdateTrackerTimer();
            }
        }
    }

    public void SwitchBoosterAutomation(int boosterType) {
        // The int is matched against the BoosterType values, and any other value is ignored.
        switch (boosterType) {
            case (int)BoosterType.Adrenaline:
                AdrenalineAuto = !AdrenalineAuto;
                break;
            case (int)BoosterType.OneShot:
                OneshotAuto = !OneshotAuto;
                break;
            case (int)BoosterType.Tracker:
                TrackerAuto = !TrackerAuto;
                break;
        }
    }

    // ---------- Adrenaline ----------
    public void ActivateAdrenaline() {

        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive){
            // The server is told first, then the local stock is reduced. Auto use stops once the
            // stock reaches zero.
            if (SmartFoxConnection.LoggedInUser.BoosterAdrenaline > 0) {
                serverConnector.UseBooster((int)BoosterType.Adrenaline); //Pass usage to server
                UseAdrenalineForPlayer(this.localPlayer);
                SmartFoxConnection.LoggedInUser.BoosterAdrenaline--;
                if (SmartFoxConnection.LoggedInUser.BoosterAdrenaline <= 0) {
                    AdrenalineAuto = false;
                }
            }
        } else {
            if (SmartFoxConnection.LoggedInUser.TutorialActive){
                UseAdrenalineForPlayer(localPlayer);
            } else {
                UseAdrenalineForPlayer(localPlayer);
            }
        }
    }

    public void UseAdrenalineForPlayer(PlayerData user){

        // Maximum HP is doubled only once until usedAdrenaline is cleared, so later uses only
        // refill HP. When the server runs the logic, the client skips the doubling.
        if (!user.usedAdrenaline){
            if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic){
                user.damageManager.DoubleMaximumHp();
            }
            user.usedAdrenaline = true;
        }

        if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic || SmartFoxConnection.LoggedInUser.TutorialActive){
            user.damageManager.RestoreHpFully();
        }
    }

    public void OnDamageTaken() {
        if (AdrenalineAuto) {
            // DamageManager decides when the HP is low enough for auto use.
            if (localPlayer.damageManager.ShouldUseAdrenaline) {
                if (SmartFoxConnection.LoggedInUser.BoosterAdrenaline > 0) {
                    ActivateAdrenaline();
                    playerHUD.UpdateAbilitiesDisplay();
                } else {
                    AdrenalineAuto = false;
                }
            }
        }
    }

    // ---------- Oneshot kill ----------
    public void ActivateOneShotKill() {

        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive){
            // A charge is not spent while a one-shot kill is already active.
            if (SmartFoxConnection.LoggedInUser.BoosterOneShotKill > 0 && !localPlayer.oneShotKillActive) {
                serverConnector.UseBooster((int)BoosterType.OneShot); //Pass usage to server
                GiveOneShotKillToPlayer(localPlayer);
                SmartFoxConnection.LoggedInUser.BoosterOneShotKill--;
                if (SmartFoxConnection.LoggedInUser.BoosterOneShotKill <= 0) {
                    OneshotAuto = false;
                }
            }
        } else {
            if (SmartFoxConnection.LoggedInUser.TutorialActive){
                GiveOneShotKillToPlayer(localPlayer);
                return;
            }
            GiveOneShotKillToPlayer(localPlayer);
        }
    }

    public void GiveOneShotKillToPlayer(PlayerData user){
        // This only raises the flag. When OneshotAuto is set, OnOneshotClear arms it again.
        user.oneShotKillActive = true;
    }

    public void OnOneshotClear() {
        if (OneshotAuto) {
            if (SmartFoxConnection.LoggedInUser.BoosterOneShotKill > 0) {
                ActivateOneShotKill();
                playerHUD.UpdateAbilitiesDisplay();
            } else {
                OneshotAuto = false;
            }
        }
    }

    // ---------- Tracker ----------
    public void ActivateTracker() {

        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive){
            // A charge is not spent while the tracker is still running.
            if (SmartFoxConnection.LoggedInUser.BoosterTracker > 0 && curTrackerTimer <= 0f) {
                serverConnector.UseBooster((int)BoosterType.Tracker); //Pass usage to server
                EnableTracker();
                SmartFoxConnection.LoggedInUser.BoosterTracker--;
            }
        } else {
            if (SmartFoxConnection.LoggedInUser.TutorialActive){
                EnableTracker();
                return;
            }
            EnableTracker();
        }
    }

    public void ClearAutoAbilities() {
        AdrenalineAuto = false;
        OneshotAuto = false;
        TrackerAuto = false;
        PlayerHUD.Instance.UpdateAbilitiesDisplay(); //Directly reference the new instance to access functions not saved in DontDestroyOnLoad objects
    }

    public void ClearActivatedAbilities() {
        localPlayer.usedAdrenaline = false;
        // An auto tracker keeps running through this reset.
        if (!TrackerAuto) {
            DisableTracker();
        }
    }

    // ---------- Public helper functions ----------
    public void EnableTracker() {
        // Only living, non-allied enemies are tagged, and only when the tracker starts from zero.
        // If it is already running, only the timer restarts, so enemies that appeared since are
        // not tagged.
        if (curTrackerTimer <= 0f) {
            EnemyAdvanced[] enemies = FindObjectsOfType<EnemyAdvanced>();
            foreach (EnemyAdvanced enemy in enemies) {
                if (!enemy.isAllied && !enemy.GetComponent<DamageManager>().IsDead()) {
                    enemy.SetIsTracked(true);
                }
            }
            curTrackerTimer = TrackerDuration;
        } else {
            curTrackerTimer = TrackerDuration;
        }
    }

    public void DisableTracker() {
        // Every enemy is untagged, allied and dead ones included, before the timer is zeroed.
        EnemyAdvanced[] enemies = FindObjectsOfType<EnemyAdvanced>();
        foreach (EnemyAdvanced enemy in enemies) {
            enemy.SetIsTracked(false);
        }
        curTrackerTimer = 0f;
        playerHUD.UpdateAbilitiesDisplay();
    }

    public void OnTrackerTimeout() {
        // In the tutorial the tracker starts again at each timeout whatever the stock, and
        // ActivateTracker takes no charge there.
        if (TrackerAuto || SmartFoxConnection.LoggedInUser.TutorialActive) {
            if (SmartFoxConnection.LoggedInUser.BoosterTracker > 0 || SmartFoxConnection.LoggedInUser.TutorialActive) {
                ActivateTracker();
                playerHUD.UpdateAbilitiesDisplay();
            } else {
                TrackerAuto = false;
            }
        }
    }

    public void ResetAutomatedBoosters() {
        AdrenalineAuto = false;
        OneshotAuto = false;
        TrackerAuto = false;
    }

    public void ResetAdrenaline() {
        // Clearing the flag lets the next adrenaline double maximum HP again.
        localPlayer.usedAdrenaline = false;
        if (AdrenalineAuto) {
            ActivateAdrenaline();
            playerHUD.UpdateAbilitiesDisplay();
        }
    }

    public bool IsTrackerActive() {
        return curTrackerTimer > 0f;
    }

    public bool IsAdrenalineActive(){
        return localPlayer.usedAdrenaline;
    }

    public bool IsOneShotKillActive(){
        return localPlayer.oneShotKillActive;
    }

    public int GetTrackerTimerSeconds() {
        // Rounds up, so 14.2 s left shows as 15 and 0.3 s shows as 1.
        return Mathf.CeilToInt(curTrackerTimer);
    }

}
