/*
 * Spawns computer-controlled bots at spawn points under a container, tracks which bots are alive,
 * and respawns them after a delay when they die. Awake registers the local player and each bot
 * with the ScoreManager, and the index it assigns becomes the bot's key. The spawn methods take a
 * random point out of freePositions and record the bot in activeBots. OnBotDeath, called from
 * outside, puts the bot's point back into freePositions and queues a RespawnTimer, which Update
 * counts down before calling one of the two spawn methods.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A pending respawn: which score index to bring back, the point the bot died from, whether it may
/// reuse that point, and the seconds left.
/// </summary>
public class RespawnTimer
{
    public int playerIndex;
    public GameObject oldPosition;
    public bool canSpawnAtOldPosition;
    public float timer;
}

public class BotManager : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance after the first lookup.
    /// </summary>
    private static BotManager _instance;

    public GameObject botObject;
    public GameObject spawnPositionsContainer;
    public int botsToSpawn = 5;
    public float respawnTime = 0.5f;
    public GameObject Player;

    /// <summary>
    /// Living bots keyed by their ScoreManager player index; an index can appear only once, since
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<int, EnemyAdvanced> activeBots = new Dictionary<int, EnemyAdvanced>();

    private List<GameObject> spawnPositions = new List<GameObject>();
    /// <summary>
    /// Starts as a copy of spawnPositions; the spawn methods remove the chosen point and OnBotDeath
    /// adds it back.
    /// </summary>
    private List<GameObject> freePositions = new List<GameObject>();

    ScoreManager scoreManager;
    AbilitiesManager abilitiesManager;

    List<RespawnTimer> respawnTimers = new List<RespawnTimer>();

    public static BotManager Instance
    {
        get
        {
            // Finds the scene's BotManager on first use; later calls return the cached one.
            if (_instance == null)
            {
                _instance = FindObjectOfType<BotManager>();
            }

            return _instance;
        }
    }

    void Awake()
    {

        // With standard game logic off or the tutorial running, nothing is set up: no player
        // registration and no bots.
        if (DebugSettings.Asset.StandardGameLogicActive == false || SmartFoxConnection.LoggedInUser.TutorialActive == true)
        {
            return;
        }

        Player = GameObject.Find("Player");
        scoreManager = FindObjectOfType<ScoreManager>();
        scoreManager.AddPlayer("Player", Player.GetComponent<DamageManager>());
        abilitiesManager = FindObjectOfType<AbilitiesManager>();
        abilitiesManager.InitLocalPlayerData();

        // Under server-side logic the local player and abilities are still registered above, but
        // no local bots are spawned.
        if (SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            return;
        }

        for (int i = 0; i < spawnPositionsContainer.transform.childCount; i++)
        {
            GameObject go = spawnPositionsContainer.transform.GetChild(i).gameObject;
            // Only active children that carry a SpawnPoint count as spawn positions.
            if (go.activeSelf && go.GetComponent<SpawnPoint>() != null)
            {
                spawnPositions.Add(go);
                freePositions.Add(go);
            }
        }

        // Each bot needs its own point; for example, 5 bots with 4 points logs this error and
        // spawns none.
        if (botsToSpawn > spawnPositions.Count)
        {
            Debug.LogError("Amounts of bots to spawn more than amount of spawn positions!");
            return;
        }

        for (int i = 0; i < botsToSpawn; i++)
        {
            // Registers "Bot 1", "Bot 2" and so on, and uses the index ScoreManager has just
            // assigned as the bot's key.
            scoreManager.AddPlayer("Bot " + (i + 1));
            SpawnNewBot(scoreManager.GetLastPlayerIndex());
        }
    }

    void Update()
    {
        // Expired timers are collected here and removed after the loop, so the loop's indices stay
        // valid while it runs.
        List<int> indicesToRemove = new List<int>();

        for (int i = 0; i < respawnTimers.Count; i++)
        {
            respawnTimers[i].timer -= Time.deltaTime;
            if (respawnTimers[i].timer <= 0)
            {
                // OnBotDeath sets canSpawnAtOldPosition when the dying bot's point was the only
                // one that became free.
                if (respawnTimers[i].canSpawnAtOldPosition)
                {
                    SpawnNewBot(respawnTimers[i].playerIndex);
                }
                else
                {
                    SpawnNewBotExceptAtPosition(respawnTimers[i].playerIndex, respawnTimers[i].oldPosition);
                }
                indicesToRemove.Add(i);
            }
        }

        int j = 0;
        foreach (int index in indicesToRemove)
        {
            // Indices are in ascending order, and each earlier removal shifts later items down by
            // one; for example, expired timers 1 and 3 become RemoveAt(1) and then RemoveAt(2).
            respawnTimers.RemoveAt(index - j);
            j++;
        }
    }

    /// <summary>
    /// Places a bot for the given score index at a random free point, links it to that point and to
    /// the index's score entry, and marks the point as taken.
    /// </summary>
    private void SpawnNewBot(int index)
    {
        // With no free point the bot isn't spawned and the call only logs an error.
        if (freePositions.Count <= 0)
        {
            Debug.LogError("Attempted to spawn a bot, but no free positions are available!");
            return;
        }

        // Find random free position
        int spawnPositionIndex = Random.Range(0, freePositions.Count);

        GameObject spawnPosition = freePositions[spawnPositionIndex];

        // Instantiate bot object
        GameObject botObjectInstance = Instantiate(botObject, spawnPosition.transform.position, Quaternion.identity);
        EnemyAdvanced enemyScript = botObjectInstance.GetComponent<EnemyAdvanced>();
        enemyScript.InitModelRandom();
        enemyScript.spawnPoint = spawnPosition;
        enemyScript.spawnPointComponent = spawnPosition.GetComponent<SpawnPoint>();
        enemyScript.playerIndex = index;
        // Points the score entry at the new bot's DamageManager, so damage to this bot is tracked
        // under this index.
        scoreManager.GetPlayerData(index).damageManager = botObjectInstance.GetComponent<DamageManager>();

        // Throws if this index already has a live bot.
        activeBots.Add(index, enemyScript);

        freePositions.Remove(spawnPosition);
    }

    /// <summary>
    /// Works like SpawnNewBot, but picks a free point other than oldPosition whenever another one
    /// is available.
    /// </summary>
    private void SpawnNewBotExceptAtPosition(int index, GameObject oldPosition)
    {
        if (freePositions.Count <= 0)
        {
            Debug.LogError("Attempted to spawn a bot, but no free positions are available!");
            return;
        }

        // Only the old position is left, so it has to be used
        if (freePositions.Count == 1 && freePositions[0] == oldPosition)
        {
            SpawnNewBot(index);
            return;
        }

        // Find random free position (except the old one)
        int spawnPositionIndex = Random.Range(0, freePositions.Count);
        // Re-rolls until a different point comes up; with more than one free entry, this relies on
        // some entry differing from oldPosition.
        while (freePositions[spawnPositionIndex] == oldPosition)
        {
            spawnPositionIndex = Random.Range(0, freePositions.Count);
        }

        GameObject spawnPosition = freePositions[spawnPositionIndex];

        // Instantiate bot object
        GameObject botObjectInstance = Instantiate(botObject, spawnPosition.transform.position, Quaternion.identity);
        EnemyAdvanced enemyScript = botObjectInstance.GetComponent<EnemyAdvanced>();
        enemyScript.InitModelRandom();
        enemyScript.spawnPoint = spawnPosition;
        enemyScript.spawnPointComponent = spawnPosition.GetComponent<SpawnPoint>();
        enemyScript.playerIndex = index;
        scoreManager.GetPlayerData(index).damageManager = botObjectInstance.GetComponent<DamageManager>();

        activeBots.Add(index, enemyScript);

        freePositions.Remove(spawnPosition);
    }

    /// <summary>
    /// Called with a dead bot's object: frees its point, drops it from activeBots and queues its
    /// respawn after respawnTime seconds.
    /// </summary>
    public void OnBotDeath(GameObject botObject)
    {
        EnemyAdvanced enemyScript = botObject.GetComponent<EnemyAdvanced>();

        bool couldNotSpawnAgain = false;

        // If every point was taken, the one freed here is the only option, so the respawn may
        // reuse it; otherwise the respawn must pick another point.
        if (freePositions.Count == 0)
        {
            couldNotSpawnAgain = true;
        }

        freePositions.Add(enemyScript.spawnPoint);

        activeBots.Remove(enemyScript.playerIndex);

        RespawnTimer respawnTimer = new RespawnTimer();
        respawnTimer.playerIndex = enemyScript.playerIndex;
        respawnTimer.timer = respawnTime;
        respawnTimer.oldPosition = enemyScript.spawnPoint;
        respawnTimer.canSpawnAtOldPosition = couldNotSpawnAgain;

        respawnTimers.Add(respawnTimer);
    }

    public int GetActiveBotCount()
    {
        return activeBots.Count;
    }

    /// <summary>
    /// Picks a uniformly random living bot; it expects at least one, since with none ElementAt(0)
    /// throws.
    /// </summary>
    public EnemyAdvanced GetRandomActiveBot()
    {
        int index = Random.Range(0, activeBots.Count);
        return activeBots.ElementAt(index).Value; // Returns a KeyValuePair so we need .Value
    }
}
