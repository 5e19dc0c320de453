/*
 * Runs a fixed, step-by-step tutorial as a state machine over TutorialStage. DisplayCurrentStage
 * sets up the hints, overlays, enemies and messages for currentStage, and MoveToNextStage moves to
 * the next enum value and displays it again. Major-message stages advance when their dialog is
 * closed, through the callback passed to DisplayMajorMessage; minor-message stages advance only
 * when MoveToNextStage is called from elsewhere. Start must run first, because the stages rely on
 * the cached fpsController and damageManager. Closing the final message reports the finished
 * tutorial to the server and opens a battle.
 */
using System;
using Ez.Pooly;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Filled in on first access to Instance, not in Awake or Start.
	/// </summary>
	private static TutorialController _instance;
	public TutorialStage currentStage;
	
	[SerializeField] private Button buttonZoom;
	[SerializeField] private Button buttonShoot;
	[SerializeField] private Button buttonAdrenaline;
	[SerializeField] private Button buttonOneshot;
	[SerializeField] private Button buttonTracker;
	
	[SerializeField] private SimpleMessageDialog tutorialMessageDialog;
	[SerializeField] private GameObject minorMessageDialog;
	[SerializeField] private Text minorMessageText;

	[SerializeField] private GameObject darkOverlayActions;
	[SerializeField] private GameObject darkOverlayZoom;
	
	[Header("Spawn Points")]
	[SerializeField] private GameObject firstEnemySpawnPoint;
	[SerializeField] private GameObject firstEnemyTrackerArrow;
	[SerializeField] private GameObject secondEnemySpawnPoint;
	
	[Header("Hints")]
	[SerializeField] private GameObject hintDrag;
	[SerializeField] private GameObject hintZoom;
	[SerializeField] private GameObject hintZoomIn;
	[SerializeField] private GameObject hintZoomInVertical;
	/// <summary>
	/// Set once in Start from the HUD's vertical-slider setting, so the later stages show the
	/// matching zoom hint.
	/// </summary>
	private GameObject hintZoomInToUse;
	[SerializeField] private GameObject hintShoot;
	[SerializeField] private GameObject hintTracker;
	[SerializeField] private GameObject hintAdrenaline;
	[SerializeField] private GameObject hintOneshot;
	
	private EnemyAdvanced currentEnemy;
	/// <summary>
	/// Public rank of the enemy currently spawned: 1 for the weak first bot and 37 for the strong
	/// second one.
	/// </summary>
	public int currentEnemyRank = 1;
	
	private FPSController fpsController;
	private GameObject Player;
	private DamageManager damageManager;

	public static TutorialController Instance
	{
		get
		{
			// Searches the scene only while nothing is cached, and returns null if no
			// TutorialController exists.
			if(_instance == null)
			{
				_instance = FindObjectOfType<TutorialController>();
			}
			return _instance;
		}
	}

	private void Start()
	{
		fpsController = FindObjectOfType<FPSController>();
		hintZoomInToUse = PlayerHUD.Instance.VerticalZoomSliderOn ? hintZoomInVertical : hintZoomIn;
		// The player is looked up by the object name "Player"; if no such object exists, the next
		// line throws.
		Player = GameObject.Find("Player");
		damageManager = Player.GetComponent<DamageManager>();
		// Comes last so the stage display can use the references cached above.
		DisplayCurrentStage();
	}

	public void DisplayCurrentStage()
	{
		switch(currentStage) 
		{
			case TutorialStage.IntroMessage1:
				buttonZoom.interactable = false;
				// Zoom stays disabled until the UseZoom stage turns it back on.
				DisplayMajorMessage(LocalizationManager.GetTranslation("Tutorial/msg_intro"), () => MoveToNextStage());
				break;
			
			case TutorialStage.IntroMessage2:
				DisplayMajorMessage(LocalizationManager.GetTranslation("Tutorial/msg_intro_2"), () => MoveToNextStage());
				break;

			case TutorialStage.DetectEnemy:
				hintDrag.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_find_enemy"));
				EnemyAdvanced enemy1 = Pooly.Spawn("BotNewModel", firstEnemySpawnPoint.transform.position, Quaternion.identity).gameObject.GetComponent<EnemyAdvanced>();
				enemy1.enabled = true;
				enemy1.spawnPointComponent = firstEnemySpawnPoint.GetComponent<SpawnPoint>();
				enemy1.InitModelTutorialWeak();
				currentEnemy = enemy1;
				currentEnemyRank = 1;
				firstEnemyTrackerArrow.SetActive(true);
				// The PlayerPrefs flag makes sure the TutorialStarted event is reported only once,
				// even if this stage runs again in a later session.
				if (!PlayerPrefs.HasKey("TutorialStarted")) 
				{
					PlayerPrefs.SetInt("TutorialStarted", 1);
					PlayerPrefs.Save();
					
					AppMetrica.Instance.ReportEvent("TutorialStarted");
				}
				break;
			
			case TutorialStage.UseZoom:
				hintDrag.SetActive(false);
				darkOverlayActions.SetActive(true);
				// Moving the overlay to the end of its siblings draws it over the HUD. The
				// highlighted button is then moved after it, so that button is the only control
				// shown above the dark layer.
				darkOverlayActions.transform.SetAsLastSibling();
				buttonZoom.interactable = true;
				buttonZoom.transform.SetAsLastSibling();
				hintZoom.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_use_zoom"));
				break;
			
			case TutorialStage.ZoomIn:
				darkOverlayActions.SetActive(false);
				hintZoom.SetActive(false);
				hintZoomInToUse.SetActive(true);
				darkOverlayZoom.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_zoom_in"));
				break;
			
			case TutorialStage.Shoot:
				darkOverlayZoom.SetActive(false);
				darkOverlayActions.SetActive(true);
				darkOverlayActions.transform.SetAsLastSibling();
				buttonShoot.transform.SetAsLastSibling();
				hintZoomInToUse.SetActive(false);
				hintShoot.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_shoot"));
				break;
			
			case TutorialStage.PostShootMessage:
				firstEnemyTrackerArrow.SetActive(false);
				darkOverlayActions.SetActive(false);
				hintShoot.SetActive(false);
				// The stage does not advance here; the message shown after the delay advances it
				// when closed.
				StartCoroutine(PostShootDelay());
				break;
			
			case TutorialStage.UseTracker:
				// Aiming stays locked while the tracker is taught and is unlocked again at
				// UseAdrenaline.
				fpsController.aimingLocked = true;
				darkOverlayActions.SetActive(true);
				darkOverlayActions.transform.SetAsLastSibling();
				buttonTracker.transform.SetAsLastSibling();
				hintTracker.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_use_tracker"));
				PlayerHUD.Instance.UpdateAbilitiesDisplay();
				break;
			
			case TutorialStage.UseAdrenaline:
				fpsController.aimingLocked = false;
				darkOverlayActions.SetActive(true);
				darkOverlayActions.transform.SetAsLastSibling();
				buttonAdrenaline.transform.SetAsLastSibling();
				hintTracker.SetActive(false);
				currentEnemy.TutorialShootPlayer();
				// Halves the player's HP so the adrenaline ability has something to restore; the
				// cast truncates, so a maximum of 75 gives 37.
				damageManager.hp = (int) (damageManager.GetMaximumHp() / 2f);
				PlayerHUD.Instance.DisplayDamageIndicator(currentEnemy.gameObject.transform.position);
				hintAdrenaline.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_use_adrenaline"));
				PlayerHUD.Instance.UpdateAbilitiesDisplay();
				break;
			
			case TutorialStage.UseOneshot:
				darkOverlayActions.SetActive(true);
				darkOverlayActions.transform.SetAsLastSibling();
				buttonOneshot.transform.SetAsLastSibling();
				hintAdrenaline.SetActive(false);
				hintOneshot.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_use_oneshot"));
				PlayerHUD.Instance.UpdateAbilitiesDisplay();
				break;
			
			case TutorialStage.KillEnemy:
				darkOverlayActions.SetActive(false);
				hintOneshot.SetActive(false);
				hintShoot.SetActive(true);
				DisplayMinorMessage(LocalizationManager.GetTranslation("Tutorial/msg_kill_enemy"));
				break;
			
			case TutorialStage.Finished:
				hintShoot.SetActive(false);
				StartCoroutine(TutorialFinishedDelay());
				break;
			
			default: 
				break;
		}
	}

	/// <summary>
	/// Waits 3.5 seconds, then shows the post-shot message and spawns the strong second enemy;
	/// closing that message advances to UseTracker.
	/// </summary>
	private System.Collections.IEnumerator PostShootDelay()
	{
		yield return new WaitForSeconds(3.5f);
		DisplayMajorMessage(LocalizationManager.GetTranslation("Tutorial/msg_post_shoot"), () => MoveToNextStage());
		EnemyAdvanced enemy2 = Pooly.Spawn("BotNewModel", secondEnemySpawnPoint.transform.position, Quaternion.identity).gameObject.GetComponent<EnemyAdvanced>();
		enemy2.enabled = true;
		enemy2.spawnPointComponent = secondEnemySpawnPoint.GetComponent<SpawnPoint>();
		enemy2.InitModelTutorialStrong();
		currentEnemy = enemy2;
		currentEnemyRank = 37;
	}

	private System.Collections.IEnumerator TutorialFinishedDelay()
	{
		yield return new WaitForSeconds(3.5f);
		HideMinorMessage();
		DisplayMajorMessage(LocalizationManager.GetTranslation("Tutorial/msg_finished"), TutorialOver);
		// Relabels the dialog's first child button with the battle text, since closing it now
		// leads into a battle instead of the next stage.
		tutorialMessageDialog.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("Main Menu/button_battle");

		AppMetrica.Instance.ReportEvent("TutorialComplete");
	}

	void TutorialOver()
	{
		// Marks the tutorial finished on the server before moving to battle.
		GameplayServerConnector.Instance.FinishTutorial();
		GameplayServerConnector.Instance.ToBattle();
	}

	public void MoveToNextStage()
	{
		// Finished is the last stage that can be reached; calls made once it is current do
		// nothing. This relies on the enum values being consecutive in stage order, for example
		// KillEnemy + 1 = Finished.
		if ((int) currentStage < (int) TutorialStage.Finished)
		{
			currentStage = (TutorialStage)((int) currentStage + 1);
			DisplayCurrentStage();
		}
	}

	public void DisplayMajorMessage(string message, Action onClose)
	{
		HideMinorMessage();
		// Recentres the aim and locks it, so the view stays still while the dialog is open.
		fpsController.Aim(Vector2.zero);
		fpsController.aimingLocked = true;
		// Old text is cleared only when the dialog is hidden; if it is already open, its current
		// content is left for DisplayMessage.
		if (!tutorialMessageDialog.gameObject.activeInHierarchy) 
		{
			tutorialMessageDialog.ClearOldMessage();
		}
		tutorialMessageDialog.DisplayMessage(message);
		// Replaces any earlier OnClose, so only the latest onClose runs. Aiming is unlocked and
		// the dialog hidden before onClose runs, so a callback that opens a new dialog is not
		// hidden afterwards.
		tutorialMessageDialog.OnClose = () =>
		{
			fpsController.aimingLocked = false;
			tutorialMessageDialog.gameObject.SetActive(false);
			onClose();
		};
		tutorialMessageDialog.gameObject.SetActive(true);
	}
	
	public void DisplayMinorMessage(string message)
	{
		minorMessageDialog.gameObject.SetActive(true);
		minorMessageText.text = message;
	}
	
	public void HideMinorMessage()
	{
		minorMessageDialog.gameObject.SetActive(false);
	}
}
