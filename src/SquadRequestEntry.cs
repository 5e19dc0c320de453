/*
 * Shows one request to join the squad: rank, flag and avatar icons, name and score, and records
 * the requester's user ID. Clicking the row opens that user's info panel. Accept and Decline call
 * parameterless callbacks, so the owner must bind each callback to its own request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class SquadRequestEntry : MonoBehaviour, IPointerClickHandler {
    public Image OnlineMarker;
	public Image Rank;
	public Image Flag;
	public Image Avatar;
	public Text Name;
	public Text Score;
	public int userId;

	public MainMenuController menuController;

	public Action OnAccept = () => {};
	public Action OnDecline = () => {};

	public void SetupRequestData(SquadRequest request) {
		// Ranks above the icon count use the last icon. FlagId is 1-based and has no fallback.
		Rank.sprite = request.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[request.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
		Flag.sprite = IconRepository.Instance.FlagIcons[request.FlagId - 1];
		Avatar.sprite = IconRepository.Instance.GetAvatarIcon(request.AvatarId);
		Name.text = request.UserName;
		Score.text = request.Score.ToString();
		userId = request.UserId;
	}

	public void OnPointerClick(PointerEventData eventData) {
		MainMenuController.Instance.DisplayUserInfoPanel(userId);
	}

	public void Accept() {
		OnAccept();
	}

	public void Decline() {
		OnDecline();
	}
}
