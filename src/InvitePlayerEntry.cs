/*
 * Shows one invitable player row built from a server object. A click on its invite button is
 * forwarded as the player's id through OnInvite.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class InvitePlayerEntry : MonoBehaviour
{
    public Image UserRank;

    public Image Avatar;

    public Text Name;

    public Text TextReasonUnavailable;

    public Button ButtonInvite;

    public Action<int> OnInvite = (int id) => { };

    private int userId;

    private bool available;

    public void DisplayPlayerInfo(ISFSObject sfsObject)
    {
        userId = sfsObject.GetInt("id");
        UserRank.sprite = sfsObject.GetInt("rank") <= IconRepository.Instance.RankIcons.Count ?
            IconRepository.Instance.RankIcons[sfsObject.GetInt("rank") - 1] :
            IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];

        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(sfsObject.GetInt("avatar"));

        // A non-empty squad name appears as a coloured bracketed tag before the player's name; an
        // empty one adds nothing.
        Name.text = (sfsObject.GetUtfString("squadName").Equals("") ? "":
                      "<color=#0BC8F9FF>[" + sfsObject.GetUtfString("squadName") + "]</color> ") +
                      sfsObject.GetUtfString("name");

        // Unavailable players get no invite button. They see instead the reason text mapped from
        // the server's reason code.
        available = sfsObject.GetBool("available");
        ButtonInvite.gameObject.SetActive(available);
        TextReasonUnavailable.gameObject.SetActive(!available);
        if (!available) TextReasonUnavailable.text = Constants.GetReasonCannotInvite(sfsObject.GetInt("reasonCannotInvite"));
    }

    public void Invite()
    {
        // The stored availability also guards the call, so an unavailable row never sends its id.
        if (available) OnInvite(userId);
    }
}
