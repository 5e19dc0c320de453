/*
 * Claim asks the server connector, found in the scene on Awake, to claim the daily diamonds
 * subscription, then hides the dialog.
 */
using UnityEngine;

public class DailyDiamondsSubscriptionDialogController : MonoBehaviour {

	private MainMenuServerConnector serverConnector;

	private void Awake() {
		serverConnector = FindObjectOfType<MainMenuServerConnector>();
	}

	public void Claim() {
		serverConnector.ClaimDailyDiamondsSubscription();
		gameObject.SetActive(false);
	}

}
