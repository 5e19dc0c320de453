/*
 * Renders one member row on the squad management screen and wires its rank dropdown and kick
 * button to callbacks. DisplayMemberInfo fills the icons and texts, tints the logged-in user's own
 * row, localizes the rank options and allows editing only for members ranked strictly below the
 * viewer. Rank choices go out as 1-based ranks through OnChangeRank, kicks through OnKick, and row
 * clicks through OnSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class SquadMemberEditEntry : MonoBehaviour, IPointerClickHandler {
    public Image OnlineMarker;
	public Text ScoreRanking;
	public Image UserRank;
	public Image Avatar;
	public Text Name;
	public Text Rank;
	public Dropdown DropdownRank;
	public Button ButtonChangeRank;
	public Button ButtonKick;
	public Color MyMemberEntryColor = new Color(1f, 0.8f, 0f);

	private int userId;

	public Action<int> OnSelect = id => {};
	public Action<int, int> OnChangeRank = (id, rank) => {};
	public Action<int> OnKick = id => {};

	public void DisplayMemberInfo(SquadMember member, int scoreRank) {
		ScoreRanking.text = scoreRank.ToString();
		// Ranks are 1-based, and ranks past the icon list reuse the last icon. For example, with
		// 10 icons, rank 3 shows index 2 and rank 12 shows index 9.
		UserRank.sprite = member.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[member.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];

		Avatar.sprite = IconRepository.Instance.GetAvatarIcon(member.AvatarId);
		// AvatarId indexes the server's avatar definitions, which supply the effect string for the
		// icon.
		var avatarDef = SmartFoxConnection.ServerData.Avatars[member.AvatarId];
		Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatarDef.Effect);

		Name.text = member.Name;
		Rank.text = I2.Loc.LocalizationManager.GetTranslation("squad_rank_" + member.SquadRank);
		userId = member.UserId;

		if(userId == SmartFoxConnection.LoggedInUser.UserId)
		{
			ScoreRanking.color = MyMemberEntryColor;
			Name.color = MyMemberEntryColor;
			Rank.color = MyMemberEntryColor;
		}

		// Option i (0-based) gets the text for rank i+1, so dropdown indices are squad ranks minus
		// one.
		int idx = 1;
		foreach (Dropdown.OptionData d in DropdownRank.options) {
			d.text = I2.Loc.LocalizationManager.GetTranslation("squad_rank_" + idx);
			idx++;
		}

		bool areValidChangeRank = SmartFoxConnection.LoggedInUser.UserId != userId && member.SquadRank < SmartFoxConnection.LoggedInUser.SquadRank;
		// A vice commander who may edit loses options 3 and 4 (ranks 4 and 5), leaving ranks 1 to
		// 3 selectable. The dropdown needs at least five options here.
		if (areValidChangeRank && SmartFoxConnection.LoggedInUser.SquadRank == Constants.SQUAD_RANK_VICE_COMMANDER) {
			// squad rank index
			DropdownRank.options.RemoveRange(
				3,
				2
			);
		}
		// Set before this call adds its listener, so showing the current rank does not fire the
		// listener added here.
		DropdownRank.value = member.SquadRank - 1;
		DropdownRank.interactable = areValidChangeRank;
		// Converts the 0-based dropdown index back to a 1-based rank.
		DropdownRank.onValueChanged.AddListener((int rank) => OnChangeRank(userId, rank + 1));

		// ButtonChangeRank stays hidden. The kick button appears under the same condition that
		// allows dropdown editing.
		ButtonChangeRank.gameObject.SetActive(false);
		ButtonKick.gameObject.SetActive(false);
		if(SmartFoxConnection.LoggedInUser.UserId != userId && member.SquadRank < SmartFoxConnection.LoggedInUser.SquadRank)
		{
			ButtonKick.gameObject.SetActive(true);
			ButtonKick.onClick.AddListener(() => OnKick(userId));
		}

	}

	public void OnPointerClick(PointerEventData eventData) {
		OnSelect(userId);
	}
}
