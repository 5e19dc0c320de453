/*
 * Fills one row of a squad history list from a SquadHistory record: the name, the join-to-leave
 * dates in local time and the localized squad rank. Click passes the stored squad ID to OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SquadHistoryEntry : MonoBehaviour {

	public Text Name;
	public Text Dates;
	public Text Rank;

	public MainMenuController menuController;

	private int squadId;
	public Action<int> OnClick = id => {};

	public void SetupHistoryData(SquadHistory history) {
		Name.text = history.SquadName;

		DateTime joinDate, leaveDate;
		DateTime unixStart = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// JoinDate and LeaveDate are Unix epoch milliseconds. For example, 86400000 gives
		// 02/01/1970 UTC before the conversion to local time.
		unixStart = unixStart.AddMilliseconds(history.JoinDate);
		joinDate = unixStart.ToLocalTime();

		// Resets to the epoch, because the earlier AddMilliseconds result was assigned back into
		// unixStart.
		unixStart = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		unixStart = unixStart.AddMilliseconds(history.LeaveDate);
		leaveDate = unixStart.ToLocalTime();

		string joinDateString = String.Format("{0:dd/MM/yyyy}", joinDate).ToUpper();
		// A LeaveDate of 0 shows as an open range, "DD/MM/YYYY - ...".
		string leaveDateString = history.LeaveDate == 0 ? "..." : String.Format("{0:dd/MM/yyyy}", leaveDate).ToUpper();
		Dates.text = joinDateString+ " - " +leaveDateString;
		Rank.text = I2.Loc.LocalizationManager.GetTranslation("squad_rank_" + history.SquadRank);
		squadId = history.SquadId;
	}

	public void Click() {
		OnClick(squadId);
	}
}
