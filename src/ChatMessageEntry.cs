using System;
using UnityEngine;

/// <summary>
/// One message row of ChatRoomController: the squad chat's row (SquadChatMessageEntry), which the
/// squad room shows as it is. In the global room there is no squad rank, and the sender's name
/// carries the squad tag instead.
/// </summary>
public class ChatMessageEntry : SquadChatMessageEntry
{
    public void SetupMessageData(ChatMessage message, bool isSquadRoom)
    {
        SquadRank.gameObject.SetActive(isSquadRoom);
        if (isSquadRoom)
        {
            DisplayMessage(message);
            return;
        }

        // Ranks are 1-based; a rank beyond the icon list falls back to the last icon.
        UserRank.sprite = message.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[message.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(message.AvatarId);
        UserName.text = (string.IsNullOrEmpty(message.SquadName) ? "" : "<color=" + Constants.TEXT_ATTRIBUTE_SQUADCOLOR + ">[" + message.SquadName + "]</color> ") + message.UserName;
        Message.text = message.Message;

        // The timestamp is in milliseconds since the Unix epoch (UTC); shown as local time then
        // date, e.g. 14:05 2024.03.01.
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(message.Timestamp).ToLocalTime();
        Time.text = string.Format("{0:HH:mm}", dateTime) + " " + string.Format("{0:yyyy.MM.dd}", dateTime);
    }
}
