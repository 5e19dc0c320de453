/*
 * Fills one row of the personal rankings with a player's position, rank, flag, avatar, name and
 * score. When the row is clicked, it passes the stored user id to PointerClick.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PersonalRankingEntry : MonoBehaviour, IPointerClickHandler {

	public int userId;

	public Image OnlineMarker;
	public Text Ranking;
	public Text UserRank;
	public Image Flag;
	public Image Avatar;
	public Text Name;
	public Text Score;

	public Action<int> PointerClick;

	public void SetupEntryData(int id, bool isOnline, int ranking, int userRank, int flagId, int avatarId, string userName, string squadName, int score) {
		this.userId = id;
		OnlineMarker.gameObject.SetActive(isOnline);
		Ranking.text = ranking.ToString();
		UserRank.text = userRank.ToString();
		// FlagId starts at 1, as in the squad rows, so flag 1 is FlagIcons[0].
		Flag.sprite = IconRepository.Instance.FlagIcons[flagId - 1];
		Avatar.sprite = IconRepository.Instance.GetAvatarIcon(avatarId);
		// A squad name is put in front in brackets, e.g. squad Alpha and user player1 give
		// "[Alpha] player1"; with no squad only the user name shows.
		Name.text = (string.IsNullOrEmpty(squadName) ? "" : ("[" + squadName + "] ")) + userName;
		Score.text = score.ToString();
	}

	public void OnPointerClick(PointerEventData eventData) {
		PointerClick(userId);
	}

}
