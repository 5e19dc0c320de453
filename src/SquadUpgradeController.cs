/*
 * Drives the squad upgrade panel. When enabled, it shows the squad's name, level, current bonuses,
 * progress toward the next level, and a list of every level above 0. OnUpgrade donates the amount
 * in the input field after a confirmation; on server success it advances the local squad data
 * level by level and redraws. UpdateUpgradeAvailability enables the upgrade button only for a
 * positive whole amount. Squad values come from SquadInfoController.squadData, and level tables
 * come from the server data.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class SquadUpgradeController : MonoBehaviour {

    public SquadInfoController SquadController;

    public Text SquadName;
	public Text SquadLevel;
	public Text CurrentLevelBonuses;
	public Image SquadLevelEmblem;
	public Text SquadUpgradeProgress;
	public Image SquadUpgradeProgressBar;
	public InputField UpgradeMoneySpentInput;
    [SerializeField] private Button buttonUpgrade;
    [SerializeField] private GameObject upgradeActionGroup;
	public ScrollRect SquadUpgradeLevelsScrollView;
	public GameObject SquadUpgradeLevelDescriptionPrefab;

	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

	/// <summary>
	/// Both views are rebuilt each time the panel is shown, so they reflect the latest squadData.
	/// </summary>
	private void OnEnable() {
		DisplaySquadLevelInfo();
		DisplaySquadUpgradeLevels();
	}

	private void DisplaySquadLevelInfo() {
		SquadName.text = "[" + SquadController.squadData.SquadName + "]";
		SquadLevel.text = I2.Loc.LocalizationManager.GetTranslation("Squad/level") + " " + SquadController.squadData.Level;
		// SquadLevels is indexed by level, with entry 0 for level 0. This entry holds the current
		// MaxMembers and bonuses.
		SquadLevel squadLevel = SmartFoxConnection.ServerData.SquadLevels[SquadController.squadData.Level];

		if (SquadController.squadData.Level > 0) {
			SquadLevelEmblem.gameObject.SetActive(true);
			// Level n uses icon n-1, and levels at or past the icon count use the last icon. For
			// example, with 5 icons, levels 5 and 7 both use index 4.
			SquadLevelEmblem.sprite = SquadController.squadData.Level < IconRepository.Instance.SquadLevelEmblemIcons.Count ? 
				IconRepository.Instance.SquadLevelEmblemIcons[SquadController.squadData.Level - 1] :
				IconRepository.Instance.SquadLevelEmblemIcons[IconRepository.Instance.SquadLevelEmblemIcons.Count - 1];
		} else {
            SquadLevelEmblem.gameObject.SetActive(false);
        }

		if (SquadController.squadData.Level > 0) {
			CurrentLevelBonuses.gameObject.SetActive(true);
			// Each bonus line is appended only when its value is above 0.
			CurrentLevelBonuses.text =
				I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_size") + " " + squadLevel.MaxMembers +
				(squadLevel.BonusDamage > 0 ? "\n+ " + squadLevel.BonusDamage + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_damage") : "") +
				(squadLevel.BonusScore > 0 ? "\n+ " + squadLevel.BonusScore + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_score") : "") +
				(squadLevel.BonusWeaponUpgradeDiscount > 0 ? "\n- " + squadLevel.BonusWeaponUpgradeDiscount + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_discount") : "")
			;
		} else {
			CurrentLevelBonuses.gameObject.SetActive(false);
		}

		// The max level is SquadLevels.Count - 1. Below it, progress is counted against the next
		// level's MoneyRequired.
		if (SquadController.squadData.Level < SmartFoxConnection.ServerData.SquadLevels.Count - 1) {
			// not max level
			var nextLevels = SmartFoxConnection.ServerData.SquadLevels[SquadController.squadData.Level + 1];
			SquadUpgradeProgress.text = SquadController.squadData.UpgradeProgress + "/" + nextLevels.MoneyRequired;
			// For example, 250 out of 1000 scales the bar to 0.25 along x.
			float upgradeProgress = (float)SquadController.squadData.UpgradeProgress / nextLevels.MoneyRequired;
			SquadUpgradeProgressBar.transform.localScale = new Vector3(upgradeProgress, 1, 1);
			upgradeActionGroup.SetActive(true);
		} else {
			// At max level the bar is full and the donate controls are hidden.
			SquadUpgradeProgress.text = squadLevel.MoneyRequired + "/" + squadLevel.MoneyRequired;
            SquadUpgradeProgressBar.transform.localScale = new Vector3(1, 1, 1);
			upgradeActionGroup.SetActive(false);
        }

	}

	private void DisplaySquadUpgradeLevels() {
		// Destroy takes effect at the end of the frame, so childCount and the child indices stay
		// fixed during this loop.
		for (int idx = 0; idx < SquadUpgradeLevelsScrollView.content.childCount; idx++) {
			Destroy(SquadUpgradeLevelsScrollView.content.GetChild(idx).gameObject);
		}

		// skip 0 level
		for (int level = 1; level < SmartFoxConnection.ServerData.SquadLevels.Count; level++) {
			// Creates one entry for each level from 1 to Count-1.
			var go = Instantiate(SquadUpgradeLevelDescriptionPrefab, SquadUpgradeLevelsScrollView.content);
			SquadUpgradeLevelEntry entry = go.GetComponent<SquadUpgradeLevelEntry>();
			entry.DisplaySquadLevelInfo(level, SmartFoxConnection.ServerData.SquadLevels[level]);
		}
	}

	public void OnUpgrade() {
		// int.Parse throws on text that is not an integer, so this relies on the input holding
		// one.
		int moneySpent = int.Parse(UpgradeMoneySpentInput.text);
		var squad = SquadController.squadData;

		// Checked locally before the confirmation dialog. The server reply still decides success.
		if (SmartFoxConnection.LoggedInUser.Money < moneySpent) {
			menuController.DisplayErrorMessage(I2.Loc.LocalizationManager.GetTranslation("Messages/not_enough_money"));
			return;
		}

		menuController.DisplayConfirmationDialog(I2.Loc.LocalizationManager.GetTranslation("Squad/msg_confirm_donate"), () => {
			serverConnector.UpgradeSquad(squad.SquadId, moneySpent, result => {
				// On a reply without success, nothing changes locally.
				if (result.GetBool("success")) {
					MasterAudio.PlaySound("ui_upgrade_squad");
					squad.UpgradeProgress += moneySpent;

					if (squad.Level < SmartFoxConnection.ServerData.SquadLevels.Count - 1) {
						// Buys each level whose cost fits and carries the remainder over. For
						// example, from level 1 with progress 900, and costs of 1000 for level 2
						// and 1500 for level 3, donating 2000 gives 2900. Subtracting 1000 reaches
						// level 2 with 1900 left, and subtracting 1500 reaches level 3 with 400
						// left.
						while (
							squad.Level < SmartFoxConnection.ServerData.SquadLevels.Count - 1 &&
							squad.UpgradeProgress >= SmartFoxConnection.ServerData.SquadLevels[squad.Level + 1].MoneyRequired
						) {
							squad.UpgradeProgress -= SmartFoxConnection.ServerData.SquadLevels[squad.Level + 1].MoneyRequired;
							squad.Level = squad.Level + 1;
						}

						// Keeps the logged-in user's cached squad level in step with the new
						// level.
						SmartFoxConnection.LoggedInUser.SquadLevel = squad.Level;
					}

					// Redraws from local data at once, then requests fresh squad info.
					DisplaySquadLevelInfo();
					SquadController.GetSquadInfoFromServer();
				}
			});
		}, () => {});
	}

	public void UpdateUpgradeAvailability() {
		// Empty input disables the button.
		if (UpgradeMoneySpentInput.text.Length == 0) {
            buttonUpgrade.interactable = false;
            return;
        }
        // Text that is not an int (a lone "-", a number past int range) counts as 0.
        int.TryParse(UpgradeMoneySpentInput.text, out int moneySpent);
        buttonUpgrade.interactable = moneySpent > 0;
    }
}
