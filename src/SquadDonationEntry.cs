/*
 * Shows one squad donation row: the donor's rank icon, avatar, name, amount, and local date and
 * time. A pointer click on the row passes the donor's user id to OnSelect.
 */
using DarkTonic.MasterAudio;
using Sfs2X.Entities.Data;
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SquadDonationEntry : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    public Image Rank;
    public Image Avatar;
    public Text UserName;
    public Text Amount;
    public Text Date;

    public Action<int> OnSelect = (id) => { };
    /// <summary>
    /// Holds the donor from the last DisplayDonationInfo call, so a click reports that donor; it is
    /// 0 before any display.
    /// </summary>
    private int userId;

    public void DisplayDonationInfo(SquadDonation donation)
    {
        // Ranks above the icon count clamp to the last icon, e.g. rank 15 with 10 icons uses index
        // 9.
        Rank.sprite = donation.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[donation.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(donation.AvatarId);
        UserName.text = donation.UserName;
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 1);
        // Date is read as milliseconds from a 1970 base and converted to local time before being
        // shown as 24-hour time, then date.
        dateTime = dateTime.AddMilliseconds((double)donation.Date).ToLocalTime();
        Amount.text = donation.Amount.ToString();
        Date.text = string.Format("{0:HH:mm}", dateTime) + " " + string.Format("{0:yyyy.MM.dd}", dateTime);
        userId = donation.UserId;
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        OnSelect(userId);
    }
}
