/*
 * Keeps a set number of training dummies alive at distinct spawn points. Awake gathers the active
 * children of the container that carry a SpawnPoint component and spawns targetsToSpawn dummies at
 * random free points, spawning none when there are fewer points than targets. OnTargetDestroyed
 * frees the dummy's point and starts a respawn timer. Update ticks the timers, and when one
 * expires it spawns a dummy at a random free point, which may differ from the old one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainingDummySpawner : MonoBehaviour {

	public GameObject dummyObject;
	public GameObject spawnPositionsContainer;
	public int targetsToSpawn = 5;

	public float respawnTime = 0.5f;

	public GameObject Player;
	
	Dictionary<int, EnemyAdvanced> activeBots = new Dictionary<int, EnemyAdvanced>(); 
	
	List<GameObject> spawnPositions = new List<GameObject>();
	List<GameObject> freePositions = new List<GameObject>();
	List<RespawnTimer> respawnTimers = new List<RespawnTimer>();
	AbilitiesManager abilitiesManager;

	public class RespawnTimer {
		public int playerIndex;
		public GameObject oldPosition;
		public bool canSpawnAtOldPosition;
		public float timer;
	}
	
	void Awake() {
		abilitiesManager = FindObjectOfType<AbilitiesManager>();
		// Runs before any dummy is spawned.
		abilitiesManager.InitLocalPlayerData();
		
		for (int p = 0; p < spawnPositionsContainer.transform.childCount; p++) {
			GameObject myPosition = spawnPositionsContainer.transform.GetChild(p).gameObject;
			if (myPosition.activeSelf && myPosition.GetComponent<SpawnPoint>() != null) {
				spawnPositions.Add (myPosition);
				freePositions.Add (myPosition);
			}
		}
		
		// Each dummy needs its own point, so an excess count spawns nothing at all.
		if (targetsToSpawn > spawnPositions.Count)
		{
			Debug.LogError("Amounts of targets to spawn more than amount of spawn positions!");
			return;
		}
		
		for (int i = 0; i < targetsToSpawn; i++)
			SpawnNewTarget();
	}

	void Update() {
		// Indices are collected first because removing entries during the loop would skip the next
		// timer.
		List<int> timersToErase = new List<int>();
		for (int t = 0; t < respawnTimers.Count; t++) {
			respawnTimers[t].timer -= Time.deltaTime;
			if (respawnTimers[t].timer <= 0) {
				SpawnNewTarget();
				timersToErase.Add(t);
			}
		}
		int numErased = 0;
		foreach (int timerIndex in timersToErase) {
			// Indices are ascending and each removal shifts later ones down by one: indices 1 and
			// 3 become RemoveAt(1) and then RemoveAt(2).
			respawnTimers.RemoveAt(timerIndex-numErased);
			numErased++;
		}
	}


	private void SpawnNewTarget() {
		if (freePositions.Count <= 0) {
			Debug.LogError("Attempted to spawn a target, but no free positions are available!");
			return;
		}
	
		int spawnPointIndex = UnityEngine.Random.Range(0, freePositions.Count);
		GameObject myPosition = freePositions[spawnPointIndex];

		GameObject dummy = GameObject.Instantiate(dummyObject, myPosition.transform.position, Quaternion.identity);

		DummyTarget dummyTarget = dummy.GetComponent<DummyTarget>();
		dummyTarget.SpawnPoint = myPosition;
		dummyTarget.RandomizeHP();
		
		// Taking the point out of the free list keeps two live dummies from sharing it.
		freePositions.Remove(myPosition);
	}
	
	public void OnTargetDestroyed(GameObject target) {
		DummyTarget dummyTarget = target.GetComponent<DummyTarget>();
		// The point is freed at once, so another expiring timer may take it before this one does.
		freePositions.Add(dummyTarget.SpawnPoint);
		RespawnTimer newTimer = new RespawnTimer();
		newTimer.timer = respawnTime;
		newTimer.oldPosition = dummyTarget.SpawnPoint;
		respawnTimers.Add(newTimer);
	}

}
