/*
 * Shows one row of squad donation totals: the donor's place number, rank icon, avatar, name and
 * amount. Clicking the row passes the donor's user id to OnSelect.
 */
using DarkTonic.MasterAudio;
using Sfs2X.Entities.Data;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SquadDonationTotalEntry : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{

    public Text DonatorRank;
    public Image Rank;
    public Image Avatar;
    public Text UserName;
    public Text Amount;
    public Action<int> OnSelect = (id) => { };
    private int userId;

    public void DisplayDonationInfo(SquadDonationTotal donation)
    {
        // DonatorRank is only printed as a number, while UserRank is used below solely to pick an
        // icon.
        DonatorRank.text = donation.DonatorRank.ToString();
        // Ranks above the icon count clamp to the last icon, e.g. rank 15 with 10 icons uses index
        // 9.
        Rank.sprite = donation.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[donation.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(donation.AvatarId);
        UserName.text = donation.UserName;
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 1);
        dateTime = dateTime.AddMilliseconds((double)donation.Date).ToLocalTime();
        Amount.text = donation.Amount.ToString();
        // Stored so OnPointerClick reports the donor from the most recent display, or 0 before any
        // display.
        userId = donation.UserId;
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        OnSelect(userId);
    }
}
