/*
 * Lists the logged-in user's squad invitations and handles accepting or declining them. Each
 * enable rebuilds the rows from the local SquadInvites list and marks the invites as seen, both
 * locally and on the server. Accept and decline go to the server, then reload the profile before
 * rebuilding, because the rows come from the profile data.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class InvitationsPanelController : MonoBehaviour {

	public ScrollRect ScrollRectInvitations;
	public GameObject PrefabInvitation;

	public void OnEnable() {
		DisplaySquadInvitations();
	}

	private void DisplaySquadInvitations() {
		Utils.RemoveChildrenFromTransform(ScrollRectInvitations.content);
		foreach(SquadInvite invitation in SmartFoxConnection.LoggedInUser.SquadInvites) {
			GameObject entry = Instantiate(PrefabInvitation, ScrollRectInvitations.content);
			SquadInviteEntry entryController = entry.GetComponent<SquadInviteEntry>();
			entryController.DisplayInvitation(invitation);
			entryController.OnAccept = AcceptInvitation;
			entryController.OnDecline = DeclineInvitation;
		}
		// Clearing the flag before UpdateNotificationsMarker lets the marker drop the new-invites
		// notice.
		SmartFoxConnection.LoggedInUser.NewSquadInvites = false;
		MainMenuController.Instance.UpdateNotificationsMarker();
		MainMenuServerConnector.Instance.SendCommandWithoutCallback("checkSquadInvites");
	}

	private void AcceptInvitation(int squadId) {
		MainMenuController.Instance.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_join"),
			delegate() {	// Yes
				MainMenuServerConnector.Instance.AcceptInvite(squadId, delegate(ISFSObject result) {
					// Only a successful join reloads the profile; on failure the list stays as it
					// is.
					if(result.GetBool("success")) {
						MainMenuServerConnector.Instance.ReloadProfileInfo(delegate() {
							MainMenuController.Instance.UpdateCurrentUserInfo();
							DisplaySquadInvitations();
						});
					}
				});
			},
			delegate() { // No

			}
		);
	}

	private void DeclineInvitation(int squadId) {
		// The result is not checked, so the profile reloads and the list redraws whatever the
		// server answers.
		MainMenuServerConnector.Instance.DeclineSquadInvitation(squadId, delegate(ISFSObject result) {
			MainMenuServerConnector.Instance.ReloadProfileInfo(delegate() {
				MainMenuController.Instance.UpdateCurrentUserInfo();
				DisplaySquadInvitations();
			});
		});
	}

}
