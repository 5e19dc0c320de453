using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Enters a battle as the game does: the main menu gets the server's gameRoomStarted push, joins the room and loads the map.</summary>
public static class Battle
{
    public const int LocalId = 1, EnemyId = 2, AllyId = 3;

    /// <summary>A player's stats as the server sends them (newPlayerStats, setPlayerStats).</summary>
    public static string Stats(int id, int userId, string name, int team = 0)
    {
        return "{\"id\":" + id + ",\"userId\":" + userId + ",\"isBot\":false,\"botNameId\":0,\"team\":" + team + ",\"name\":\"" + name + "\",\"squadName\":\"\"," +
               "\"rank\":1,\"avatar\":1,\"maxHealth\":100,\"score\":0,\"kills\":0,\"deaths\":0,\"vengeanceTargetId\":-1,\"face\":1,\"head\":1," +
               "\"body\":1,\"arms\":1,\"legs\":1,\"weapon\":1,\"weaponLevel\":1,\"helmetLevel\":1,\"charmId\":-1,\"camouflageId\":-1,\"bulletsId\":-1}";
    }

    /// <summary>A player on the map as updateMapPlayers sends it.</summary>
    public static string OnMap(int id, int health, int spawnId = 0)
    {
        return "{\"id\":" + id + ",\"health\":" + health + ",\"maxHealth\":100,\"spawnId\":" + spawnId + ",\"isBot\":false,\"pose\":0,\"camouflage\":0}";
    }

    /// <summary>The host's start with some of the profile's values (getProfileInfo) changed, run until the condition holds.</summary>
    public static StandInServer StartWithProfile(string changes, System.Func<bool> until)
    {
        var server = TestGame.Server();
        server.Reply("getProfileInfo", Profile(changes));
        Google.GoogleSignIn.StandInAccount = GameHost.Account;
        SceneManager.LoadScene(GameHost.FirstScene);
        if (!Engine.RunUntil(until, 60)) throw new System.Exception("The start stopped in scene " + SceneManager.GetActiveScene().name);
        Engine.RunFrames(3);
        return server;
    }

    public static StandInServer Enter(Constants.GameType gameType = Constants.GameType.Deathmatch, string profile = null)
    {
        var server = profile == null ? TestGame.StartToMainMenu()
            : StartWithProfile(profile, () => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null);
        server.Push("gameRoomStarted", TestGame.Json("{\"openRoom\":\"room_1\",\"gameType\":" + (int)gameType + ",\"map\":0}"));
        if (!Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Village" && server.LastRequest("playerEnter") != null, 10))
            throw new System.Exception("The battle did not start; scene " + SceneManager.GetActiveScene().name);
        return server;
    }

    /// <summary>The pushes that start the round: the local player and one enemy (or an ally in a team game) on the map.</summary>
    public static StandInServer Ready(StandInServer server, bool team = false)
    {
        int userId = SmartFoxConnection.LoggedInUser.UserId;
        string others = team
            ? Stats(EnemyId, 2002, "Enemy", 2) + "," + Stats(AllyId, 2003, "Ally", 1)
            : Stats(EnemyId, 2002, "Enemy");
        server.Push("setPlayerStats", TestGame.Json("{\"stats\":[" + Stats(LocalId, userId, "Sniper", team ? 1 : 0) + "," + others + "]}"));
        server.Push("updateMapPlayers", TestGame.Json("{\"players\":[" + OnMap(LocalId, 100) + "," + OnMap(EnemyId, 100) + (team ? "," + OnMap(AllyId, 100) : "") + "]}"));
        server.Push("gameReady", TestGame.Json("{}"));
        server.Push("updateTimer", TestGame.Json("{\"timeLeft\":125000}"));
        Engine.RunFrames(3);
        return server;
    }

    public static StandInServer Start(Constants.GameType gameType = Constants.GameType.Deathmatch, string profile = null)
    {
        return Ready(Enter(gameType, profile), gameType == Constants.GameType.TeamBattle);
    }

    /// <summary>The host's getProfileInfo reply with some values changed.</summary>
    public static Sfs2X.Entities.Data.ISFSObject Profile(string changes)
    {
        var profile = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(GameHost.DataFile))["replies"]["getProfileInfo"].AsObject();
        foreach (var change in System.Text.Json.Nodes.JsonNode.Parse("{" + changes + "}").AsObject().ToList())
            profile[change.Key] = change.Value?.DeepClone();
        return TestGame.Json(profile.ToJsonString());
    }

    public const string BattleStats = "{\"battleStats\":{\"score\":40,\"experience\":120,\"money\":300,\"rubies\":1,\"energy\":0,\"shots\":4," +
        "\"shotsHits\":3,\"kills\":2,\"killsHeadshots\":1,\"deaths\":0,\"victory\":true,\"avengerCount\":0,\"longestKillStreak\":2}}";

