/*
 * Displays one read-only squad member row: the online marker, score position, rank, flag and
 * avatar icons, name, localized rank, and weekly and total scores. The text of the logged-in
 * user's own row is tinted. A click forwards the userId field to
 * SquadInfoController.OnMemberSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SquadMemberEntry : MonoBehaviour, IPointerClickHandler {

	public static string[] SquadRanks = {
		"РЯДОВОЙ",
		"БОЕЦ",
		"ОФИЦЕР",
		"ЗАМ. КОМАНДИРА",
		"КОМАНДИР",
	};

    public SquadInfoController SquadController;

    public Image OnlineMarker;
	public Text ScoreRanking;
	public Image UserRank;
	public Image Flag;
	public Image Avatar;
	public Text Name;
	public Text Rank;
	public Text WeeklyScore;
	public Text TotalScore;
	public int userId;
	public Color MyMemberEntryColor = new Color(1f, 0.8f, 0f);

	public void SetupMemberData(SquadMember member, int scoreRank) {
        OnlineMarker.enabled = member.IsOnline;
		ScoreRanking.text = scoreRank.ToString();
		// Ranks start at 1, and ranks past the icon list fall back to the last icon. For example,
		// with 10 icons, rank 15 uses index 9.
		UserRank.sprite = member.UserRank <= IconRepository.Instance.RankIcons.Count ? IconRepository.Instance.RankIcons[member.UserRank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
		// FlagId is 1-based and has no fallback, so it must lie within the flag list.
		Flag.sprite = IconRepository.Instance.FlagIcons[member.FlagId - 1];

		Avatar.sprite = IconRepository.Instance.GetAvatarIcon(member.AvatarId);
		// AvatarId indexes the server's avatar definitions, whose Effect string styles the avatar
		// icon.
		var avatarDef = SmartFoxConnection.ServerData.Avatars[member.AvatarId];
		Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatarDef.Effect);

		Name.text = member.Name;
		Rank.text = I2.Loc.LocalizationManager.GetTranslation("squad_rank_" + member.SquadRank);
		WeeklyScore.text = member.WeeklyScore.ToString();
		TotalScore.text = member.TotalScore.ToString();

		// This compares the userId field, which the caller sets before this call.
		if(userId == SmartFoxConnection.LoggedInUser.UserId)
		{
			ScoreRanking.color = MyMemberEntryColor;
			Name.color = MyMemberEntryColor;
			Rank.color = MyMemberEntryColor;
			WeeklyScore.color = MyMemberEntryColor;
			TotalScore.color = MyMemberEntryColor;
		}
	}

	/// <summary>
	/// This sends the userId field, which the caller sets with the row's member.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
		SquadController.OnMemberSelected(userId);
	}
}
