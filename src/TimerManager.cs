/*
 * Offers a lazily looked-up singleton for round timing. Start sets curTime to roundLength seconds,
 * and isRoundOver is true once curTime is at or below 0, so whatever lowers curTime decides when
 * the round ends. Awake clears GameReady, overriding its initializer.
 */
using UnityEngine;

public class TimerManager : MonoBehaviour {
	
		private static TimerManager _instance;

		public static TimerManager Instance {
			get { 
				if (_instance == null) {
					_instance = FindObjectOfType<TimerManager>();
				}
				return _instance;
			}
		}
	
		public int roundLength = 180;
		public float curTime;
		public bool GameReady = true;

		private OnlineGameManager onlineGameManager;

		void Awake() {
			onlineGameManager = FindObjectOfType<OnlineGameManager>();
			GameReady = false;
		}
	
		// Use this for initialization
		void Start () {
			curTime = roundLength;
		}
		
		// Update is called once per frame
		void Update () {
			if (DebugSettings.Asset.StandardGameLogicActive) {
				if(SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Duel && onlineGameManager.Players.Count <= 1)
					return;
			}
		}
		
		public bool isRoundOver() {
			// An unset or negative curTime also counts as over.
			return curTime <= 0;
		}

}
