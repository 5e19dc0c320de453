/*
 * Fills a reward dialog from a LevelReward and a message. The money and diamond rows are shown
 * only for positive amounts, while their text is set either way. All three booster labels show
 * reward.Boosters. Close hides the dialog and then invokes OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardDialogController : MonoBehaviour 
{
	public Text Message;
	public GameObject RewardMoney;
	public GameObject RewardDiamonds;
	public Text BoosterAdrenaline;
	public Text BoosterOneshot;
	public Text BoosterTracker;

	public Action OnClose;

	public void DisplayReward(LevelReward reward, string message)
	{
		Message.text = message;
		RewardMoney.SetActive (reward.Money > 0);
		RewardMoney.GetComponentInChildren<Text> ().text = reward.Money.ToString ();

		RewardDiamonds.SetActive (reward.Diamonds > 0);
		RewardDiamonds.GetComponentInChildren<Text> ().text = reward.Diamonds.ToString ();

		BoosterAdrenaline.text = reward.Boosters.ToString ();
		BoosterOneshot.text = reward.Boosters.ToString ();
		BoosterTracker.text = reward.Boosters.ToString ();
	}

	public void Close()
	{
		gameObject.SetActive (false);
		OnClose ();
	}
}
