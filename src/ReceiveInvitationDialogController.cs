/*
 * Shows an incoming game invitation and passes the user's answer to the server connector. The
 * dialog closes after either answer.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveInvitationDialogController : MonoBehaviour
{
    public Text InviteText;

    private MainMenuServerConnector serverConnector;

    private void Awake()
    {
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
    }

    public void DisplayInvitationInfo(ISFSObject sfsObject)
    {
        // The % in the localized message is replaced by the inviter's name. A duel phrase is
        // appended when gameType equals Duel, and a party phrase otherwise.
        InviteText.text = LocalizationManager.GetTranslation("Battle/msg_invitation").Replace("%", sfsObject.GetUtfString("invitingUserName")) + " " +
            (sfsObject.GetInt("gameType") == (int)Constants.GameType.Duel ? LocalizationManager.GetTranslation("Battle/invite_duel") :
                                                              LocalizationManager.GetTranslation("Battle/invite_party"));
    }

    public void Accept()
    {
        serverConnector.AcceptGameInvitation();
        gameObject.SetActive(false);
    }

    public void Decline()
    {
        serverConnector.DeclineInvitation();
        gameObject.SetActive(false);
    }
}
