/*
 * Spawns frequency-weighted random powerups at free child positions of a scene container, with at
 * most maxPowerups active at once. Awake collects the positions and sums the entry frequencies.
 * Update counts a timer down and calls SpawnPowerup, which places a prefab, hands manager
 * references to its Powerup component, marks the position taken and rearms the timer with a random
 * delay. When a Powerup is taken it calls OnPowerupTaken, which returns its position to the free
 * list and lowers the active count. Nothing spawns while server-side logic runs or standard game
 * logic is switched off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//This script manages spawning and spawn conditions of powerups
[Serializable]
public class PowerupEntry {
	public GameObject powerupPrefab;
	/// <summary>
	/// Relative weight: an entry with 3 is three times as likely as one with 1, and an entry with 0
	/// is never picked by the roll.
	/// </summary>
	public int frequency;
}

public class PowerupManager : MonoBehaviour {

	public GameObject powerupSpawnPositionsContainer;
	
	public List<PowerupEntry> powerupList;
	
	public int maxPowerups = 4;
	public float initPowerupSpawnDelay = 2.5f;
	public float minPowerupSpawnDelay = 4f;
	public float maxPowerupSpawnDelay = 8f;
	float curSpawnTimer;
	
	List<GameObject> spawnPositions = new List<GameObject>(); 
	List<GameObject> freeSpawnPositions = new List<GameObject>(); 
	
	/// <summary>
	/// Summed once in Awake, so entries or frequencies changed later are not reflected in the roll
	/// range.
	/// </summary>
	int totalFrequency = 0;
	int activePowerups = 0;
	
	AbilitiesManager abilitiesManager;
	MessageManager messageManager;
	ScoreManager scoreManager;
	ResourceManager resourceManager;
	GameplayServerConnector serverConnector;
	
	void Start() {
		
	}
	
	void Awake() {
		// Overwrites any Inspector value, so the scene must contain an object with this exact
		// name.
		powerupSpawnPositionsContainer = GameObject.Find("SpawnPositions_Powerups");
		abilitiesManager = FindObjectOfType<AbilitiesManager>();
		messageManager = FindObjectOfType<MessageManager>();
		scoreManager = FindObjectOfType<ScoreManager>();
		resourceManager = FindObjectOfType<ResourceManager>();
		serverConnector = FindObjectOfType<GameplayServerConnector>();

		for (int p = 0; p < powerupSpawnPositionsContainer.transform.childCount; p++) {
			GameObject myPosition = powerupSpawnPositionsContainer.transform.GetChild(p).gameObject;
			spawnPositions.Add (myPosition);
			freeSpawnPositions.Add (myPosition);
		}
		
		foreach (PowerupEntry entry in powerupList) {
			totalFrequency += entry.frequency;
		}
		
		curSpawnTimer = initPowerupSpawnDelay;
	}
	
	// Update is called once per frame
	void Update () {
		// Returns before the timer ticks, so the countdown is paused rather than consumed while
		// spawning is disabled.
		if (SmartFoxConnection.LoggedInUser.RunningServerSideLogic || !DebugSettings.Asset.StandardGameLogicActive)
			return;
	
		if (activePowerups >= maxPowerups)
			return;
		
		if (curSpawnTimer > 0) {
			curSpawnTimer -= Time.deltaTime;
		}
		// With every spawn position taken, the spawn is retried each frame until one is freed.
		if (curSpawnTimer <= 0) {
			SpawnPowerup();
		}
	}
	
	
	private void SpawnPowerup() {
		if (freeSpawnPositions.Count > 0) {
			// The integer Random.Range excludes its upper bound, so every free position can be
			// picked.
			GameObject spawnPosition = freeSpawnPositions[UnityEngine.Random.Range (0, freeSpawnPositions.Count)];
			GameObject powerupPrefab = ChooseRandomPowerup();
			GameObject instance = GameObject.Instantiate(powerupPrefab, spawnPosition.transform.position, powerupPrefab.transform.rotation);
			Powerup powerupScript = instance.GetComponent<Powerup>();
			powerupScript.spawnPosition = spawnPosition;
			powerupScript.powerupManager = this;
			powerupScript.scoreManager = scoreManager;
			powerupScript.messageManager = messageManager;
			powerupScript.abilitiesManager = abilitiesManager;
			powerupScript.resourceManager = resourceManager;
			
			instance.SetActive (true);
			activePowerups++;
			freeSpawnPositions.Remove (spawnPosition);
			// The float Random.Range includes both ends, so the next delay lies between 4 and 8
			// seconds by default.
			curSpawnTimer = UnityEngine.Random.Range(minPowerupSpawnDelay, maxPowerupSpawnDelay);
		}
	}
	
	
	private GameObject ChooseRandomPowerup() {
		// Pick a random powerup weighted by frequency.
		int roll = UnityEngine.Random.Range(0, totalFrequency);
		int currentThreshold = 0;

		foreach (PowerupEntry entry in powerupList) {
			currentThreshold += entry.frequency;
			if (roll < currentThreshold) {
				return entry.powerupPrefab;
			}
		}

		// Reached when the frequencies sum to 0: Random.Range(0, 0) returns 0, which is never
		// below a threshold of 0.
		Debug.LogWarning("Failed to find a valid random powerup - returning first entry in the list. Random roll was: " + roll);
		return powerupList[0].powerupPrefab;
	}
	
	
	public void OnPowerupTaken(PlayerData shooter, Powerup powerup) {
		// Only index 0, the local player, is reported to the server; the position is freed whoever
		// took it.
		if (shooter.playerIndex == 0)
			serverConnector.PowerupHit((int)powerup.type);
		
		freeSpawnPositions.Add(powerup.spawnPosition);
		activePowerups--;
	}
}
