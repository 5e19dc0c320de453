/*
 * Fills one chat row from a ChatMessage: rank icon, avatar, name, localized squad rank, message
 * text tinted by squad rank, and the local time it was sent. Select forwards a click to OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using System;
using Sfs2X.Entities;
using Sfs2X.Requests;
using I2.Loc;

public class SquadChatMessageEntry : MonoBehaviour
{
    public Image UserRank;
    public Image Avatar;
    public Text UserName;
    public Text SquadRank;
    public Text Time;
    public Text Message;
    public Action OnClick = () => { };
    public void DisplayMessage(ChatMessage message)
    {
        // Ranks beyond the icon count fall back to the last icon. With 10 icons, rank 3 uses index
        // 2 and rank 12 uses index 9.
        UserRank.sprite = message.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[message.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(message.AvatarId);
        UserName.text = message.UserName;
        // SquadRank is 1-based, so rank 1 takes SquadRankColors[0]; the rich-text color tag wraps
        // the whole message.
        Message.text = "<color=\"" + Constants.SquadRankColors[message.SquadRank - 1] + "\">" + message.Message + "</color>";
        // The localization key is built from the number, e.g. squad rank 3 looks up squad_rank_3.
        SquadRank.text = LocalizationManager.GetTranslation("squad_rank_" + message.SquadRank);

        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 1);
        // Timestamp is added as milliseconds to a base at the start of 1970; ToLocalTime treats
        // this unspecified-kind value as UTC.
        dateTime = dateTime.AddMilliseconds(message.Timestamp).ToLocalTime();
        // Shown as 24-hour time followed by the date.
        Time.text = string.Format("{0:HH:mm}", dateTime) + " " + string.Format("{0:yyyy.MM.dd}", dateTime);
    }

    public void Select()
    {
        OnClick();
    }
}
