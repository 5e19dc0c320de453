/*
 * Fills one row of the squad level list with that level's emblem, localized title and bonuses. The
 * bonuses are split over two text fields: size and damage in the first, score and weapon discount
 * in the second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadUpgradeLevelEntry : MonoBehaviour {

	public Image SquadLevelEmblem;
    public Text SquadLevel;
	public Text LevelBonuses1;
	public Text LevelBonuses2;

	public void DisplaySquadLevelInfo(int level, SquadLevel levelData) {
		// Uses <=, so level n takes icon n-1 while one exists. For example, with 5 icons, levels 5
		// and 6 both take index 4. level must be at least 1.
		SquadLevelEmblem.sprite = level <= IconRepository.Instance.SquadLevelEmblemIcons.Count ? IconRepository.Instance.SquadLevelEmblemIcons[level - 1] : IconRepository.Instance.SquadLevelEmblemIcons[IconRepository.Instance.SquadLevelEmblemIcons.Count - 1];
		SquadLevel.text = I2.Loc.LocalizationManager.GetTranslation("Squad/level") + " " + level;

		LevelBonuses1.text =
			I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_size") + " " + levelData.MaxMembers +
			(levelData.BonusDamage > 0 ? "\n+ " + levelData.BonusDamage + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_damage") : "")
		;
		// Each optional bonus appears only when it is above 0. The score line ends with a newline,
		// so the discount follows on its own line.
		LevelBonuses2.text =
			(levelData.BonusScore > 0 ? "+ " + levelData.BonusScore + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_score") + "\n" : "") +
			(levelData.BonusWeaponUpgradeDiscount > 0 ? "- " + levelData.BonusWeaponUpgradeDiscount + "% " + I2.Loc.LocalizationManager.GetTranslation("Squad/upgrade_bonus_discount") : "");
	}
}
