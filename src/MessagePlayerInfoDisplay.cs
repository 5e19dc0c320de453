/*
 * Fills one player row in a message with the avatar from IconRepository, the printed name, and a
 * team marker whose stroke shows the team colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePlayerInfoDisplay : MonoBehaviour
{
    public Image ImageAvatar;
    public Text TextName;
    public GameObject TeamMarker;
    public Image ImageStroke;

    [Header("Colors")]
    public Color ColorTeamAlpha;
    public Color ColorTeamBravo;

    public void DisplayPlayerInfo(PlayerInGame player)
    {

        ImageAvatar.sprite = IconRepository.Instance.GetAvatarIcon(player.Avatar);

        TextName.text = player.PrintName;

        // Red uses ColorTeamAlpha and Blue uses ColorTeamBravo; None hides the marker and leaves
        // the stroke colour as it was. Any other team value changes neither.
        switch (player.Team)
        {
            case Constants.PlayerTeam.None:
                TeamMarker.SetActive(false);
                break;
            case Constants.PlayerTeam.Red:
                TeamMarker.SetActive(true);
                ImageStroke.color = ColorTeamAlpha;
                break;
            case Constants.PlayerTeam.Blue:
                TeamMarker.SetActive(true);
                ImageStroke.color = ColorTeamBravo;
                break;
        }
    }
}