    public static int BoostersSent(StandInServer server, BoosterType type)
    {
        return server.Requests.Count(r => r.Command == "useBooster" && r.Params.GetInt("boosterType") == (int)type);
    }

    public static EnemyAdvanced Enemy(int id = EnemyId) { return OnlineGameManager.Instance.OtherPlayers[id]; }

    /// <summary>Drags a finger across the screen by as much as turns the view onto the point, as the player aims.</summary>
    public static void AimAt(Vector3 point)
    {
        var fps = TestGame.Scene<FPSController>();
        Vector3 eye = fps.FPSCamera.transform.position, to = point - eye;
        float yaw = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
        float pitch = -Mathf.Atan2(to.y, (float)System.Math.Sqrt(to.x * to.x + to.z * to.z)) * Mathf.Rad2Deg;
        Vector3 now = fps.FPSmain.transform.localEulerAngles;
        float turn = (yaw - now.y + 540f) % 360f - 180f, tilt = pitch - (now.x > 180f ? now.x - 360f : now.x);
        Input.touches = new[] { new Touch { fingerId = 5, position = new Vector2(400f, 300f), deltaPosition = new Vector2(turn / fps.sensitivityX, -tilt / fps.sensitivityY), phase = TouchPhase.Moved } };
        Engine.RunFrame();
        Input.touches = null;
        Engine.RunFrame();
    }

    /// <summary>Shown as the HUD shows it: OptimizedVisibility moves hidden elements off screen.</summary>
    public static bool OnScreen(GameObject go) { return go.activeInHierarchy && go.transform.localPosition.x < 6000f; }
}

public class BattleTests : EngineTest
{
    // J45: the map scene sends playerEnter; the server's pushes bring the players, the enemy model, the start and the clock.
    [Fact]
    public void EnteringABattleSendsPlayerEnterAndThePushesShowTheEnemyAndTheClock()
    {
        var server = Battle.Enter();
        var hud = PlayerHUD.Instance;
        Assert.Equal("room_1", server.LastRequest("playerEnter").RoomName);
        Assert.Equal("room_1", server.LastRequest(StandInServer.JoinRoom).RoomName);

        Battle.Ready(server);

        Assert.Equal(Battle.LocalId, SmartFoxConnection.LoggedInUser.CurrentGamePlayerId);
        Assert.Equal(2, OnlineGameManager.Instance.Players.Count);
        var enemy = Battle.Enemy();
        Assert.True(enemy.gameObject.activeInHierarchy);
        Assert.StartsWith("BotNewModel", enemy.name);
        Assert.Equal(Scenes.EnemySpawnPositions[0], enemy.transform.position);
        Assert.Equal(100, enemy.GetComponent<DamageManager>().hp);
        Assert.False(hud.panelWaitingForOtherPlayers.activeSelf);
        Assert.Equal("2:05", hud.RoundTimerText.text);
    }

