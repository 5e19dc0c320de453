/*
 * Shows the personal rankings panel: each enable hides the content area and requests player
 * rankings from the server, passing the reply to OnPlayerRankingsReceived.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public partial class PersonalRankingController : MonoBehaviour {

	public GameObject ContentArea;
	public ScrollRect RankingsScrollView;

	public GameObject PersonalRankingEntryPrefab;

	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

	private void OnEnable() {
		GetRankingsFromServer();
	}

	private void GetRankingsFromServer() {
		ContentArea.SetActive(false);
		serverConnector.GetPlayerRankings(OnPlayerRankingsReceived);
	}

	/// <summary>
	/// Opens the info panel of the given user through the menu controller.
	/// </summary>
	public void OnUserSelected(int userId) {
		menuController.DisplayUserInfoPanel(userId);
	}

	private void OnRankingEntryClicked(int id) {
		OnUserSelected(id);
	}

}
