/*
 * Fills the post-battle results dialog from the logged-in user's BattleStats and then plays a
 * chain of follow-up steps. DisplayBattleStats writes the numbers and medal states, then animates
 * rank progress. Rank progress stores a close action in onClose. When Close runs that action, the
 * rank rewards appear, then each level-up dialog, then the daily-mission check. The rank step
 * reads the Old* values from BattleStats, and the level-up step replaces BattleStats afterwards,
 * so that order must be kept.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BattleStatsDialogController : MonoBehaviour {

	public Text TextScore;
	public Text TextExperience;
	public Text TextMoney;
	public Text TextRubies;
	public Text TextEnergy;
	public Text TextShots;
	public Text TextAccuracy;
	public Text TextKills;
	public Text TextHeadshots;
	public Text TextDeaths;

	public Color MedalInactive;
	public Color MedalTitleActive;
	public Color MedalDescriptionActive;
	public Color MedalIconDisabled;

	public Medal MedalLeader;
	public Medal MedalPunisher;
	public Medal MedalSharpshooter;
	public Medal MedalProfessional;

	public Image ScoreProgressBar;
	public Text TextProgress;
	public Image CurRank;
	public Image NextRank;
	public GameObject ExtraRankReward;

	/// <summary>
	/// Starts as an empty action so Close works before any stats are displayed. DisplayRankProgress
	/// replaces it with the rank-reward step.
	/// </summary>
	private Action onClose = () => {};

	public void DisplayBattleStats() {
		TextScore.text = SmartFoxConnection.LoggedInUser.BattleStats.Score.ToString();
		TextExperience.text = SmartFoxConnection.LoggedInUser.BattleStats.Experience.ToString();
		TextMoney.text = SmartFoxConnection.LoggedInUser.BattleStats.Money.ToString();
		TextRubies.text = SmartFoxConnection.LoggedInUser.BattleStats.Rubies.ToString();
		TextEnergy.text = SmartFoxConnection.LoggedInUser.BattleStats.Energy.ToString();
		TextShots.text = SmartFoxConnection.LoggedInUser.BattleStats.Shots.ToString();
		TextAccuracy.text = SmartFoxConnection.LoggedInUser.BattleStats.Accuracy + "%";
		TextKills.text = SmartFoxConnection.LoggedInUser.BattleStats.Kills.ToString();
		TextHeadshots.text = SmartFoxConnection.LoggedInUser.BattleStats.Headshots.ToString();
		TextDeaths.text = SmartFoxConnection.LoggedInUser.BattleStats.Deaths.ToString();

		// Each medal's bonus flag picks the active or inactive colours; see DisplayMedalStatus.
		DisplayMedalStatus(MedalLeader, SmartFoxConnection.LoggedInUser.BattleStats.BonusLeader);
		DisplayMedalStatus(MedalPunisher, SmartFoxConnection.LoggedInUser.BattleStats.BonusPunisher);
		DisplayMedalStatus(MedalSharpshooter, SmartFoxConnection.LoggedInUser.BattleStats.BonusSharpshooter);
		DisplayMedalStatus(MedalProfessional, SmartFoxConnection.LoggedInUser.BattleStats.BonusProfessional);

		// Level-ups are passed down as the callback, so they only run after the rank rewards shown
		// on Close.
		DisplayRankProgress(() => {
			DisplayLevelUps();
		});

		// Cleared only after every value has been read, so the dialog is not offered again for the
		// same battle.
		SmartFoxConnection.LoggedInUser.BattleStats.ShouldBeShown = false;
	}

	private void DisplayRankProgress(Action callback) {
		int curRank = SmartFoxConnection.LoggedInUser.BattleStats.OldRank;
		int curRankProgress = SmartFoxConnection.LoggedInUser.BattleStats.OldProgress;
		// Progress already held in the old rank plus this battle's score. It can exceed one or
		// more rank thresholds, which the recursion below consumes.
		int totalProgress = SmartFoxConnection.LoggedInUser.BattleStats.OldProgress + SmartFoxConnection.LoggedInUser.BattleStats.Score;
		// The placeholder assignment lets the lambda below call itself. C# needs a local to be
		// definitely assigned before a closure can capture it.
		Action fillRankProgressBar = () => {};
		fillRankProgressBar = () => {
			bool newRankReached = false;
			// Example: OldProgress 80, Score 50, threshold 100 gives a bar that starts at 0.8 and
			// a target of 1.3. The target is clamped to 1 and a new rank is flagged.
			float curBarProgress = (float) curRankProgress / SmartFoxConnection.ServerData.GetScoreForNextRank(curRank);
			float finalBarProgress = (float) totalProgress / SmartFoxConnection.ServerData.GetScoreForNextRank(curRank);
			if(finalBarProgress >= 1.0f) {
				finalBarProgress = 1.0f;
				newRankReached = true;
			}

			DisplayRanks(curRank);

			ScoreProgressBar.fillAmount = curBarProgress;
			ScoreProgressBar.DOFillAmount(finalBarProgress, 2.0f).OnComplete(() => {
				if(newRankReached) {
					// Continuing the example, totalProgress becomes 130 - 100 = 30 and the rank
					// goes up by one. The bar then refills from 0 toward 30 divided by the next
					// threshold.
					totalProgress -= SmartFoxConnection.ServerData.GetScoreForNextRank(curRank);
					curRankProgress = 0;
					curRank += 1;

					fillRankProgressBar();
				}
			});

			// Reassigned on every pass, but it always uses the pre-battle OldRank, so the reward
			// dialog starts from the rank held before the battle.
			onClose = () => {
				MainMenuController.Instance.DisplayRankRewards(SmartFoxConnection.LoggedInUser.BattleStats.OldRank, callback);
			};

			// The label counts down the score still needed. In the example it goes from 100 - 80 =
			// 20 to 100 - 130 = -30, which is clamped to 0.
			float progressValue = SmartFoxConnection.ServerData.GetScoreForNextRank(curRank) - curRankProgress;
			float finalProgressValue = SmartFoxConnection.ServerData.GetScoreForNextRank(curRank) - totalProgress;
			if(finalProgressValue < 0) finalProgressValue = 0;

			// SetOptions(true) snaps the tweened float to whole numbers, so the label shows
			// integers while it runs for the same 2 seconds as the bar.
			DOTween.To(() => progressValue, x => progressValue = x, finalProgressValue, 2.0f).SetOptions(true).OnUpdate(() => {
				TextProgress.text = progressValue.ToString("G10");
			});
		};

		fillRankProgressBar();
	}

	private void DisplayLevelUps() {
		// OldLevel is read before BattleStats is replaced on the next line; afterwards it would
		// come from a fresh object.
		int curLevel = SmartFoxConnection.LoggedInUser.BattleStats.OldLevel;
		int endLevel = SmartFoxConnection.LoggedInUser.Level;
		SmartFoxConnection.LoggedInUser.BattleStats = new BattleStats();

		Action checkDailies = () => {};
		checkDailies = () => {
			MainMenuController.Instance.CheckDailyMissionsCompletion();
		};

		if(endLevel > curLevel) {
			Action displayLevelUpDialog = () => {};
			// Shows one dialog per level gained, each opened from the previous one's callback. For
			// example, OldLevel 3 and Level 5 show level 4 and then level 5. Only the last dialog
			// leads on to the daily-mission check.
			displayLevelUpDialog = () => {
				curLevel += 1;
				if(curLevel < endLevel) {
					MainMenuController.Instance.DisplayLevelUpDialog(curLevel, displayLevelUpDialog);		
				}
				else {
					MainMenuController.Instance.DisplayLevelUpDialog(curLevel, () => {
						checkDailies();
					});	
				}
			};

			displayLevelUpDialog();
		}
		else {
			checkDailies();
		}
	}

	private void DisplayMedalStatus(Medal medal, bool isActive){
		medal.Title.color = isActive ? MedalTitleActive : MedalInactive;
		// The icon is reset to the disabled colour first, so an active medal visibly fades to
		// white over 1.5 seconds.
		medal.Icon.color = MedalIconDisabled;
		if(isActive) {
			medal.Icon.DOColor(Color.white, 1.5f);
		}
		medal.Description.color = isActive ? MedalDescriptionActive : MedalInactive;
	}

	private void DisplayRanks(int curRank) {
		// Rank numbers start at 1, so icon index curRank - 1 is used. Ranks above the number of
		// icons reuse the last icon.
		CurRank.sprite = curRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[curRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
		CurRank.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("user_rank_" + curRank);

		// The next rank is shown while curRank is at most PlayerRanks.Count. For example, with 10
		// entries, rank 10 still shows rank 11, while rank 11 shows the extra reward value
		// instead.
		if(curRank < SmartFoxConnection.ServerData.PlayerRanks.Count + 1) {
			NextRank.gameObject.SetActive(true);
			NextRank.sprite = curRank + 1 <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[curRank] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
			NextRank.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("user_rank_" + (curRank + 1));
			ExtraRankReward.SetActive(false);
		}
		else {
			NextRank.gameObject.SetActive(false);
			ExtraRankReward.SetActive(true);
			ExtraRankReward.GetComponentInChildren<Text>().text = SmartFoxConnection.ServerData.PlayerRankExtraReward.ToString();
		}
	}

	public void Close() {
		if(onClose != null){ onClose(); }
		gameObject.SetActive(false);	
	}
}
