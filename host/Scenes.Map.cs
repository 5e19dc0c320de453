// The map scenes (one per map the server data names): the player with the rifle and its cameras, the
// battle HUD, the connector and managers, the spawn points, the enemy prefab "BotNewModel" with its hit
// zones and the other pool items, and the Resources prefabs the battle loads (blank art).
// The objects a map scene holds for play without server-side logic (the local powerup spawner and the
// training range's target spawner) and for the tutorial (its controller) are active only when the scene
// is loaded for that play.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using Ez.Pooly;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>Where the map scenes put their spawn points (tests aim at them): enemies ahead of the player along +z.</summary>
    public static readonly Vector3[] EnemySpawnPositions = { new Vector3(0f, 0f, 30f), new Vector3(8f, 0f, 40f), new Vector3(-8f, 0f, 50f) };
    /// <summary>
    /// Powerup points float at eye height, 20 units ahead of the player; they become bare nodes
    /// under SpawnPositions_Powerups, with no SpawnPoint component, unlike the enemy and training
    /// points.
    /// </summary>
    public static readonly Vector3[] PowerupSpawnPositions = { new Vector3(0f, 1.7f, 20f), new Vector3(5f, 1.7f, 20f), new Vector3(-5f, 1.7f, 20f) };
    /// <summary>
    /// Two training points flank the line of fire at x = ±12, nearer than the first enemy point at
    /// z = 30; their count also sets TrainingDummySpawner.targetsToSpawn.
    /// </summary>
    public static readonly Vector3[] TrainingSpawnPositions = { new Vector3(-12f, 0f, 25f), new Vector3(12f, 0f, 25f) };
    /// <summary>Eye height of the player's view: the enemy's head zone is at this height.</summary>
    public const float EyeHeight = 1.7f;
    /// <summary>Screen point of the radial zoom slider's centre; its handle starts 60 px up and left of it.</summary>
    public static readonly Vector3 RadialSliderCentre = new Vector3(900f, 100f, 0f);

    /// <summary>The pool item each PowerupType spawns as (OnlineGameManager.PowerupPrefabs, in PowerupType order).</summary>
    public static readonly string[] PowerupItems = { "Powerup_Health", "Powerup_Adrenaline", "Powerup_Oneshot", "Powerup_Tracker", "Powerup_Energy", "Powerup_Money", "Powerup_Diamond" };

    /// <summary>
    /// Reads GameHost.DataFile when it runs, so that file must exist by then; a file without
    /// login.serverData.maps, or a map without "scene", makes GetProperty throw.
    /// </summary>
    static partial void MapScenes()
    {
        // The using frees the parsed document after the loop; only the name strings copied out of
        // it outlive it.
        using (var json = JsonDocument.Parse(File.ReadAllText(GameHost.DataFile)))
            foreach (var map in json.RootElement.GetProperty("login").GetProperty("serverData").GetProperty("maps").EnumerateArray())
            {
                // name is declared inside the loop, so each registered lambda keeps its own map
                // name and builds that scene through Map.
                string name = map.GetProperty("scene").GetString();
                Engine.RegisterScene(name, () => Map(name));
            }
    }

    /// <summary>
    /// A plain object with no RectTransform, placed at a local position under parent, or at the
    /// scene root when parent is null; its components are added bare and are filled only if a
    /// caller later passes them to Asset or scene.Fill.
    /// </summary>
    static GameObject Node(string name, GameObject parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Adds a BoxCollider and returns the object's T; callers pass BoxCollider as T to get the
    /// collider back, or ignore the result.
    /// </summary>
    static T Box<T>(GameObject go, Vector3 center, Vector3 size) where T : Component
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return go.GetComponent<T>();
    }

    /// <summary>A UI control with the parts the HUD reads from it: an Image on it and a Text below.</summary>
    static T Control<T>(Component owner, string name) where T : Component
    {
        var go = SceneFiller.Child(owner.gameObject, name);
        go.AddComponent<Image>();
        SceneFiller.Part(SceneFiller.Child(go, "Text"), typeof(Text));
        return (T)SceneFiller.Part(go, typeof(T));
    }

    /// <summary>
    /// Unlike scene.Panel, the child stays active; each component is added through scene.Add, so it
    /// becomes the scene's instance of its type if there is none yet, and it is filled.
    /// </summary>
    static GameObject Shown(Component owner, string name, SceneFiller scene, params Type[] components)
    {
        var go = SceneFiller.Child(owner.gameObject, name);
        foreach (var type in components) scene.Add(go, type);
        return go;
    }

    /// <summary>
    /// Looks the field up on the object's runtime type; a private field declared on a base class is
    /// not found there, so GetField returns null and GetValue throws.
    /// </summary>
    static T Private<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>
    /// Same lookup as Private, so the same rule holds: the field must be visible on the object's
    /// own type.
    /// </summary>
    static void SetPrivate(object owner, string field, object value)
    {
        owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(owner, value);
    }

    /// <summary>Fills the game's components of a tree built for a prefab, then makes it an asset.</summary>
    static GameObject Asset(SceneFiller scene, GameObject go)
    {
        // The true argument includes inactive children, so hidden parts of the tree are filled
        // too; Fill skips any component it has already filled.
        foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true)) scene.Fill(c);
        return Engine.MakePrefab(go);
    }

    /// <summary>
    /// Unlike Asset, nothing is filled: the components keep their defaults.
    /// </summary>
    static GameObject Blank(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var type in components) go.AddComponent(type);
        return Engine.MakePrefab(go);
    }

    /// <summary>The art the battle loads from Resources: meshes, gun models and scope displays (blank placeholders).</summary>
    static void RegisterBattleArt()
    {
        // Character parts (player's arms, enemy armour) and talismans are prefabs holding a skinned mesh.
        foreach (var prefix in new[] { "Prefabs/CharacterParts/", "Prefabs/Talismans/" })
            Resources.Register(prefix, (path, type) => type == typeof(GameObject) ? Blank(Path.GetFileName(path), typeof(SkinnedMeshRenderer), typeof(MeshFilter)) : null);
        // Enemy gun models carry only a MeshRenderer.
        Resources.Register("Prefabs/Guns/EnemyCharacters/", (path, type) => type == typeof(GameObject) ? Blank(Path.GetFileName(path), typeof(MeshRenderer)) : null);
        // A scope display: the scope images the enemy highlight recolours are named "Image".
        Resources.Register("Prefabs/Guns/ScopeDisplays/", (path, type) =>
        {
            if (type != typeof(GameObject)) return null;
            // Each call of this maker builds a new prefab for the path it is given.
            var go = new GameObject(Path.GetFileName(path), typeof(RectTransform));
            // Two scope images, both with the same name, so a search by that name finds more than
            // one.
            for (int i = 0; i < 2; i++) SceneFiller.Child(go, "Image").AddComponent<Image>();
            var center = SceneFiller.Child(go, "CrosshairCenter");
            var image = center.AddComponent<Image>();
            image.color = Color.black;
            var crosshair = center.AddComponent<CrosshairCenter>();
            crosshair.ThermalVisionColor = new Color(0f, 1f, 0f);
            // crosshairImage is non-public on CrosshairCenter, so it is set through reflection to
            // the black Image on the same object.
            SetPrivate(crosshair, "crosshairImage", image);
            return Engine.MakePrefab(go);
        });
    }

    /// <summary>A map scene; the maps share one layout here.</summary>
    public static void Map(string mapName)
    {
        // The art makers are registered before anything below can load battle art.
        RegisterBattleArt();
        // The user is read once, when the scene is built; its tutorial and server-side-logic flags
        // decide below which optional controllers start shown.
        var user = SmartFoxConnection.LoggedInUser;
        // The constructor makes this filler SceneFiller.Current, so tests reach this map's objects
        // through it.
        var scene = new SceneFiller();
        // The root objects of these controllers start active; any other controller the filler
        // creates starts hidden. Shown must be set before a controller is created, because
        // Controller checks it only then.
        scene.Shown.UnionWith(new[] { typeof(GameplayServerConnector), typeof(OnlineGameManager), typeof(PlayerHUD), typeof(TimerManager), typeof(ScoreManager),
            typeof(AbilitiesManager), typeof(MessageManager), typeof(BotManager), typeof(ResourceManager), typeof(IngameComponentGetter),
            typeof(ThermoVisionController), typeof(AS_ActionCamera) });
        var t = scene.Table;

        // ---- the player: view root, camera, rifle ----
        var player = Node("Player", null, Vector3.zero, typeof(AmbientSound), typeof(CharacterController));
        // The player root carries the tag "Player", and the Player fields of the managers all get
        // this root object.
        player.tag = "Player";
        // Moves the capsule's centre 1 unit up, so that a capsule of the default height of 2 has
        // its bottom at the player's feet, y = 0.
        player.GetComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        player.GetComponent<AmbientSound>().AmbientSoundGroup = "ingame_thermal_ambient";
        // The view root sits at eye height; the camera and rifle hang under it, so the view is 1.7
        // units above the feet, level with the enemy's Hit_Head zone.
        var fpsMain = Node("FPSmain", player, new Vector3(0f, EyeHeight, 0f));
        var camera = Node("FPSCamera", fpsMain, Vector3.zero, typeof(Camera), typeof(VignetteCustom), typeof(CustomCameraShaderEffect));
        camera.tag = "MainCamera";
        camera.GetComponent<VignetteCustom>().enabled = false;
        var gunCamera = Node("GunCamera", camera, Vector3.zero, typeof(Camera), typeof(CustomCameraShaderEffect));
        // The rifle sits 0.2 right, 0.2 down and 0.4 ahead of the camera.
        var gun = Node("Rifle", camera, new Vector3(0.2f, -0.2f, 0.4f), typeof(AudioSource), typeof(Animator), typeof(GunCharmModel), typeof(GunCamouflageTexture));
        var bulletPrefab = new GameObject("Bullet", typeof(AS_Bullet), typeof(AP_BulletFollowPreset));
        t["AS_ActionPreset.ActionCam"] = _ => null;   // a prefab finds the scene's bullet camera when it wakes
        // Each fill of a Bullet or Shell field runs Asset, which fills the object's scripts and
        // makes it a prefab.
        t["Gun.Bullet"] = _ => Asset(scene, bulletPrefab);
        t["Gun.Shell"] = _ => Asset(scene, new GameObject("Shell", typeof(Rigidbody), typeof(ShellDrop)));
        // These entries capture the objects built above, so every component filled later gets the
        // same camera, player and rifle parts.
        t["Gun.NormalCamera"] = _ => camera.GetComponent<Camera>();
        t["Gun.FPSmotor"] = _ => player.GetComponent<FPSController>();
        t["GunMecanim.animator"] = _ => gun.GetComponent<Animator>();
        t["FPSController.FPSmain"] = _ => fpsMain;
        t["FPSController.FPSCamera"] = _ => camera.GetComponent<Camera>();
        t["ThermoVisionController.FpsThermalEffect"] = _ => camera.GetComponent<CustomCameraShaderEffect>();
        t["ThermoVisionController.GunThermalEffect"] = _ => gunCamera.GetComponent<CustomCameraShaderEffect>();
        foreach (var field in new[] { "OnlineGameManager.Player", "OnlineGameManager.PlayerTarget", "AbilitiesManager.Player", "BotManager.Player", "TrainingDummySpawner.Player", "PlayerHUD.Player" })
            t[field] = _ => player;
        // Order matters: Add fills each script as soon as it is added, and the Gun.FPSmotor entry
        // looks up the player's FPSController when it runs, so that controller is added before the
        // gun script is filled.
        scene.Add(player, typeof(DamageManager));
        scene.Add(player, typeof(FPSController));
        scene.Add(gun, typeof(GunMecanim));
        scene.Add(player, typeof(GunHanddle));
        scene.Add(player, typeof(FPSInputControllerMobile));
        // Fills the scripts under the player that Add did not already fill, inactive ones
        // included.
        foreach (var c in player.GetComponentsInChildren<MonoBehaviour>(true)) scene.Fill(c);

        // ---- the HUD ----
        PlayerHUDTable(scene);
        // Creating the HUD fills it now, so the table entries set by PlayerHUDTable apply, and
        // ActionButtonsContainer exists for the next line.
        var hud = scene.Controller<PlayerHUD>();
        // The reload button sits inside the action buttons and stays active.
        Shown(hud.ActionButtonsContainer.transform, "ReloadButton", scene, typeof(ActionButton_Reload));
        Shown(hud, "BloodDamage", scene, typeof(BloodDamage));
        SceneFiller.Part(SceneFiller.Child(hud.gameObject, "ScoringMessageText"), typeof(Text));
        // Controller<RadialScopeSlider> returns the instance that the radialZoomSliderObject entry
        // registered through scene.Add, so no second slider is made. Both entries run when
        // IngameComponentGetter is filled, and that happens below.
        t["IngameComponentGetter.ScopeSlider"] = _ => scene.Controller<RadialScopeSlider>();
        t["IngameComponentGetter.VerticalZoomSlider"] = _ => hud.GetComponentInChildren<Slider>(true);

        // ---- spawn points and aim points ----
        var enemies = Node("SpawnPositions_Enemies", null, Vector3.zero);
        // Enemy points: all standing, the odd-indexed ones (point 1 of points 0 to 2) also
        // crouching, all with medium camouflage.
        for (int i = 0; i < EnemySpawnPositions.Length; i++)
        {
            var point = Node("SpawnPoint_" + i, enemies, EnemySpawnPositions[i]).AddComponent<SpawnPoint>();
            point.Standing = true;
            point.Crouching = i % 2 == 1;
            point.Camouflage = SpawnPoint.CamouflageLevel.Medium;
        }
        var allies = Node("SpawnPositions_Allied", null, Vector3.zero);
        // Two allied points at x = 3 and x = 6, two units behind the player.
        for (int i = 0; i < 2; i++) Node("AlliedPoint_" + i, allies, new Vector3(3f * (i + 1), 0f, -2f)).AddComponent<SpawnPoint>().Standing = true;
        var powerups = Node("SpawnPositions_Powerups", null, Vector3.zero);
        for (int i = 0; i < PowerupSpawnPositions.Length; i++) Node("PowerupPoint_" + i, powerups, PowerupSpawnPositions[i]);
        // A SpawnPoint that the filler fills keeps CustomTrackerPosition null, instead of getting
        // a made child Transform.
        t["SpawnPoint.CustomTrackerPosition"] = _ => null;
        // The game manager's player spawns and the bot manager's spawns share the enemy container.
        foreach (var field in new[] { "OnlineGameManager.PlayerSpawnPointsContainer", "BotManager.spawnPositionsContainer" }) t[field] = _ => enemies;
        t["OnlineGameManager.AlliedPlayerSpawnPointsContainer"] = _ => allies;
        foreach (var field in new[] { "OnlineGameManager.PowerupSpawnPointsContainer", "PowerupManager.powerupSpawnPositionsContainer" }) t[field] = _ => powerups;
        for (int i = 0; i < 2; i++)
        {
            // i * 2 - 1 gives -1 and then 1, so the two targets stand at x = -20 and x = +20, 2
            // units up and 35 ahead, each with a half-unit box.
            var aim = Node("DummyBotTarget_" + i, null, new Vector3(20f * (i * 2 - 1), 2f, 35f), typeof(DummyBotTarget));
            aim.tag = "DummyBotTarget";
            Box<BoxCollider>(aim, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
        }
        // The game manager gets an empty DummyTargets array, not the two tagged targets built
        // above.
        t["OnlineGameManager.DummyTargets"] = _ => new GameObject[0];

        // ---- pool items and the enemy ----
        var bot = BotPrefab(scene);
        t["BotManager.botObject"] = _ => bot;
        // With three enemy spawn positions, the bot manager spawns three bots.
        t["BotManager.botsToSpawn"] = _ => EnemySpawnPositions.Length;
        t["OnlineGameManager.OtherPlayerPrefab"] = _ => bot;
        // ToArray gives each fill its own copy, so a change to the field does not reach the shared
        // PowerupItems.
        t["OnlineGameManager.PowerupPrefabs"] = _ => PowerupItems.ToArray();
        // The pool items are registered before the managers below are created.
        PoolItems(scene, bot);

        // ---- connector and managers ----
        t["GameplayServerConnector.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        // One offline powerup per PowerupItems name, with the index cast to PowerupType. Health
        // (index 0) has frequency 3 and the rest have 1; for example, index 2 gives
        // "OfflinePowerup_Oneshot" with type 2 and frequency 1.
        t["PowerupManager.powerupList"] = _ => PowerupItems.Select((item, type) => new PowerupEntry { powerupPrefab = PowerupPrefab(scene, "Offline" + item, (PowerupType)type), frequency = type == 0 ? 3 : 1 }).ToList();
        // Each call returns the instance that was already made while another component was filled
        // (the HUD's ThermoController field made ThermoVisionController), or it makes and fills a
        // new one. Calling them all makes sure each manager exists even when no field names it.
        scene.Controller<IngameComponentGetter>();
        scene.Controller<ThermoVisionController>();
        // The Camera is added after the action camera's controller has already been filled.
        scene.Controller<AS_ActionCamera>().gameObject.AddComponent<Camera>();
        scene.Controller<GameplayServerConnector>();
        scene.Controller<TimerManager>();
        scene.Controller<ScoreManager>();
        scene.Controller<MessageManager>();
        scene.Controller<ResourceManager>();
        scene.Controller<AbilitiesManager>();
        scene.Controller<BotManager>();
        scene.Controller<OnlineGameManager>();

        // Play without server-side logic: the local powerup spawner and the training range's targets.
        var training = Node("SpawnPositions_Training", null, Vector3.zero);
        // The training points stand only; the container is given to TrainingDummySpawner.
        for (int i = 0; i < TrainingSpawnPositions.Length; i++) Node("TrainingPoint_" + i, training, TrainingSpawnPositions[i]).AddComponent<SpawnPoint>().Standing = true;
        t["TrainingDummySpawner.spawnPositionsContainer"] = _ => training;
        // Each fill of dummyObject builds a new dummy prefab.
        t["TrainingDummySpawner.dummyObject"] = _ => DummyPrefab(scene);
        t["TrainingDummySpawner.targetsToSpawn"] = _ => TrainingSpawnPositions.Length;
        // This entry is set before the spawner is filled below, and filling the spawner builds the
        // dummy, so the dummy gets minHP 500.
        t["DummyTarget.minHP"] = _ => 500;
        // Both objects are created below in any case; they start active only with standard game
        // logic and with neither the tutorial nor server-side logic running, and inactive
        // otherwise.
        if (DebugSettings.Asset.StandardGameLogicActive && !user.TutorialActive && !user.RunningServerSideLogic)
            scene.Shown.UnionWith(new[] { typeof(TrainingDummySpawner), typeof(PowerupManager) });
        scene.Controller<TrainingDummySpawner>();
        scene.Controller<PowerupManager>();

        // The tutorial's stages and dialogs.
        TutorialTable(scene, hud);
        // The tutorial controller is always created, but it starts active only when the user is in
        // the tutorial; its table is set just above, before it is filled.
        if (user.TutorialActive) scene.Shown.Add(typeof(TutorialController));
        scene.Controller<TutorialController>();
    }

    static void PlayerHUDTable(SceneFiller scene)
    {
        var t = scene.Table;
        // Local helpers: Active adds an active child through Shown, and H casts the owner to the
        // HUD.
        GameObject Active(Component c, string name, params Type[] components) => Shown(c, name, scene, components);
        PlayerHUD H(Component c) => (PlayerHUD)c;
        foreach (var name in new[] { "HealthBarPanel", "timerPanel", "AmmoDisplay", "InfoBarPanel", "leaveBattleButton", "leaveBattleTeamButton", "BoosterButtonsContainer",
                     "ActionButtonsContainer", "messagesContainer", "scoringMessagesContainer", "damageIndicatorContainer", "winnerAboveScoreboard" })
        {
            string field = name;
            // Each listed field gets an active child named after the field.
            t["PlayerHUD." + field] = c => Active(c, field);
        }
        // Three daily-mission Texts, each under its own DailyMission_i child.
        t["PlayerHUD.TextDailyMissions"] = c => SceneFiller.Many(3, i => (Text)SceneFiller.Part(SceneFiller.Child(SceneFiller.Child(c.gameObject, "DailyMission_" + i), "Text"), typeof(Text)));
        foreach (var name in new[] { "imageWinnerAvatar", "imageWinnerAboveAvatar" })
            t["PlayerHUD." + name] = c => { var go = SceneFiller.Child(c.gameObject, "WinnerAvatar"); go.AddComponent<UIEffectsController>(); return go.AddComponent<Image>(); };
        foreach (var name in new[] { "buttonReplay", "buttonFinish", "scoreboardButton", "ThermalVisionButton", "AdrenalineButton", "OneShotKillButton", "TrackerButton" })
        {
            string field = name;
            // Each button gets an Image and a Text child, as Control builds it.
            t["PlayerHUD." + field] = c => Control<Button>(c, field);
        }
        t["PlayerHUD.RespawnPanel"] = c => scene.Panel(c, "RespawnPanel", typeof(RespawnForDiamonds));
        // Reads the RespawnPanel field, so that field must already be set when this entry runs.
        t["PlayerHUD.RespawnForDiamondsComponent"] = c => H(c).RespawnPanel.GetComponent<RespawnForDiamonds>();
        t["PlayerHUD.LoadingPanel"] = c => scene.Panel(c, "LoadingPanel", typeof(LoadingScreenMapInfo));
        t["PlayerHUD.panelConfirmation"] = c => scene.Panel(c, "ConfirmationDialog", typeof(ConfirmationDialog)).GetComponent<ConfirmationDialog>();
        t["PlayerHUD.panelConnectionLost"] = c => scene.Panel(c, "PanelConnectionLost");
        foreach (var name in new[] { "connectionLost", "reconnectAttempt", "connectionProblems" })
        {
            string field = name;
            // Reads the private panelConnectionLost field, so that panel must already be set; each
            // message becomes a hidden panel inside it, passed through WithText.
            t["PlayerHUD." + field] = c => WithText(scene.Panel(Private<GameObject>(c, "panelConnectionLost").transform, field));
        }
        // scoreboardPanel and teamScoreboardPanel have no table entry, so the filler makes each of
        // them an inactive child; these entry containers go inside them.
        t["PlayerHUD.scoreboardEntriesContainer"] = c => Active(H(c).scoreboardPanel.transform, "Entries");
        t["PlayerHUD.redTeamScoreboardEntriesContainer"] = c => Active(H(c).teamScoreboardPanel.transform, "RedEntries");
        t["PlayerHUD.blueTeamScoreboardEntriesContainer"] = c => Active(H(c).teamScoreboardPanel.transform, "BlueEntries");
        foreach (var name in new[] { "deathmatchScoreboardContainer", "teamScoreboardContainer" })
        {
            string field = name;
            t["PlayerHUD." + field] = c =>
            {
                var go = Active(c, field);
                // A scale tween with id "scale" that goes to scale 1 over 0.5 s. It does not play
                // by itself, and when it ends it calls the HUD's OnScoreboardTweenComplete.
                var scale = go.AddComponent<DOTweenAnimation>();
                scale.id = "scale";
                scale.animationType = DOTweenAnimationType.Scale;
                scale.endValueV3 = Vector3.one;
                scale.duration = 0.5f;
                scale.autoPlay = false;
                scale.onComplete.AddListener(H(c).OnScoreboardTweenComplete);
                return go;
            };
        }
        foreach (var name in new[] { "TeamAlphaScoreboard", "TeamBravoScoreboard" })
        {
            string field = name;
            // A table value is set as it is and not filled further, so every display part needed
            // is built here; each goes under teamScoreboardPanel.
            t["PlayerHUD." + field] = c => new PlayerHUD.TeamScoreboardDisplay
            {
                LeaderMarker = SceneFiller.Child(H(c).teamScoreboardPanel, field + "Leader"),
                TextTotalScore = (Text)SceneFiller.Part(SceneFiller.Child(H(c).teamScoreboardPanel, field + "Total"), typeof(Text)),
                ScoreboardEntriesContainer = Active(H(c).teamScoreboardPanel.transform, field + "Entries"),
                Stroke = new Sprite { name = field + "Stroke" },
            };
        }
        t["PlayerHUD.ReloadingMinigameObject"] = c => scene.Panel(c, "ReloadingMinigame", typeof(ReloadingMinigame)).GetComponent<ReloadingMinigame>();
        // The quarter-circle zoom slider sits at the lower right, its handle up and left of its centre.
        t["PlayerHUD.radialZoomSliderObject"] = c =>
        {
            // The raycaster lets pointer input reach the HUD's UI, including the zoom slider.
            c.gameObject.AddComponent<GraphicRaycaster>();
            var slider = SceneFiller.Child(c.gameObject, "RadialZoomSlider");
            // Puts the slider's centre at (900, 100), where tests aim through RadialSliderCentre.
            slider.transform.localPosition = RadialSliderCentre;
            // Add registers this slider as the scene's RadialScopeSlider, so later
            // Controller<RadialScopeSlider> calls return it.
            scene.Add(slider, typeof(RadialScopeSlider));
            return slider;
        };
        t["RadialScopeSlider.sliderHandleContainer"] = c => SceneFiller.Child(c.gameObject, "HandleContainer");
        t["RadialScopeSlider.sliderHandle"] = c =>
        {
            // Needs sliderHandleContainer already filled; the 40 × 40 handle starts 60 px left of
            // and 60 px above the centre.
            var handle = SceneFiller.Child(((RadialScopeSlider)c).sliderHandleContainer, "Handle");
            ((RectTransform)handle.transform).sizeDelta = new Vector2(40f, 40f);
            handle.transform.localPosition = new Vector3(-60f, 60f, 0f);
            return handle;
        };
        // Finds the slider under the HUD, inactive ones included.
        t["PlayerHUD.zoomSlider"] = c => H(c).GetComponentInChildren<RadialScopeSlider>(true);
        t["PlayerHUD.enemyDataDisplay"] = c => Active(c, "EnemyDataDisplay", typeof(OptimizedVisibility), typeof(EnemyDataDisplay));
        t["PlayerHUD.gunGraphicsCrosshair"] = c => Active(c, "GunGraphicsCrosshair", typeof(OptimizedVisibility));
        t["PlayerHUD.gunGraphicsZooming"] = c => Active(c, "GunGraphicsZooming", typeof(OptimizedVisibility));
        // Needs gunGraphicsZooming already set; the scope display goes inside it.
        t["PlayerHUD.GunScopeDisplayContainer"] = c => Active(H(c).gunGraphicsZooming.transform, "ScopeDisplay");
        // Each fill builds a new message prefab.
        t["PlayerHUD.messagePrefab"] = _ => Blank("Message", typeof(RectTransform), typeof(Text));
        t["PlayerHUD.ThermoController"] = _ => scene.Controller<ThermoVisionController>();
        t["PlayerHUD.MessageDisplay"] = c => Active(c, "KillFeed", typeof(MessageDisplay)).GetComponent<MessageDisplay>();
        t["MessageDisplay.MessagesContainer"] = c => Active(c, "Messages");
        // These entries find the HUD by walking up from the owner, so they work only for objects
        // that sit under the HUD object.
        t["RadialScopeSlider.playerHUD"] = c => c.GetComponentInParent<PlayerHUD>();
        t["ActionButton_Reload.playerHUD"] = c => c.GetComponentInParent<PlayerHUD>();
        t["ReloadingMinigame.playerHUD"] = c => c.GetComponentInParent<PlayerHUD>();
        t["RespawnForDiamonds.RespawnButton"] = c => Control<Button>(c, "RespawnButton");
    }

    /// <summary>A pooled enemy: model meshes, hit zones on the body and head (Hit_Body, Suffix 0 and 1), gun holder and aim points.</summary>
    static GameObject BotPrefab(SceneFiller scene)
    {
        var t = scene.Table;
        // The enemy root carries the damage, movement, animation, sound and AI components that the
        // fields below use.
        var bot = new GameObject("BotNewModel", typeof(DamageManager), typeof(CharacterController), typeof(Animator), typeof(AudioSource), typeof(EnemyAdvanced));
        var controller = bot.GetComponent<CharacterController>();
        // Same capsule centre as the player's, so the bot's feet are at y = 0.
        controller.center = new Vector3(0f, 1f, 0f);
        var model = Node("Model", bot, Vector3.zero);
        var enemy = bot.GetComponent<EnemyAdvanced>();
        // Mesh heights: helmet 1.85, head 1.7, body and arms 1.1, legs 0.45.
        enemy.MeshHelmet = Node("Helmet", model, new Vector3(0f, 1.85f, 0f), typeof(MeshRenderer), typeof(MeshFilter)).GetComponent<MeshRenderer>();
        enemy.MeshHead = Node("Head", model, new Vector3(0f, 1.7f, 0f), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        enemy.MeshBody = Node("Body", model, new Vector3(0f, 1.1f, 0f), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        enemy.MeshArms = Node("Arms", model, new Vector3(0f, 1.1f, 0f), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        enemy.MeshLegs = Node("Legs", model, new Vector3(0f, 0.45f, 0f), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        // The body mesh is the renderer used for spotting.
        enemy.RendererToSpot = enemy.MeshBody;
        // The body zone keeps Hit_Body's own Suffix; the head and legs set theirs below.
        var body = Node("Hit_Body", bot, new Vector3(0f, 1.1f, 0f), typeof(Rigidbody), typeof(Hit_Body));
        enemy.ribcageCollider = Box<BoxCollider>(body, Vector3.zero, new Vector3(0.5f, 0.8f, 0.3f));
        // The head zone sits at eye height, so a level shot from the player's camera, 1.7 units
        // above the ground, meets it at y = 1.7.
        var head = Node("Hit_Head", bot, new Vector3(0f, EyeHeight, 0f), typeof(Rigidbody), typeof(Hit_Body));
        Box<BoxCollider>(head, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        head.GetComponent<Hit_Body>().Suffix = 1;
        var legs = Node("Hit_Legs", bot, new Vector3(0f, 0.45f, 0f), typeof(Rigidbody), typeof(Hit_Body));
        Box<BoxCollider>(legs, Vector3.zero, new Vector3(0.4f, 0.7f, 0.3f));
        // The legs also use Hit_Body, told apart by Suffix 4.
        legs.GetComponent<Hit_Body>().Suffix = 4;
        enemy.HeadCollider = head;
        var aim = Node("AutoAim", bot, Vector3.zero);
        // The auto-aim box is centred 1 unit up and is 2 units tall, so it covers y = 0 to 2 and
        // is 0.8 wide.
        enemy.AutoAimCollider = Box<BoxCollider>(aim, new Vector3(0f, 1f, 0f), new Vector3(0.8f, 2f, 0.8f));
        enemy.GunContainer = Node("GunContainer", bot, new Vector3(0.3f, 1.3f, 0.3f), typeof(Rigidbody));
        // The muzzle is 0.8 ahead of the gun holder, and enemy bullets spawn there.
        enemy.MuzzlePoint = Node("MuzzlePoint", enemy.GunContainer, new Vector3(0f, 0f, 0.8f)).transform;
        enemy.spawnPoint_EnemyBullet = enemy.MuzzlePoint;
        // The tracker mark floats 2.1 up and starts hidden.
        enemy.TrackerMarkObject = Node("TrackerMark", bot, new Vector3(0f, 2.1f, 0f));
        enemy.TrackerMarkObject.SetActive(false);
        enemy.animator = bot.GetComponent<Animator>();
        enemy.Audio = bot.GetComponent<AudioSource>();
        enemy.Projectile = Asset(scene, new GameObject("EnemyProjectile", typeof(Rigidbody), typeof(EnemyBullet)));
        // These fields are non-public, so they are set through reflection.
        SetPrivate(enemy, "spottedParticlePosition", Node("SpottedPosition", bot, new Vector3(0f, 2.2f, 0f)));
        SetPrivate(enemy, "modelObject", model);
        // These fields stay null in every later fill; otherwise the filler would make objects for
        // them, and a field of a game script type would get the scene's shared instance.
        foreach (var field in new[] { "EnemyAdvanced.Target", "EnemyAdvanced.CurrentTargetBot", "EnemyAdvanced.CurrentGun", "Hit_Body.damageManage", "Hit_Body.enemy", "Hit_Head.damageManage", "Hit_Box.damageManage", "EnemyBulletDummy.shooter" })
            scene.Table[field] = _ => null;
        // Filling keeps the fields set above, because the filler skips any UnityEngine.Object
        // field that is already set unless a table entry names it.
        return Asset(scene, bot);
    }

    static GameObject PowerupPrefab(SceneFiller scene, string name, PowerupType type)
    {
        var go = new GameObject(name, typeof(Powerup));
        Box<BoxCollider>(go, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
        var powerup = go.GetComponent<Powerup>();
        powerup.type = type;
        // The particle is named by its pool item, which PoolItems registers as a blank prefab.
        powerup.DestroyedParticlePrefab = "Powerup_Destroyed";
        // Set before Asset on each call, so each powerup's spawnPosition stays null.
        scene.Table["Powerup.spawnPosition"] = _ => null;
        return Asset(scene, go);
    }

    static GameObject DummyPrefab(SceneFiller scene)
    {
        var go = new GameObject("TrainingDummy", typeof(DamageManager), typeof(DummyTarget));
        // The hit box is centred at eye height with a size of 0.6 × 1.2 × 0.3, so it spans y = 1.1
        // to 2.3.
        var zone = Node("Hit_Box", go, new Vector3(0f, EyeHeight, 0f), typeof(Hit_Box));
        Box<BoxCollider>(zone, Vector3.zero, new Vector3(0.6f, 1.2f, 0.3f));
        // The HP text floats 2.5 up.
        go.GetComponent<DummyTarget>().HPDisplay = Node("HP", go, new Vector3(0f, 2.5f, 0f), typeof(Text)).GetComponent<Text>();
        return Asset(scene, go);
    }

    /// <summary>The items the scene's Pooly component lists.</summary>
    static void PoolItems(SceneFiller scene, GameObject bot)
    {
        // The pool name matches the prefab name, "BotNewModel".
        Pooly.RegisterItem("BotNewModel", bot);
        // The index doubles as the PowerupType, so the pool names and types line up with
        // OnlineGameManager.PowerupPrefabs.
        for (int i = 0; i < PowerupItems.Length; i++) Pooly.RegisterItem(PowerupItems[i], PowerupPrefab(scene, PowerupItems[i], (PowerupType)i));
        foreach (var name in new[] { "ScoreboardEntry", "ScoreboardEntry_Killer", "TeamScoreboardEntry", "TeamScoreboardEntry_Killer" })
            Pooly.RegisterItem(name, Asset(scene, new GameObject(name, typeof(RectTransform), typeof(ScoreboardEntry))));
        Pooly.RegisterItem("ScoringMessageObject", Blank("ScoringMessageObject", typeof(RectTransform), typeof(Text)));
        Pooly.RegisterItem("ComplexMessage_Icon", Blank("ComplexMessage_Icon", typeof(RectTransform), typeof(Image)));
        var kill = new GameObject("IngameMessage_PlayerKilled", typeof(RectTransform), typeof(IngameMessageEntry), typeof(MessagePlayerKilledDisplay));
        var killer = Node("Killer", kill, Vector3.zero, typeof(RectTransform), typeof(MessagePlayerInfoDisplay));
        var victim = Node("Victim", kill, Vector3.zero, typeof(RectTransform), typeof(MessagePlayerInfoDisplay));
        // The killer and victim displays are wired into private fields through reflection.
        foreach (var (field, display) in new[] { ("killerDisplay", killer), ("victimDisplay", victim) })
            SetPrivate(kill.GetComponent<MessagePlayerKilledDisplay>(), field, display.GetComponent<MessagePlayerInfoDisplay>());
        Pooly.RegisterItem("IngameMessage_PlayerKilled", Asset(scene, kill));
        Pooly.RegisterItem("Enemy_Bullet", Asset(scene, new GameObject("Enemy_Bullet", typeof(Rigidbody), typeof(TrailRenderer), typeof(EnemyBullet))));
        Pooly.RegisterItem("Enemy_Bullet_Dummy", Asset(scene, new GameObject("Enemy_Bullet_Dummy", typeof(Rigidbody), typeof(TrailRenderer), typeof(EnemyBulletDummy))));
        // Effects are blank prefabs with no components added.
        foreach (var name in new[] { "SpottedParticle", "BulletHitGround", "Powerup_Destroyed" }) Pooly.RegisterItem(name, Blank(name));
        Pooly.RegisterItem("targetting dummy", Blank("targetting dummy"));
    }

    static void TutorialTable(SceneFiller scene, PlayerHUD hud)
    {
        var t = scene.Table;
        // The zoom and shoot buttons are made inside the action buttons when the tutorial
        // controller is filled; the next three entries reuse the HUD's buttons, so the HUD must
        // already be filled.
        t["TutorialController.buttonZoom"] = c => Control<Button>(hud.ActionButtonsContainer.transform, "ZoomButton");
        t["TutorialController.buttonShoot"] = c => Control<Button>(hud.ActionButtonsContainer.transform, "ShootButton");
        t["TutorialController.buttonAdrenaline"] = _ => hud.AdrenalineButton;
        t["TutorialController.buttonOneshot"] = _ => hud.OneShotKillButton;
        t["TutorialController.buttonTracker"] = _ => hud.TrackerButton;
        t["TutorialController.tutorialMessageDialog"] = c =>
        {
            // A hidden dialog under the HUD, with its own close button.
            var dialog = scene.Panel(hud, "TutorialMessageDialog", typeof(SimpleMessageDialog));
            Control<Button>(dialog.transform, "CloseButton");
            return dialog.GetComponent<SimpleMessageDialog>();
        };
        // New points, not the enemy spawn points above: the first at z = 30 like enemy point 0,
        // the second at z = 45. Their SpawnPoint is added bare, so its flags keep their defaults.
        t["TutorialController.firstEnemySpawnPoint"] = _ => Node("TutorialSpawn_1", null, EnemySpawnPositions[0], typeof(SpawnPoint));
        t["TutorialController.secondEnemySpawnPoint"] = _ => Node("TutorialSpawn_2", null, new Vector3(0f, 0f, 45f), typeof(SpawnPoint));
    }
}
