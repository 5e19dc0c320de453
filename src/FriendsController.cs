/*
 * Rebuilds the friends list each time the panel is enabled. It empties the scroll content, asks
 * the server for friend rankings and adds one FriendEntry row per item of playerRankings, and
 * selecting a row opens that user's info panel.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class FriendsController : MonoBehaviour {

	public ScrollRect ScrollRectFriends;

	public GameObject PrefabFriendEntry;

	public void OnEnable() {
		LoadFriendsFromServer();
	}

	private void LoadFriendsFromServer() {
		// Clearing first stops rows from an earlier enable from staying next to the new ones.
		Utils.RemoveChildrenFromTransform(ScrollRectFriends.content);
		MainMenuServerConnector.Instance.GetFriendRankings(delegate(ISFSObject response) {
			ISFSArray sfsUsers = response.GetSFSArray("playerRankings");
			foreach(ISFSObject sfsFriend in sfsUsers) {
				GameObject entry = Instantiate(PrefabFriendEntry, ScrollRectFriends.content);
				entry.GetComponent<FriendEntry>().DisplayFriendData(sfsFriend);
				entry.GetComponent<FriendEntry>().OnSelect = MainMenuController.Instance.DisplayUserInfoPanel;
			}
		});
	}

}
