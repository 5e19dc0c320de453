/*
 * Fills one row of the event ranking list from a server entry and reports the row's user id
 * through OnClick when the row is tapped.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventRankingUserItem : MonoBehaviour, IPointerClickHandler
{
    public Text Ranking;
    public Text UserName;
    public Image ImageAvatar;
    public Image ImageRank;
    public Text Score;
    public Image ImageCup;

    /// <summary>
    /// Defaults to an empty handler, so a click before a handler is assigned does nothing.
    /// </summary>
    public Action<int> OnClick = (id) => { };
    private int userId;

    public void DisplayUserInfo(ISFSObject userEntry)
    {
        this.gameObject.SetActive(true);
        int rankNumber = userEntry.GetInt("ranking");
        this.userId = userEntry.GetInt("id");

        this.Ranking.text = rankNumber + "";
        // Rich-text tags draw the logged-in user's name in yellow and put a squad name in
        // brackets, in its own color, before the name; an empty squad name adds no prefix.
        string printName = (this.userId == SmartFoxConnection.LoggedInUser.UserId) ? "<color=\"yellow\">" + userEntry.GetUtfString("name") + "</color>" : userEntry.GetUtfString("name");
        this.UserName.text = ((userEntry.GetUtfString("squadName") != "") ? "<color=\"#0BC8F9FF\">[" + userEntry.GetUtfString("squadName") + "]</color> " : "") + printName;
        this.ImageAvatar.sprite = IconRepository.Instance.GetAvatarIcon(userEntry.GetInt("avatarId"));
        Avatar avatar = SmartFoxConnection.ServerData.Avatars[userEntry.GetInt("avatarId")];
        ImageAvatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatar.Effect);

        this.ImageRank.sprite = IconRepository.Instance.GetUserRankIcon(userEntry.GetInt("rank"));
        this.Score.text = userEntry.GetInt("score") + "";

        // The logged-in user's rank and score are also drawn in yellow.
        if (this.userId == SmartFoxConnection.LoggedInUser.UserId)
        {
            this.Ranking.color = Color.yellow;
            this.Score.color = Color.yellow;
        }
        this.ImageCup.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        this.OnClick.Invoke(this.userId);
    }
}
