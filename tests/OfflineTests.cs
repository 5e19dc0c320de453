using System.Linq;
using DarkTonic.MasterAudio;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The map scene without the server's battle logic: the tutorial, play against local bots, the enemy-position check.</summary>
public class OfflineTests : EngineTest
{
    /// <summary>Waits for the tutorial's message and closes it.</summary>
    static void CloseMessage()
    {
        var dialog = TestGame.Scene<SimpleMessageDialog>();
        Assert.True(Engine.RunUntil(() => dialog.gameObject.activeSelf, 10));
        dialog.Close();
        Engine.RunFrame();
    }

    // J56: a first login goes into the tutorial on the first map; the HUD's buttons and the hits move it stage by stage;
    // at its end finishTutorial and createOrFindGame lead into the first real battle.
    [Fact]
    public void TheTutorialRunsItsStagesAndEndsInTheFirstBattle()
    {
        var server = Battle.StartWithProfile("\"tutorialDone\":false", () => SceneManager.GetActiveScene().name == "Village" && TutorialController.Instance != null);
        var tutorial = TutorialController.Instance;
        var hud = PlayerHUD.Instance;
        Assert.True(SmartFoxConnection.LoggedInUser.TutorialActive);
        Assert.Null(server.LastRequest("playerEnter"));
        Assert.False(hud.ThermalVisionButton.gameObject.activeSelf);

        CloseMessage();
        CloseMessage();
        // The first enemy appears under the crosshair, which finds it.
        Engine.RunFrame();
        Assert.Equal(TutorialStage.UseZoom, tutorial.currentStage);
        hud.OnActionButtonZoom();
        Assert.Equal(TutorialStage.ZoomIn, tutorial.currentStage);
        hud.zoomSlider.ChangeZoomValue(1f);
        Assert.Equal(TutorialStage.Shoot, tutorial.currentStage);
        hud.OnActionButtonShoot();
        Assert.True(Engine.RunUntil(() => tutorial.currentStage == TutorialStage.PostShootMessage, 2));
        Assert.DoesNotContain("ingame_hit_enemy", MasterAudio.PlayedSounds); // the kill sounds as a kill only

        CloseMessage();
        Assert.Equal(TutorialStage.UseTracker, tutorial.currentStage);
        hud.OnAbilityTracker();
        hud.OnAbilityAdrenaline();
        Assert.Equal(TutorialStage.UseOneshot, tutorial.currentStage);
        hud.OnAbilityOneShotKill();
        Assert.Equal(TutorialStage.KillEnemy, tutorial.currentStage);
        // Unzoomed (no scope sway), once the first enemy's body is gone and the kick has settled, the one-shot bullet
        // kills the second enemy.
        hud.OnActionButtonZoom();
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<EnemyAdvanced>().All(e => e.enabled), 10));
        Engine.RunFor(4f);
        hud.OnActionButtonShoot();
        Assert.True(Engine.RunUntil(() => tutorial.currentStage == TutorialStage.Finished, 2));
        Assert.DoesNotContain(Object.FindObjectsOfType<EnemyAdvanced>(), e => e.enabled);

        server.Reply("createOrFindGame", TestGame.Json("{\"openRoom\":\"room_2\",\"gameType\":0}"));
        CloseMessage();
        Assert.NotNull(server.LastRequest("finishTutorial"));
        Assert.Equal(0, server.LastRequest("createOrFindGame").Params.GetInt("mapId"));
        Assert.True(Engine.RunUntil(() => server.LastRequest("playerEnter") != null, 5));
        Assert.Equal("room_2", server.LastRequest("playerEnter").RoomName);
        Assert.False(SmartFoxConnection.LoggedInUser.TutorialActive);
        Assert.True(SmartFoxConnection.LoggedInUser.TutorialDone);
    }

    // J56: the zoom button does nothing before the tutorial asks for it.
    [Fact]
    public void TheTutorialIgnoresZoomBeforeItsStage()
    {
        Battle.StartWithProfile("\"tutorialDone\":false", () => SceneManager.GetActiveScene().name == "Village" && TutorialController.Instance != null);

        PlayerHUD.Instance.OnActionButtonZoom();
        Engine.RunFrame();
        Assert.False(TestGame.Scene<GunMecanim>().Zooming);
        Assert.Equal(TutorialStage.IntroMessage1, TutorialController.Instance.currentStage);
    }

    /// <summary>A map loaded in a joined room without the server's battle logic: the game's local play with bots.</summary>
    static StandInServer StartLocalPlay()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.Connection.Send(new Sfs2X.Requests.JoinRoomRequest("room_1"));
        SmartFoxConnection.LoggedInUser.CurrentGameRoomName = "room_1";
        SmartFoxConnection.LoggedInUser.RunningServerSideLogic = false;
        TestGame.Load("Village");
        Engine.RunFrames(2);
        return server;
    }

    static EnemyAdvanced BotAt(Vector3 position)
    {
        return Object.FindObjectsOfType<EnemyAdvanced>().Single(e => e.enabled && e.transform.position == position);
    }

    // J57: without the server's logic the map fills every spawn point with a bot; a shot kills one locally (score popup,
    // feed message, enemyKilled and gainScore to the server, one hit sound) and a new bot takes its place, which the tracker marks;
    // powerups appear and a shot one is applied and reported, and its point, taken when the next was due, gets a new one.
    [Fact]
    public void LocalPlayKillsBotsThatRespawnAndPicksUpPowerups()
    {
        var server = StartLocalPlay();
        var hud = PlayerHUD.Instance;
        Assert.Equal(Scenes.EnemySpawnPositions.Length, Object.FindObjectsOfType<EnemyAdvanced>().Length);
        var bot = BotAt(Scenes.EnemySpawnPositions[0]);

        hud.OnActionButtonShoot();
        Assert.True(Engine.RunUntil(() => server.LastRequest("enemyKilled") != null, 2));
        Assert.Single(MasterAudio.PlayedSounds, "ingame_hit_enemy");
        Assert.True(server.LastRequest("enemyKilled").Params.GetBool("isHeadshot"));
        Assert.Equal(new[] { 20, 2 }, server.Requests.Where(r => r.Command == "gainScore").Select(r => r.Params.GetInt("amount")));
        Assert.Null(server.LastRequest("playerHitEnemy"));
        Assert.False(bot.enabled);
        Assert.Equal("+21 УБИЙСТВО", GameObject.Find("ScoringMessageText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.StartsWith("Player убил Bot ", hud.messagesContainer.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(1, ScoreManager.Instance.GetLocalPlayerData().Kills);
        Engine.RunFor(1f);
        var newBot = BotAt(Scenes.EnemySpawnPositions[0]);
        Assert.NotSame(bot, newBot);

        hud.OnAbilityTracker();
        Engine.RunFrame();
        Assert.True(newBot.TrackerMarkObject.activeSelf);
        Assert.Equal(newBot.HeadCollider.transform.position, newBot.TrackerMarkObject.transform.position);

        // The next spawn comes due (at most 8 s) with every point taken.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Powerup>().Length == Scenes.PowerupSpawnPositions.Length, 30));
        Engine.RunFor(8.5f);
        var powerup = Object.FindObjectsOfType<Powerup>()[0];
        Battle.AimAt(powerup.transform.position);
        hud.OnActionButtonShoot();
        Assert.True(Engine.RunUntil(() => server.LastRequest("powerupHit") != null, 2));
        Engine.RunFrame();
        Assert.True(powerup == null);
        Assert.Equal(Scenes.PowerupSpawnPositions.Length, Object.FindObjectsOfType<Powerup>().Length);
        Assert.Contains(MessageManager.FindObjectOfType<MessageManager>().messageList, m => m.message.StartsWith("Player подобрал"));
    }

    // J57: on the training range each target shows its HP, loses HP to hits and, when destroyed, is replaced by a new one.
    [Fact]
    public void TrainingTargetsLoseHpAndAreReplacedWhenDestroyed()
    {
        StartLocalPlay();
        var hud = PlayerHUD.Instance;
        var gun = TestGame.Scene<GunMecanim>();
        var target = Object.FindObjectsOfType<DummyTarget>().Single(d => d.transform.position == Scenes.TrainingSpawnPositions[0]);
        int hp = target.GetComponent<DamageManager>().hp;
        Assert.Equal("HP: " + hp, target.HPDisplay.text);

        Battle.AimAt(target.transform.position + Vector3.up * Scenes.EyeHeight);
        Assert.Equal("Ingame/dummy", hud.enemyDataDisplay.GetComponent<EnemyDataDisplay>().enemyName.text);
        hud.OnActionButtonShoot();
        Engine.RunFor(0.5f);
        Assert.Equal("HP: " + (hp - gun.Damage), target.HPDisplay.text);

        while (target != null && target.GetComponent<DamageManager>().hp > 0)
        {
            Assert.True(Engine.RunUntil(() => gun.gunState == 0, 3));
            hud.OnActionButtonShoot();
            Engine.RunFor(0.5f);
        }
        Assert.True(Engine.RunUntil(() => target == null, 3));
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<DummyTarget>().Length == Scenes.TrainingSpawnPositions.Length, 3));
    }

    // J58: with the debug settings' enemy-position check on, the map puts a bot on every spawn point and a health powerup
    // on every powerup point, and bots with more than one pose switch pose on the debug timer.
    [Fact]
    public void TheEnemyPositionCheckPutsABotOnEverySpawnPoint()
    {
        var server = TestGame.StartToMainMenu();
        DebugSettings.Asset.EnemyPositionsTest = true;
        try
        {
            TestGame.Load("Village");
            var bots = Object.FindObjectsOfType<EnemyAdvanced>();
            Assert.Equal(Scenes.EnemySpawnPositions, bots.Select(b => b.transform.position).OrderBy(p => p.z));
            Assert.Equal(Scenes.PowerupSpawnPositions.Length, Object.FindObjectsOfType<Powerup>().Count(p => p.type == PowerupType.POWERUP_HEALTH));
            Assert.Null(server.LastRequest("playerEnter"));
            Assert.Equal("-", PlayerHUD.Instance.ChargesTrackerText.text);

            var twoPoses = bots.Single(b => b.transform.position == Scenes.EnemySpawnPositions[1]);
            var pose = twoPoses.spawnPose;
            Engine.RunFor(DebugSettings.Asset.EnemyPoseSwitchTimer + 1f);
            Assert.NotEqual(pose, twoPoses.spawnPose);
        }
        finally
        {
            DebugSettings.Asset.EnemyPositionsTest = false;
        }
    }
}
