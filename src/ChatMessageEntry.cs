using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message row of ChatRoomController, in the global or the squad room. In the squad room it
/// shows the sender's squad rank and colours the message by it, as SquadChatMessageEntry does; in
/// the global room the sender's name carries the squad tag instead.
/// </summary>
public class ChatMessageEntry : MonoBehaviour
{
    public Image UserRank;
    public Image Avatar;
    public Text UserName;
    public Text SquadRank;
    public Text Time;
    public Text Message;

    /// <summary>
    /// Set by the chat room to open the sender's profile; the default does nothing.
    /// </summary>
    public Action OnClick = () => { };

    public void SetupMessageData(ChatMessage message, bool isSquadRoom)
    {
        // Ranks are 1-based; a rank beyond the icon list falls back to the last icon.
        UserRank.sprite = message.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[message.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(message.AvatarId);

        SquadRank.gameObject.SetActive(isSquadRoom);
        if (isSquadRoom)
        {
            UserName.text = message.UserName;
            SquadRank.text = LocalizationManager.GetTranslation("squad_rank_" + message.SquadRank);
            // SquadRankColors is indexed by squad rank minus one.
            Message.text = "<color=\"" + Constants.SquadRankColors[message.SquadRank - 1] + "\">" + message.Message + "</color>";
        }
        else
        {
            UserName.text = (string.IsNullOrEmpty(message.SquadName) ? "" : "<color=" + Constants.TEXT_ATTRIBUTE_SQUADCOLOR + ">[" + message.SquadName + "]</color> ") + message.UserName;
            Message.text = message.Message;
        }

        // The timestamp is in milliseconds since the Unix epoch (UTC); shown as local time then
        // date, e.g. 14:05 2024.03.01.
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(message.Timestamp).ToLocalTime();
        Time.text = string.Format("{0:HH:mm}", dateTime) + " " + string.Format("{0:yyyy.MM.dd}", dateTime);
    }

    public void Select()
    {
        OnClick();
    }
}
