/*
 * Builds a squad with its members and donation records from one SmartFox object. The constructor
 * reads the squad fields, then turns each squadMembers entry into a SquadMember and adds that
 * member's weekly and total scores to the squad totals. Those totals are sums computed only at
 * construction. Donation lists are read only when the object carries squadDonations. MaxMembers is
 * not stored; it is looked up in the server's squad level table on each read.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Squad class
/// </summary>
[System.Serializable]
    public class SquadData {
    public int SquadId;
    public string SquadName;
    /// <summary>
    /// The default of 1 is overwritten by the constructor from emblemIcon.
    /// </summary>
    public int Emblem = 1;
    public string Description;
    public int SquadType;
    public int DisplayedAward;
    public int GoldCups;
    public int SilverCups;
    public int BronzeCups;
    public int Level;
    public int UpgradeProgress;
    public int MembersCount;
    public List<SquadMember> SquadMembers = new List<SquadMember> ();
    /// <summary>
    /// The constructor never fills this list, so it starts empty.
    /// </summary>
    public List<SquadRequest> SquadRequests = new List<SquadRequest> ();
    public List<SquadDonation> SquadDonations = new List<SquadDonation> ();
    public List<SquadDonationTotal> SquadDonationsTotal = new List<SquadDonationTotal> ();

    public int WeeklyScore;
    public int TotalScore;

    public int MaxMembers {
        get {
            // Uses Level as the lookup into SquadLevels, so that level must exist in the table or
            // the read fails.
            return SmartFoxConnection.ServerData.SquadLevels[this.Level].MaxMembers;
        }
    }

    public SquadData (ISFSObject squadObject) {
        SquadId = squadObject.GetInt ("id");
        SquadName = squadObject.GetUtfString ("name");
        Description = squadObject.GetUtfString ("description");
        // The value is shifted down by one, so a server value of 1 is stored as 0.
        SquadType = squadObject.GetInt("squadType") - 1;
        Emblem = squadObject.GetInt ("emblemIcon");
        DisplayedAward = squadObject.GetInt ("displayedAward");
        GoldCups = squadObject.GetInt ("goldCups");
        SilverCups = squadObject.GetInt ("silverCups");
        BronzeCups = squadObject.GetInt ("bronzeCups");
        Level = squadObject.GetInt ("level");
        UpgradeProgress = squadObject.GetInt ("upgradeProgress");

        ISFSArray squadMembers = squadObject.GetSFSArray ("squadMembers");
        foreach (ISFSObject squadMemberSfsObject in squadMembers) {
            SquadMember squadMember = new SquadMember (squadMemberSfsObject);
            this.SquadMembers.Add (squadMember);
            // Totals start at zero and gain each member's score. For example, members with weekly
            // scores 10 and 25 give a WeeklyScore of 35.
            WeeklyScore += squadMember.WeeklyScore;
            TotalScore += squadMember.TotalScore;
        }

        // Set from the parsed list, not from a server field.
        this.MembersCount = this.SquadMembers.Count;

        // squadDonationsTotal is read only inside this check; without squadDonations, both
        // donation lists stay empty.
        if (squadObject.ContainsKey ("squadDonations")) {
            ISFSArray donations = squadObject.GetSFSArray ("squadDonations");
            foreach (ISFSObject donation in donations) {
                this.SquadDonations.Add (new SquadDonation (donation));
            }

            ISFSArray donationsTotal = squadObject.GetSFSArray ("squadDonationsTotal");
            foreach (ISFSObject donation in donationsTotal) {
                this.SquadDonationsTotal.Add (new SquadDonationTotal (donation));
            }
        }
    }
}

/// <summary>
/// Squad member
/// </summary>
[System.Serializable]
public class SquadMember {
    public int UserId;
    public bool IsOnline;
    public int ScoreRank;
    public int UserRank;
    public int FlagId;
    public int AvatarId;
    public string Name;
    public int SquadRank;
    public int WeeklyScore;
    public int TotalScore;

    public SquadMember (ISFSObject squadObject) {
        // The member's user id is read from the key id.
        this.UserId = squadObject.GetInt ("id");
        this.IsOnline = squadObject.GetBool ("isOnline");
        this.UserRank = squadObject.GetInt ("userRank");
        // Flag and avatar ids come from the flagIcon and avatarIcon keys.
        this.FlagId = squadObject.GetInt ("flagIcon");
        this.AvatarId = squadObject.GetInt ("avatarIcon");
        this.Name = squadObject.GetUtfString ("name");
        this.SquadRank = squadObject.GetInt ("squadRank");
        this.WeeklyScore = squadObject.GetInt ("weeklyScore");
        this.TotalScore = squadObject.GetInt ("totalScore");
    }
}

/// <summary>
/// Squad donation
/// </summary>
[System.Serializable]
public class SquadDonation {
    public int UserId;
    public string UserName;
    public int UserRank;
    public int AvatarId;
    public int Amount;
    public long Date;

    public SquadDonation (ISFSObject sfsObject) {
        this.UserId = sfsObject.GetInt ("userId");
        this.UserName = sfsObject.GetUtfString ("userName");
        this.UserRank = sfsObject.GetInt ("userRank");
        this.AvatarId = sfsObject.GetInt ("avatarId");
        this.Amount = sfsObject.GetInt ("amount");
        // Date stays a raw long, unlike the double dates elsewhere.
        this.Date = sfsObject.GetLong ("date");
    }
}

/// <summary>
/// Squad donation total
/// </summary>
[System.Serializable]
public class SquadDonationTotal {
    public int UserId;
    public int DonatorRank;
    public string UserName;
    public int UserRank;
    public int AvatarId;
    public int Amount;
    public long Date;

    public SquadDonationTotal (ISFSObject sfsObject) {
        this.UserId = sfsObject.GetInt ("userId");
        this.DonatorRank = sfsObject.GetInt ("donatorRank");
        this.UserName = sfsObject.GetUtfString ("userName");
        this.UserRank = sfsObject.GetInt ("userRank");
        this.AvatarId = sfsObject.GetInt ("avatarId");
        this.Amount = sfsObject.GetInt ("amount");
    }
}