    // J45: a map scene loaded while the client is not in the game room goes back to the main menu without playerEnter.
    [Fact]
    public void AMapOutsideTheGameRoomReturnsToTheMainMenu()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.LoggedInUser.CurrentGameRoomName = "room_1";
        SmartFoxConnection.LoggedInUser.RunningServerSideLogic = true;
        TestGame.Load("Village");
        Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 5);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Null(server.LastRequest("playerEnter"));
    }

    // J46: the zoom button brings up the scope; dragging the radial slider to its end zooms fully and labels it.
    [Fact]
    public void ZoomShowsTheScopeAndTheRadialSliderSetsTheZoomFactor()
    {
        Battle.Start();
        var hud = PlayerHUD.Instance;
        var gun = TestGame.Scene<GunMecanim>();
        Assert.Equal(1, hud.GunScopeDisplayContainer.transform.childCount);

        hud.OnActionButtonZoom();
        Engine.RunFrame();
        Assert.True(gun.Zooming);
        Assert.True(Battle.OnScreen(hud.gunGraphicsZooming));
        Assert.False(Battle.OnScreen(hud.gunGraphicsCrosshair));
        Assert.True(TestGame.Scene<VignetteCustom>().enabled);
        Assert.Contains("ingame_zoom_in", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);

        // A finger on the handle, then dragged to straight above the slider's centre: the end of the quarter circle.
        var centre = Scenes.RadialSliderCentre;
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(centre.x - 60f, centre.y + 60f), phase = TouchPhase.Began } };
        Engine.RunFrame();
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(centre.x, centre.y + 80f), phase = TouchPhase.Moved } };
        Engine.RunFrame();
        Input.touches = null;
        Assert.Equal(1f, hud.zoomSlider.value, 3);
        Assert.Equal("4x", hud.textZoomFactor.text);
        Engine.RunFor(3f);
        Assert.InRange(gun.NormalCamera.fieldOfView, 15f, 20f);

        hud.OnActionButtonZoom();
        Engine.RunFrame();
        Assert.False(gun.Zooming);
        Assert.True(Battle.OnScreen(hud.gunGraphicsCrosshair));
    }

    // J47: the fire button sends playerFire; the bullet hits the enemy's head zone and sends playerHitEnemy; the server's
    // pushes hurt and kill the enemy, with "+N" popups, the kill feed and the enemy panel cleared.
    [Fact]
    public void ShootingAnEnemyReportsTheHitAndThePushesHurtAndKillIt()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        var enemy = Battle.Enemy();
        var panel = hud.enemyDataDisplay.GetComponent<EnemyDataDisplay>();
        Assert.True(Battle.OnScreen(hud.enemyDataDisplay));
        Assert.Equal("Enemy", panel.enemyName.text);

        hud.OnActionButtonShoot();
        Assert.NotNull(server.LastRequest("playerFire"));
        Assert.True(Engine.RunUntil(() => server.LastRequest("playerHitEnemy") != null, 2));
        var hit = server.LastRequest("playerHitEnemy").Params;
        Assert.Equal(Battle.EnemyId, hit.GetInt("enemyId"));
        Assert.Equal(1, hit.GetInt("enemyPart"));
        Assert.False(hit.GetBool("oneShot"));
        Assert.True(TestGame.Scene<AS_ActionCamera>().InAction);

        server.Push("takeDamage", TestGame.Json("{\"sourceId\":1,\"targetId\":2,\"targetHealth\":40,\"bodyPart\":1}"));
        server.Push("headshot", TestGame.Json("{\"sourceId\":1}"));
        Engine.RunFrame();
        Assert.Equal(40, enemy.GetComponent<DamageManager>().hp);
        Assert.True(enemy.animator.GetBool("DamageHead"));
        Assert.Equal("+2 Ingame/scoring_headshot", GameObject.Find("ScoringMessageText").GetComponent<UnityEngine.UI.Text>().text);

        server.Push("playerKilled", TestGame.Json("{\"sourceId\":1,\"targetId\":2}"));
        Engine.RunFor(1.5f);
        Assert.False(enemy.enabled);
        Assert.True(enemy.GetComponent<DamageManager>().IsDead());
        // The kill's 20 with the equipped charm's 5% score bonus.
        Assert.Equal("+21 Ingame/scoring_kill", GameObject.Find("ScoringMessageText").GetComponent<UnityEngine.UI.Text>().text);
        var notice = hud.MessageDisplay.MessagesContainer.GetComponentInChildren<MessagePlayerKilledDisplay>();
        Assert.Equal(new[] { "Sniper", "Enemy" }, notice.GetComponentsInChildren<MessagePlayerInfoDisplay>().Select(p => p.TextName.text));
        Assert.False(Battle.OnScreen(hud.enemyDataDisplay));
        Assert.Contains("ingame_kill_enemy", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
    }

    // J47: a second tap while the bolt chambers the next round fires nothing.
    [Fact]
    public void TheRifleFiresAgainOnlyWhenTheBoltHasChambered()
    {
        var server = Battle.Enter();
        var hud = PlayerHUD.Instance;
        hud.OnActionButtonShoot();
        hud.OnActionButtonShoot();
        Assert.Single(server.Requests, r => r.Command == "playerFire");

        Engine.RunFor(1.2f);
        hud.OnActionButtonShoot();
        Assert.Equal(2, server.Requests.Count(r => r.Command == "playerFire"));
    }

    /// <summary>Fires until the rifle is empty and the reload mini-game comes up.</summary>
    static void EmptyTheRifle(PlayerHUD hud)
    {
        var gun = TestGame.Scene<GunMecanim>();
        for (int shot = 0; shot < 10 && !hud.ReloadingMinigameObject.gameObject.activeSelf; shot++)
        {
            hud.OnActionButtonShoot();
            Engine.RunFrame();
            Engine.RunUntil(() => gun.gunState == 0 || hud.ReloadingMinigameObject.gameObject.activeSelf, 3);
        }
        Assert.True(hud.ReloadingMinigameObject.gameObject.activeSelf);
    }

    // J48: the empty rifle starts the reload mini-game; pressing reload in the safe zone wins a bonus round.
    [Fact]
    public void AReloadInTheSafeZoneAddsABonusRound()
    {
        Battle.Enter();
        var hud = PlayerHUD.Instance;
        var gun = TestGame.Scene<GunMecanim>();
        EmptyTheRifle(hud);
        Assert.Equal(0, gun.Clip);

        Engine.RunFor(0.3f);
        TestGame.Scene<ActionButton_Reload>().OnPointerDown(null);
        Assert.False(hud.ReloadingMinigameObject.gameObject.activeSelf);
        gun.animator.Play(gun.ReloadPose, 0, 0.96f);   // the reload animation reaches its end
        Engine.RunFrame();

        Assert.Equal(gun.ClipSize, gun.Clip);
        Assert.Equal("x " + (gun.ClipSize + 1), hud.AmmoTextZooming.text);
    }

    // J46: the scope cannot be raised while the rifle reloads.
    [Fact]
    public void TheZoomButtonDoesNothingWhileReloading()
    {
        Battle.Enter();
        var hud = PlayerHUD.Instance;
        EmptyTheRifle(hud);

        hud.OnActionButtonZoom();
        Engine.RunFrame();
        Assert.False(TestGame.Scene<GunMecanim>().Zooming);
        Assert.True(Battle.OnScreen(hud.gunGraphicsCrosshair));
    }

    // J48: pressing reload outside the safe zone fails: the plain clip, no bonus.
    [Fact]
    public void AReloadOutsideTheSafeZoneFails()
    {
        Battle.Enter();
        var hud = PlayerHUD.Instance;
        var gun = TestGame.Scene<GunMecanim>();
        EmptyTheRifle(hud);

        TestGame.Scene<ActionButton_Reload>().OnPointerDown(null);
        Assert.False(hud.ReloadingMinigameObject.gameObject.activeSelf);
        gun.animator.Play(gun.ReloadPose, 0, 0.96f);
        Engine.RunFrame();

        Assert.Equal(gun.ClipSize - 1, gun.Clip);
        Assert.Equal("x " + gun.ClipSize, hud.AmmoTextZooming.text);
    }

    // J49: adrenaline spends a charge (useBooster) and turns the health bar orange; a quick second tap sets it to auto,
    // and low health from a hit then uses the next charge by itself.
    [Fact]
    public void AdrenalineIsUsedByTapAndThenAutomaticallyAtLowHealth()
    {
        var server = Battle.Start(profile: "\"boosterAdrenaline\":3");
        var hud = PlayerHUD.Instance;

        hud.OnAbilityAdrenaline();
        Engine.RunFrame();
        Assert.Equal(1, Battle.BoostersSent(server, BoosterType.Adrenaline));
        Assert.Equal("2", hud.ChargesAdrenalineText.text);
        Assert.Equal(new Color(1f, 0.35f, 0f), hud.HealthBar.color);

        hud.OnAbilityAdrenaline();
        Engine.RunFrame();
        Assert.True(AbilitiesManager.Instance.AdrenalineAuto);
        Assert.Equal(new Color(0.5f, 0.35f, 0.1f), hud.AdrenalineIcon.color);
        Assert.Equal(1, Battle.BoostersSent(server, BoosterType.Adrenaline));

        server.Push("takeDamage", TestGame.Json("{\"sourceId\":2,\"targetId\":1,\"targetHealth\":20,\"bodyPart\":0}"));
        Engine.RunFrame();
        Assert.Equal(2, Battle.BoostersSent(server, BoosterType.Adrenaline));
        Assert.Equal("1", hud.ChargesAdrenalineText.text);
    }

    // J49: the tracker marks the enemies for its 15 seconds; with no charge left a tap sends nothing more and the
    // button stays off.
    [Fact]
    public void TheTrackerMarksEnemiesAndTheLastChargeCannotBeSpentTwice()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;

        hud.OnAbilityTracker();
        Engine.RunFrame();
        Assert.Equal(1, Battle.BoostersSent(server, BoosterType.Tracker));
        Assert.True(Battle.Enemy().TrackerMarkObject.activeSelf);
        Assert.Equal("15", hud.TrackerTimerText.text);
        Assert.False(hud.TrackerButton.interactable);

        Engine.RunFor(15.5f);
        Assert.False(Battle.Enemy().TrackerMarkObject.activeSelf);
        Assert.False(hud.TrackerTimerText.gameObject.activeSelf);
        hud.OnAbilityTracker();
        Assert.Equal(1, Battle.BoostersSent(server, BoosterType.Tracker));
        Assert.Equal("0", hud.ChargesTrackerText.text);
    }

    // J50: the thermal button asks the server (toggleThermalVision); its thermalVision push turns the view on, shows the
    // enemy in thermal colours and runs the battery down; a tap while it switches is ignored; the server's "off" (battery
    // empty) turns it off and disables the button.
    [Fact]
    public void ThermalVisionGoesOnByTheServersPushAndOffWhenTheBatteryIsEmpty()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        var thermal = ThermoVisionController.Instance;
        var enemy = Battle.Enemy();
        var battery = hud.ThermalVisionButton.GetComponentInChildren<UnityEngine.UI.Text>();
        Assert.Equal("60", battery.text);

        hud.OnThermalVision();
        Assert.Single(server.Requests, r => r.Command == "toggleThermalVision");
        server.Push("thermalVision", TestGame.Json("{\"isOn\":true}"));
        Engine.RunFrame();
        Assert.True(thermal.isTVEnabled);
        Assert.Same(enemy.ThermalVisionHuman, enemy.MeshBody.material);
        Assert.Equal(new Color(0f, 0.5f, 0f), hud.ThermalVisionButton.GetComponent<UnityEngine.UI.Image>().color);
        hud.OnThermalVision();
        Assert.Single(server.Requests, r => r.Command == "toggleThermalVision");

        Engine.RunFor(2.5f);
        Assert.Equal("58", battery.text);
        server.Push("thermalVision", TestGame.Json("{\"isOn\":false}"));
        Engine.RunFrame();
        Assert.False(thermal.isTVEnabled);
        Assert.NotSame(enemy.ThermalVisionHuman, enemy.MeshBody.material);
        Assert.Equal("0", battery.text);
        Assert.False(hud.ThermalVisionButton.interactable);
    }

    static string[] Rows(GameObject container, System.Func<ScoreboardEntry, UnityEngine.UI.Text> text)
    {
        return container.GetComponentsInChildren<ScoreboardEntry>().Select(e => text(e).text).ToArray();
    }

    // J51: the scoreboard button shows every player by score, the local player highlighted, over hidden action buttons,
    // re-sorted when the scores change; a second tap closes it.
    [Fact]
    public void TheScoreboardListsPlayersByScoreAndClosesAgain()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        server.Push("updatePlayerStats", TestGame.Json("{\"stats\":[{\"id\":1,\"score\":30,\"kills\":1,\"deaths\":2,\"vengeanceTargetId\":-1}," +
                                                       "{\"id\":2,\"score\":50,\"kills\":2,\"deaths\":1,\"vengeanceTargetId\":-1}]}"));
        Engine.RunFrame();

        hud.ToggleScoreboard();
        Assert.True(hud.scoreboardPanel.activeSelf);
        Assert.False(hud.ActionButtonsContainer.activeSelf);
        Assert.Equal(new[] { "Enemy", "Sniper" }, Rows(hud.scoreboardEntriesContainer, e => e.playerName));
        Assert.Equal(new[] { "50", "30" }, Rows(hud.scoreboardEntriesContainer, e => e.score));
        var sniper = hud.scoreboardEntriesContainer.GetComponentsInChildren<ScoreboardEntry>()[1];
        Assert.Equal(new Color(1, 1, 0), sniper.playerName.color);
        server.Push("updatePlayerStats", TestGame.Json("{\"stats\":[{\"id\":1,\"score\":70,\"kills\":3,\"deaths\":2,\"vengeanceTargetId\":-1}]}"));
        Engine.RunFrame();
        Assert.Equal(new[] { "Sniper", "Enemy" }, Rows(hud.scoreboardEntriesContainer, e => e.playerName));

        hud.ToggleScoreboard();
        Assert.False(hud.scoreboardPanel.activeSelf);
        Assert.True(hud.ActionButtonsContainer.activeSelf);
    }

    // J51: in a team battle the scoreboard shows each team with its total and marks the leading team.
    [Fact]
    public void TheTeamScoreboardShowsBothTeamsAndTheLeader()
    {
        var server = Battle.Start(Constants.GameType.TeamBattle);
        var hud = PlayerHUD.Instance;
        server.Push("updatePlayerStats", TestGame.Json("{\"stats\":[{\"id\":1,\"score\":10,\"kills\":1,\"deaths\":0,\"vengeanceTargetId\":-1}," +
                                                       "{\"id\":2,\"score\":25,\"kills\":1,\"deaths\":0,\"vengeanceTargetId\":-1}," +
                                                       "{\"id\":3,\"score\":20,\"kills\":1,\"deaths\":0,\"vengeanceTargetId\":-1}]}"));
        Engine.RunFrame();

        hud.ToggleScoreboard();
        Assert.True(hud.teamScoreboardPanel.activeSelf);
        Assert.False(hud.scoreboardPanel.activeSelf);
        Assert.Equal(new[] { "Ally", "Sniper" }, Rows(hud.TeamAlphaScoreboard.ScoreboardEntriesContainer, e => e.playerName));
        Assert.Equal(new[] { "Enemy" }, Rows(hud.TeamBravoScoreboard.ScoreboardEntriesContainer, e => e.playerName));
        Assert.Equal("30", hud.TeamAlphaScoreboard.TextTotalScore.text);
        Assert.Equal("25", hud.TeamBravoScoreboard.TextTotalScore.text);
        Assert.True(hud.TeamAlphaScoreboard.LeaderMarker.activeSelf);
        Assert.False(hud.TeamBravoScoreboard.LeaderMarker.activeSelf);
    }

    // J52: a hit shows the damage indicator and the lower health; the kill opens the death panel with the scoreboard
    // (the killer's row marked); paying diamonds sends respawn and the server's respawn brings the player back.
    [Fact]
    public void GettingKilledShowsTheDeathPanelAndPayingDiamondsRespawns()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        server.Push("takeDamage", TestGame.Json("{\"sourceId\":2,\"targetId\":1,\"targetHealth\":40,\"bodyPart\":0}"));
        Engine.RunFrames(2);
        Assert.Equal(0.4f, hud.HealthBar.fillAmount, 3);
        Assert.Equal(1, hud.damageIndicatorContainer.transform.childCount);

        server.Push("playerKilled", TestGame.Json("{\"sourceId\":2,\"targetId\":1}"));
        Engine.RunFor(1.5f);
        Assert.True(hud.RespawnPanel.activeSelf);
        Assert.False(hud.HealthBarPanel.activeSelf);
        Assert.Equal("9", hud.RespawnTimerText.text);
        Assert.Equal("5", hud.RespawnForDiamondsComponent.RespawnCostText.text);
        Assert.True(hud.scoreboardPanel.activeSelf);
        Assert.Equal("Enemy", hud.scoreboardEntriesContainer.GetComponentsInChildren<ScoreboardEntry>().Single(e => e.name.StartsWith("ScoreboardEntry_Killer")).playerName.text);
        hud.ToggleScoreboard();
        Assert.True(hud.scoreboardPanel.activeSelf);

        hud.RespawnForDiamondsComponent.DoRespawn();
        Assert.NotNull(server.LastRequest("respawn"));
        Assert.Equal(45, SmartFoxConnection.LoggedInUser.Diamonds);
        Assert.True(hud.RespawnPanel.activeSelf);
        server.Push("respawn", TestGame.Json("{\"playerId\":1}"));
        Engine.RunFrames(2);
        Assert.False(hud.RespawnPanel.activeSelf);
        Assert.True(hud.HealthBarPanel.activeSelf);
        Assert.Equal(1f, hud.HealthBar.fillAmount);
    }

    // J52: with fewer diamonds than a respawn costs the button is off and a tap sends nothing.
    [Fact]
    public void RespawningNeedsEnoughDiamonds()
    {
        var server = Battle.Start(profile: "\"diamonds\":2");
        var hud = PlayerHUD.Instance;
        server.Push("playerKilled", TestGame.Json("{\"sourceId\":2,\"targetId\":1}"));
        Engine.RunFrame();

        Assert.False(hud.RespawnForDiamondsComponent.RespawnButton.interactable);
        Assert.Equal("Ingame/current_rubies2", hud.RespawnForDiamondsComponent.DiamondsDisplay.text);
        hud.RespawnForDiamondsComponent.DoRespawn();
        Assert.Null(server.LastRequest("respawn"));
        Assert.Equal(2, SmartFoxConnection.LoggedInUser.Diamonds);
    }

    // J53: powerups appear where the server puts them; shooting one sends powerupHit; the server's powerupRemoved takes it
    // (the collect sound for the local player, the pickup message), and powerupDespawned shrinks an untaken one away.
    [Fact]
    public void PowerupsComeAndGoByTheServersPushesAndAShotOneIsReported()
    {
        var server = Battle.Start();
        server.Push("powerupSpawned", TestGame.Json("{\"powerupType\":0,\"spawnId\":0}"));
        server.Push("powerupSpawned", TestGame.Json("{\"powerupType\":2,\"spawnId\":1}"));
        Engine.RunFrame();
        var health = OnlineGameManager.Instance.PowerupsOnMap[0];
        var oneShot = OnlineGameManager.Instance.PowerupsOnMap[1];
        Assert.Equal(PowerupType.POWERUP_HEALTH, health.type);
        Assert.Equal(Scenes.PowerupSpawnPositions[0], health.transform.position);
        Assert.Equal(PowerupType.POWERUP_ONESHOT, oneShot.type);

        PlayerHUD.Instance.OnActionButtonShoot();
        Assert.True(Engine.RunUntil(() => server.LastRequest("powerupHit") != null, 2));
        Assert.Equal(0, server.LastRequest("powerupHit").Params.GetInt("spawnId"));
        Assert.Null(server.LastRequest("playerHitEnemy"));
        server.Push("powerupRemoved", TestGame.Json("{\"powerupType\":0,\"spawnId\":0,\"shooterId\":1}"));
        Engine.RunFrame();
        Assert.False(health.gameObject.activeSelf);
        Assert.Contains("ingame_collect_powerup", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        Assert.Equal("Sniper picked up Ingame/powerup_medikit", PlayerHUD.Instance.messagesContainer.GetComponentInChildren<UnityEngine.UI.Text>().text);

        server.Push("powerupDespawned", TestGame.Json("{\"spawnId\":1}"));
        Engine.RunFor(1f);
        Assert.False(oneShot.gameObject.activeSelf);
        Assert.Empty(OnlineGameManager.Instance.PowerupsOnMap);
    }

    // J54: gameEnd shows the winner and the round's mission progress, then reveals the scoreboard and the replay and
    // finish buttons; ConfirmReplay sends wantsReplay, the other player's wish is marked, and startReplay starts a new
    // round, spending one of each equipped accessory.
    [Fact]
    public void TheRoundEndsWithTheWinnerAndAReplayStartsANewRound()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        server.Push("updatePlayerStats", TestGame.Json("{\"stats\":[{\"id\":1,\"score\":40,\"kills\":2,\"deaths\":0,\"vengeanceTargetId\":-1}]}"));
        server.Push("gameEnd", TestGame.Json(Battle.BattleStats));
        Engine.RunFrames(2);
        Assert.True(hud.RoundOverPanel.activeSelf);
        Assert.Equal("Sniper", hud.TextWinner.text);
        Assert.StartsWith(Constants.GetMissionDescriptionByType(Constants.DailyMissionType.PlayBattles) + ": 2/3", hud.TextDailyMissions[0].text);
        Assert.False(hud.ActionButtonsContainer.activeSelf);
        var finish = (UnityEngine.UI.Button)typeof(PlayerHUD).GetField("buttonFinish", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hud);
        Assert.False(finish.interactable);

        Engine.RunFor(6f);
        Assert.True(finish.interactable);
        server.Push("waitingForReplay", TestGame.Json("{}"));
        server.Push("updateWaitForReplayTimer", TestGame.Json("{\"timeLeft\":6200}"));
        Engine.RunFrame();
        Assert.True(hud.ObjectReplay.activeSelf);
        Assert.Equal("07", hud.TextReplayTimer.text);

        hud.ConfirmReplay();
        Assert.NotNull(server.LastRequest("wantsReplay"));
        Assert.False(finish.interactable);
        server.Push("playerWantsReplay", TestGame.Json("{\"playerId\":2}"));
        Engine.RunFrame();
        var enemyRow = hud.scoreboardEntriesContainer.GetComponentsInChildren<ScoreboardEntry>().Single(e => e.playerName.text == "Enemy");
        Assert.True(enemyRow.ImageWantsReplay.gameObject.activeSelf);

        server.Push("startReplay", TestGame.Json("{}"));
        Engine.RunFrames(2);
        Assert.False(hud.RoundOverPanel.activeSelf);
        Assert.False(hud.roundOver);
        Assert.Empty(OnlineGameManager.Instance.OtherPlayers);
        Assert.Equal(2, SmartFoxConnection.LoggedInUser.ActiveWeaponAccessories.Single(a => a.Slot == Constants.AccessorySlot.Charm).Count);
    }

    // J54: a fitted charm the inventory holds no entry for is passed over when the round ends and when a replay spends the accessories.
    [Fact]
    public void AFittedCharmWithNoInventoryEntryIsPassedOverAtTheRoundsEnd()
    {
        var server = Battle.Start(profile: "\"accessories\":[{\"accessorySlot\":1,\"accessoryId\":1,\"active\":true,\"count\":10}]");
        server.Push("gameEnd", TestGame.Json(Battle.BattleStats));
        Engine.RunFrames(2);
        Assert.True(PlayerHUD.Instance.RoundOverPanel.activeSelf);

        server.Push("startReplay", TestGame.Json("{}"));
        Engine.RunFrames(2);
        Assert.Equal(9, SmartFoxConnection.LoggedInUser.GetAccessoryById(Constants.AccessorySlot.Bullets, 1).Count);
    }

    // J54: Finish leaves the room for the main menu, which shows the battle's stats; closing them goes on to the rank
    // gained (its rewards), then the level gained (its reward), then the daily missions the server reports completed.
    [Fact]
    public void AfterTheRoundTheMenuShowsTheStatsTheNewRankAndLevelAndThenTheCompletedMissions()
    {
        var server = Battle.Start(profile: "\"rankProgress\":480");
        server.Push("gameEnd", TestGame.Json(Battle.BattleStats));
        Engine.RunFrames(2);
        // The profile the menu reloads: rank 2 → 3 (480 + 40 points of 500), level 2 → 3 (180 + 120 experience of 300).
        server.Reply("getProfileInfo", Battle.Profile("\"rank\":3,\"rankProgress\":20,\"level\":3,\"experience\":300"));
        server.Reply("getCompletedDailyMissions", TestGame.Json("{\"completedMissions\":[{\"missionType\":0,\"reqAmount\":3,\"progress\":3,\"rewardType\":0,\"reward\":300,\"completed\":true}]}"));

        PlayerHUD.Instance.ToMainMenu();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 10));
        Engine.RunFor(3f);
        Assert.Equal("room_1", server.LastRequest(StandInServer.LeaveRoom).RoomName);
        var menu = MainMenuController.Instance;
        Assert.True(menu.BattleStatsDialog.gameObject.activeSelf);
        Assert.Equal("40", menu.BattleStatsDialog.TextScore.text);
        Assert.Equal("2", menu.BattleStatsDialog.TextKills.text);
        Assert.Equal("75%", menu.BattleStatsDialog.TextAccuracy.text);

        // Rank 3's rewards (the server data's second rank reward): 1000 money, 10 diamonds, a booster and a spin.
        menu.BattleStatsDialog.Close();
        var rankUp = ComponentGetter.Instance.PanelNewRank;
        Assert.False(menu.BattleStatsDialog.gameObject.activeSelf);
        Assert.True(rankUp.gameObject.activeSelf);
        Assert.Equal("user_rank_3", rankUp.TextRank.text);
        Assert.Equal(new[] { "1000", "10", "1", "1" }, new[] { rankUp.RewardMoney, rankUp.RewardRubies, rankUp.RewardBoosters, rankUp.RewardWheelSpins }
            .Select(r => r.TextValue.gameObject.activeInHierarchy ? r.TextValue.text : null));
        Assert.False(menu.LevelUpDialog.gameObject.activeSelf);

        // Level 3's reward (the second level reward): 600 money and 4 diamonds, no boosters.
        rankUp.Close();
        var levelUp = menu.LevelUpDialog;
        Assert.False(rankUp.gameObject.activeSelf);
        Assert.True(levelUp.gameObject.activeSelf);
        Assert.Equal("3", levelUp.TextLevel.text);
        Assert.Equal(new[] { "600", "4", null, null }, new[] { levelUp.RewardMoney, levelUp.RewardRubies, levelUp.RewardOneShot, levelUp.RewardEnergy }
            .Select(r => r.TextValue.gameObject.activeInHierarchy ? r.TextValue.text : null));
        Assert.Null(server.LastRequest("getCompletedDailyMissions"));

        levelUp.Close();
        Engine.RunFrames(2);
        Assert.NotNull(server.LastRequest("getCompletedDailyMissions"));
        Assert.True(menu.DailyMissionCompletedDialog.gameObject.activeSelf);
    }

    static GameObject HudPart(string field)
    {
        return (GameObject)typeof(PlayerHUD).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(PlayerHUD.Instance);
    }

    // J55: leaving asks first (cancel keeps playing); confirming leaves the room once and goes back to the main menu.
    [Fact]
    public void LeavingTheBattleAsksAndThenLeavesTheRoomForTheMenu()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        var confirmation = TestGame.Scene<ConfirmationDialog>();
        var fps = TestGame.Scene<FPSController>();

        hud.LeaveBattle();
        Assert.True(confirmation.gameObject.activeSelf);
        Assert.Equal("Ingame/confirm_leave_battle", confirmation.QuestionMessage.text);
        Assert.True(fps.cameraLocked);
        confirmation.OnCancel();
        Assert.False(fps.cameraLocked);
        Assert.Null(server.LastRequest(StandInServer.LeaveRoom));

        hud.LeaveBattle();
        confirmation.OnConfirm();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 10));
        Assert.Single(server.Requests, r => r.Command == StandInServer.LeaveRoom && r.RoomName == "room_1");
    }

    // J55: a lost connection shows its panel; Reconnect shows the attempt, logs in again and returns to the main menu.
    [Fact]
    public void ALostConnectionShowsThePanelAndReconnectLogsBackIn()
    {
        var server = Battle.Start();
        var hud = PlayerHUD.Instance;
        server.DropConnection();
        Engine.RunFrame();
        Assert.True(HudPart("panelConnectionLost").activeSelf);
        Assert.True(HudPart("connectionLost").activeSelf);

        hud.Reconnect();
        Assert.True(HudPart("reconnectAttempt").activeSelf);
        Assert.False(HudPart("connectionLost").activeSelf);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 10));
        Assert.Equal(2, server.Requests.Count(r => r.Command == StandInServer.Login));
        Assert.Equal("sniper@example.com", server.LastRequest(StandInServer.Login).Params.GetUtfString("email"));
    }

    // J55: a reconnect that cannot reach the server shows the connection-problems message.
    [Fact]
    public void AFailedReconnectShowsConnectionProblems()
    {
        var server = Battle.Start();
        server.Stop();
        Engine.RunFrame();

        PlayerHUD.Instance.Reconnect();
        Engine.RunFrame();
        Assert.True(HudPart("connectionProblems").activeSelf);
        Assert.False(HudPart("reconnectAttempt").activeSelf);
        Assert.Equal("Village", SceneManager.GetActiveScene().name);
    }
}
