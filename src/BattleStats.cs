/*
 * Gathers a player's battle results from server data objects. The first LoadFromSFS call, while
 * isEmpty is true, saves the logged-in user's rank, progress, level and experience as the Old
 * values and copies the counters. Later calls add their counters onto the running totals. Each
 * call resets the bonus flags from its own object alone.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class BattleStats
{
	public bool ShouldBeShown = false;

	public int OldRank = 0;
	public int OldProgress = 0;
	public int OldLevel = 0;
	public int OldExperience = 0;

	public int Score = 0;
	public int Experience = 0;
	public int Money = 0;
	public int Rubies = 0;
	public int Energy = 0;

	public int Shots = 0;
	public int Hits = 0;

	public int Kills = 0;
	public int Headshots = 0;
	public int Deaths = 0;

	public bool BonusLeader = false;    //Bonus for Leader
	public bool BonusPunisher = false;  //Bonus for Punisher
	public bool BonusSharpshooter = false;  //Bonus for Sharpshooter
	public bool BonusProfessional = false;  //Bonus for Professional

	public int Accuracy
	{
		get
		{
			// Whole percent, rounded down: 9 hits from 10 shots gives 90; no shots gives 0.
			return Shots == 0 ? 0 : Mathf.FloorToInt((float)Hits / Shots * 100);
		}
	}

	/// <summary>
	/// The first call reads SmartFoxConnection.LoggedInUser, so a user must be logged in by then.
	/// </summary>
	public void LoadFromSFS(ISFSObject sfsObj)
	{
		if (isEmpty)
		{
			OldRank = SmartFoxConnection.LoggedInUser.Rank;
			OldProgress = SmartFoxConnection.LoggedInUser.RankProgress;
			OldLevel = SmartFoxConnection.LoggedInUser.Level;
			OldExperience = SmartFoxConnection.LoggedInUser.Experience;
			Score = sfsObj.GetInt("score");
			Experience = sfsObj.GetInt("experience");
			Money = sfsObj.GetInt("money");
			Rubies = sfsObj.GetInt("rubies");
			Energy = sfsObj.GetInt("energy");

			Shots = sfsObj.GetInt("shots");
			Hits = sfsObj.GetInt("shotsHits");

			Kills = sfsObj.GetInt("kills");
			Headshots = sfsObj.GetInt("killsHeadshots");
			Deaths = sfsObj.GetInt("deaths");

			BonusLeader = sfsObj.GetBool("victory");
			// Five or more avengers set this flag; four clear it.
			BonusPunisher = sfsObj.GetInt("avengerCount") >= 5;
			BonusSharpshooter = Accuracy >= 90;
			BonusProfessional = sfsObj.GetInt("longestKillStreak") >= 3;

			// Clearing the flag keeps the Old snapshot from the first call and sends later calls
			// to the adding branch.
			isEmpty = false;
		}
		else
		{
			Score += sfsObj.GetInt("score");
			Experience += sfsObj.GetInt("experience");
			Money += sfsObj.GetInt("money");
			Rubies += sfsObj.GetInt("rubies");
			Energy += sfsObj.GetInt("energy");

			Shots += sfsObj.GetInt("shots");
			Hits += sfsObj.GetInt("shotsHits");

			Kills += sfsObj.GetInt("kills");
			Headshots += sfsObj.GetInt("killsHeadshots");
			Deaths += sfsObj.GetInt("deaths");

			// Each flag is overwritten rather than combined, so the last object loaded decides it.
			BonusLeader = sfsObj.GetBool("victory");
			BonusPunisher = sfsObj.GetInt("avengerCount") >= 5;
			// Accuracy here uses only this object, not the totals. For example, 9 hits from 10
			// shots gives 90 and sets the flag even if the summed accuracy is lower.
			int acc = Mathf.FloorToInt((float)sfsObj.GetInt("shotsHits") / (float)sfsObj.GetInt("shots") * 100f);
			BonusSharpshooter = acc >= 90;
			BonusProfessional = sfsObj.GetInt("longestKillStreak") >= 3;
		}

		Debug.Log("Score received: " + Score);
	}

	public bool isEmpty = true;
}
