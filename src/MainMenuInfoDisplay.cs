/*
 * Shows the stored money, diamonds, energy and score counts from PlayerPrefs, each 0 when its key
 * is missing, set once on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuInfoDisplay : MonoBehaviour {

	public Text MoneyDisplay;
	public Text DiamondsDisplay;
	public Text EnergyDisplay;
	public Text ScoreDisplay;

	void Awake () {
		MoneyDisplay.text = PlayerPrefs.GetInt("Money", 0).ToString();
		DiamondsDisplay.text = PlayerPrefs.GetInt("Diamonds", 0).ToString();
		EnergyDisplay.text = PlayerPrefs.GetInt("Energy", 0).ToString();
		ScoreDisplay.text = PlayerPrefs.GetInt("Score", 0).ToString();
	}

}
