/*
 * Keeps per-player score, kill and death records in join order, with index 0 treated as the local
 * player, and shows staggered scoring popups for that player. AddScore and OnKill update the
 * records, and for the local player they also report to the server connector and schedule a popup.
 * Popups are timed in Time.time: each one is scheduled after the previous one's disappear time,
 * Update hides the current one when that time passes, and the completion of the hide tween shows
 * the next queued entry. The records can be sorted for a scoreboard, and the local score can be
 * added into PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class ScoreManager : MonoBehaviour {
	
	private static ScoreManager _instance;

	/// <summary>
	/// Looks the instance up on first access and caches it; while none exists, each access searches
	/// again and returns null.
	/// </summary>
	public static ScoreManager Instance {
		get { 
			if (_instance == null) {
				_instance = FindObjectOfType<ScoreManager>();
			}
			return _instance;
		}
	}
	
	[SerializeField] 
	private Text messageText;
	public GUISkin skin;
	
	private float messageTweenTime = 0.15f;
	private float messageDisplayTime = 1f;
	// Timestamps are all given in Time.time (number of seconds after the game has started)
	private float lastMessageDisappearTimestamp = -1f; // Needed to know how to stagger new scoring events
	private float currentMessageDisappearTimestamp = -1f; // Needed to know how long they've been on screen
							
	public int scoreKill = 20;
	public int scoreHeadshotKill = 15;
	public int scoreHeadshot = 2;
	public int scoreAvenger = 15;
	public int scoreQuickKill = 10;
	public int scoreFirstBlood = 25;
	public int scoreAssist = 5;
	public int scoreOneshot = 5;
	
	/// <summary>
	/// Start resets these fields, while the per-player totals live separately in playerScores.
	/// </summary>
	public int Score;
	public int Kills;
	public int Deaths;
	public float BestDistance;
	private float latestDistance;
	private string hitType;
	
	public List<MessageEntry> scoringMessagesList = new List<MessageEntry>();
	private List<MessageEntry> messageQueue = new List<MessageEntry>();		// Used to stagger multiple score messages
	
	List<PlayerData> playerScores = new List<PlayerData>();
	
	MessageManager messageManager;
	PlayerHUD playerHUD;
	GameplayServerConnector serverConnector;
	
	bool displayScoringMessages = false;
	
	void Start () {
		Score = 0;
		Kills = 0;
		Deaths = 0;
		BestDistance = 0.0f;
		
	}
	
	void Awake() {
		// A missing key defaults to 1, so popups are on unless they were saved as off.
		displayScoringMessages = PlayerPrefs.GetInt("ScoringMessages", 1) == 1;
		messageText = GameObject.Find("ScoringMessageText").GetComponent<Text>();
		messageManager = FindObjectOfType<MessageManager>();
		playerHUD = FindObjectOfType<PlayerHUD>();
		serverConnector = FindObjectOfType<GameplayServerConnector>();
			
		if(!DebugSettings.Asset.StandardGameLogicActive || SmartFoxConnection.LoggedInUser.TutorialActive)
			playerScores.Add(new PlayerData("Test player", 0)); // Add dummy data for local player, so that it can be accessed without crash
	}

	void Update () {
		// A value of -1 means no popup is timed, so Update hides only once per message.
		if (currentMessageDisappearTimestamp > 0 && Time.time > currentMessageDisappearTimestamp) {
			HideMessage();
			currentMessageDisappearTimestamp = -1;
		}
	}
	
	public void AddPlayer(string name) {
		// The index equals the list position, which GetPlayerData and the index-0 checks rely on.
		playerScores.Add(new PlayerData(name, playerScores.Count));
	}
	
	public void AddPlayer(string name, DamageManager damageManager) {
		var newPlayerData = new PlayerData(name, playerScores.Count);
		newPlayerData.damageManager = damageManager;
		playerScores.Add(newPlayerData);
	}

	public PlayerData GetLocalPlayerData() {
		// Throws if no player has been added yet.
		return playerScores[0];
	}

	public PlayerData GetPlayerData(int index) {
		return playerScores[index];
	}
	
	public int GetPlayerCount() {
		return playerScores.Count;
	}
	
	public int GetLastPlayerIndex() {
		// Returns -1 when there are no players.
		return GetPlayerCount() - 1;
	}
	
	public void AddScore(int playerIndex, int score, string reason) {
		// The popup shows a bonus-scaled value, but the record below adds the raw score.
		if (playerIndex == 0) {
			AddScoringMessageForLocalPlayer(score, reason);
			serverConnector.GainScore(score);
		}
		playerScores[playerIndex].Score += score;
	}

	public void AddScoringMessageForLocalPlayer(int score, string reason) {
		if (!displayScoringMessages)
			return;
	
		if(PlayerHUD.Instance.roundOver) //Show no messages when round is over
			return;
		
		if(playerHUD.playerAlive) {
			int bonusScore = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusScore + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusScore);
			// With a score of 20 and a bonus of 15, this gives FloorToInt(20 * 115 / 100.0) = 23.
			score = Mathf.FloorToInt(score * (100 + bonusScore)/100.0f);
			
			MessageEntry newEntry = new MessageEntry("+" + score + " " + reason, 2.0f);

			bool noMessage = lastMessageDisappearTimestamp < 0;
			// If the previous popup disappears at 10.85, this one appears at 11.0 and disappears
			// at 11.0 + 1 - 0.15 = 11.85.
			newEntry.appearTimestamp = noMessage ? Time.time : lastMessageDisappearTimestamp + messageTweenTime;
			// Subtracting the tween time fits the 0.15 s hide tween inside each 1 s slot, so the
			// next appear time falls right after that tween ends.
			newEntry.disappearTimestamp = newEntry.appearTimestamp + messageDisplayTime - messageTweenTime;
			lastMessageDisappearTimestamp = newEntry.disappearTimestamp;

			// Shown at once only when nothing is on screen, hiding or waiting, which keeps the
			// arrival order; a message that comes during the hide tween waits for it in the queue.
			if (noMessage) {
				currentMessageDisappearTimestamp = newEntry.disappearTimestamp;
				DisplayMessage(newEntry.message);
			} else {
				messageQueue.Add(newEntry);
			}
		}
	}
	
	private void ShowNextMessageInQueue() {
		if (messageQueue.Count > 0) {
			MessageEntry newEntry = messageQueue[0];
			messageQueue.RemoveAt(0);

			currentMessageDisappearTimestamp = newEntry.disappearTimestamp;
			DisplayMessage(newEntry.message);
		} else {
			// With the queue drained, the sentinel is reset so the next popup shows at once
			// instead of being queued.
			lastMessageDisappearTimestamp = -1f;
		}
	}
	
	private void DisplayMessage(string message) {
		messageText.text = message;
		messageText.transform.DOLocalRotate(new Vector3(0, 0, 0), messageTweenTime);
	}
	
	private void HideMessage() {
		// Hiding and showing are chained: the next queued message appears only after this
		// rotate-out tween completes.
		messageText.transform.DOLocalRotate(new Vector3(-90, 0, 0), messageTweenTime).OnComplete(() => ShowNextMessageInQueue());
	}
	
	/// <summary>
	/// Because the queue is emptied before the hide tween completes, the completion callback finds
	/// nothing and resets the stagger.
	/// </summary>
	public void ClearMessages() {
		HideMessage();
		messageQueue.Clear();
		lastMessageDisappearTimestamp = -1f;
	}
	
	public void OnKill(int killingPlayerIndex, int killedPlayerIndex, bool isHeadshot, bool isAvengerTarget) {
		// Each bonus goes through AddScore separately, so the local player gets one popup per
		// reason and one server report per amount.
		AddScore(killingPlayerIndex, scoreKill, "УБИЙСТВО");
		
		if (isHeadshot) {
			AddScore(killingPlayerIndex, scoreHeadshot, "ВЫСТРЕЛ В ГОЛОВУ");
		}
		
		if (isAvengerTarget) {
			AddScore(killingPlayerIndex, scoreAvenger, "МСТИТЕЛЬ");
		}
		
		// Only the killer's kill count changes here; the victim's death is counted through
		// OnDeath.
		playerScores[killingPlayerIndex].Kills++;
		
		messageManager.AddMessage(playerScores[killingPlayerIndex].name + " убил " + playerScores[killedPlayerIndex].name + "!");
		
		if (killingPlayerIndex == 0) {
			playerHUD.UpdateScoringMessageList();
			serverConnector.EnemyKilled(isHeadshot);
		}
	}
	
	public void OnDeath(int deadPlayerIndex) {
		playerScores[deadPlayerIndex].Deaths++;
		
		if (deadPlayerIndex == 0) {
			serverConnector.Death();
		}
	}
	
	public List<PlayerData> GetSortedScoreList() {
		List<PlayerData> sortedList = new List<PlayerData>();
		
		foreach(PlayerData data in playerScores) {
			sortedList.Add(data);
		}
		
		// Sorts by descending score. List.Sort is not stable, so players with equal scores may
		// swap places.
		sortedList.Sort(delegate(PlayerData a, PlayerData b) {
			if (a.Score == b.Score)	return 0;
			if (a.Score < b.Score)	return 1;
			return -1; 
		});
	
		return sortedList;
	}
	
	public void RecordScore() {
		int totalScore = PlayerPrefs.GetInt("Score", 0);
		// Adds the local player's raw, unscaled session score to the saved total.
		totalScore += playerScores[0].Score;
		PlayerPrefs.SetInt("Score", totalScore);
	}
	 
	
}

/// <summary>
/// Per-player record, identified by its position in ScoreManager's list.
/// </summary>
public class PlayerData { 
	public PlayerData(string name, int index) {
		this.name = name;
		playerIndex = index;
	}
	
	public string name;
	public int playerIndex;
	
	public int Score;
	public int Kills;
	public int Deaths;
	public bool WantsReplay;
	
	public bool usedAdrenaline;
	public bool oneShotKillActive;
	
	// To allow the playerHUD displaying charge state of each player's closest kill chance on the scoreboard
	public DamageManager damageManager;
}
