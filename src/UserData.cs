/*
 * Builds a user's profile from one SmartFox object. It copies counters and stats from fixed keys,
 * then parses nested arrays into weapons, squad requests, invites, squad history and battles.
 * While reading weapons it also records the active one, and the equipped helmet comes from a
 * nested object. The helper methods answer squad questions from the parsed data: membership is
 * judged by the squad id, and the request and invite checks scan their lists for a squad id.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// User Class
/// </summary>
[Serializable]
public class UserData {
    public int UserId;

    public string UserName;
    /// <summary>
    /// The constructor overwrites these defaults of 1; SquadEmblem keeps 1 only when its key is
    /// absent.
    /// </summary>
    public int Flag = 1;
    public int Avatar = 1;
    public int Level;
    public int VipStatus;
    public int Rank;
    public int Score;
    public int Battles;
    public int BattlesTeam;
    public int BattlesDuel;
    public int Wins;
    public int WinsTeam;
    public int WinsDuel;
    public int GoldCups;
    public int SilverCups;
    public int BronzeCups;
    public int GoldCupsSquad;
    public int SilverCupsSquad;
    public int BronzeCupsSquad;
    public int Kills;
    public int KillsHeadshots;
    public int HitsTaken;
    public int Deaths;
    public int Shots;
    public int ShotsHits;
    public bool IsOnline;
    public double LastLoggedOut;
    public int AchievementsObtained;
    public int ProfileViews;
    public int Squad;
    public string SquadName;
    public int SquadEmblem = 1;
    public int SquadRank;
    public List<UserWeapon> Weapons = new List<UserWeapon>();
    /// <summary>
    /// Stays null when no weapon is marked active.
    /// </summary>
    public UserWeapon ActiveWeapon;
    public int EquippedHelmetId;
    public int EquippedHelmetHitsTaken;
    public int EquippedHelmetLevel;
    public List<SquadRequest> SquadRequests = new List<SquadRequest>();
    public List<SquadInvite> SquadInvites = new List<SquadInvite>();
    public List<SquadHistory> SquadHistory = new List<SquadHistory>();
    public List<PlayerBattle> PlayerBattles = new List<PlayerBattle>();

    public UserData (ISFSObject serverObject) {
        UserId = serverObject.GetInt ("id");
        UserName = serverObject.GetUtfString ("name");
        Flag = serverObject.GetInt ("flagIcon");
        Avatar = serverObject.GetInt ("avatarIcon");
        Level = serverObject.GetInt ("level");
        VipStatus = serverObject.GetInt ("vipStatus");
        Rank = serverObject.GetInt ("rank");
        Score = serverObject.GetInt ("score");
        Battles = serverObject.GetInt ("battles");
        BattlesTeam = serverObject.GetInt ("battlesTeam");
        BattlesDuel = serverObject.GetInt ("battlesDuel");
        Wins = serverObject.GetInt ("wins");
        WinsTeam = serverObject.GetInt ("winsTeam");
        WinsDuel = serverObject.GetInt ("winsDuel");
        GoldCups = serverObject.GetInt ("goldCups");
        SilverCups = serverObject.GetInt ("silverCups");
        BronzeCups = serverObject.GetInt ("bronzeCups");
        GoldCupsSquad = serverObject.GetInt ("goldCupsSquad");
        SilverCupsSquad = serverObject.GetInt ("silverCupsSquad");
        BronzeCupsSquad = serverObject.GetInt ("bronzeCupsSquad");
        Kills = serverObject.GetInt ("kills");
        KillsHeadshots = serverObject.GetInt ("killsHeadshots");
        HitsTaken = serverObject.GetInt ("hitsTaken");
        Deaths = serverObject.GetInt ("deaths");
        Shots = serverObject.GetInt ("shots");
        ShotsHits = serverObject.GetInt ("shotsHits");
        IsOnline = serverObject.GetBool ("online");
        // The logout time arrives as a long and is stored as a double.
        LastLoggedOut = (double)serverObject.GetLong ("lastLoggedOut");
        AchievementsObtained = serverObject.GetInt ("achievementsObtained");
        ProfileViews = serverObject.GetInt ("profileViews");
        Squad = serverObject.GetInt ("squad");
        // squadName and squadEmblem are optional: missing keys give an empty name and emblem 1.
        SquadName = serverObject.ContainsKey ("squadName") ? serverObject.GetUtfString ("squadName") : "";
        SquadEmblem = serverObject.ContainsKey ("squadEmblem") ? serverObject.GetInt ("squadEmblem") : 1;
        SquadRank = serverObject.GetInt ("squadRank");

        //Weapons
        ISFSArray weapons = serverObject.GetSFSArray ("weapons");
        foreach (var item in weapons) {
            UserWeapon weapon = new UserWeapon (item as ISFSObject);
            // ActiveWeapon is the same object as its entry in Weapons.
            Weapons.Add (weapon);
            // Each active weapon overwrites the previous one, so if several are flagged, the last
            // one in the array wins.
            if (weapon.Active) {
                ActiveWeapon = weapon;
            }
        }

        //Balaclava
        ISFSObject activeHelmet = serverObject.GetSFSObject ("equippedHelmet");
        // The equipped helmet is a nested object, read under its own id, hitsTaken and level keys.
        EquippedHelmetId = activeHelmet.GetInt ("id");
        EquippedHelmetHitsTaken = activeHelmet.GetInt ("hitsTaken");
        EquippedHelmetLevel = activeHelmet.GetInt ("level");

        //Squad requests
        ISFSArray squadRequests = serverObject.GetSFSArray ("squadRequests");
        foreach (var request in squadRequests) {
            // Requests carry only the target squad id. UserId is this user's own id, and every
            // other field keeps its default.
            SquadRequest squadRequest = new SquadRequest ();
            squadRequest.SquadId = (request as ISFSObject).GetInt ("squadId");
            squadRequest.UserId = UserId;

            this.SquadRequests.Add (squadRequest);
        }

        //Squad invites
        ISFSArray squadInvites = serverObject.GetSFSArray ("squadInvites");
        // Each invite parses its own squad id, emblem, name and score.
        foreach (ISFSObject squadInviteSfsObject in squadInvites) {
            SquadInvite squadInvite = new SquadInvite (squadInviteSfsObject);

            this.SquadInvites.Add (squadInvite);
        }

        //Squad history
        ISFSArray squadHistory = serverObject.GetSFSArray ("squadHistory");
        foreach (ISFSObject squadHistorySfsObject in squadHistory) {
            SquadHistory history = new SquadHistory (squadHistorySfsObject);

            this.SquadHistory.Add (history);
        }

        //Player battles
        ISFSArray playerBattles = serverObject.GetSFSArray ("playerBattles");
        foreach (ISFSObject battle in playerBattles) {
            PlayerBattle playerBattle = new PlayerBattle (battle);
            this.PlayerBattles.Add (playerBattle);
        }
    }

    public bool IsSquadMember () {
        // Any positive squad id counts as membership; 0 or below means no squad.
        return this.Squad > 0;
    }

    public string GetPrintName () {
        // Membership, not the squad name, decides whether the colored tag is added. For example,
        // Squad 7 with SquadName S1 gives the tag [S1] before UserName, while Squad 0 gives just
        // UserName.
        return (this.IsSquadMember () ? "<color=#0BC8F9FF>[" + SquadName + "]</color> " : "") + UserName;
    }

    public bool HasSquadRequest (int squadId) {
        // Scans the list and stops at the first request for the squad; an empty list gives false.
        foreach (SquadRequest squadRequest in SquadRequests) {
            if (squadRequest.SquadId == squadId) {
                return true;
            }
        }

        return false;
    }

    public bool HasSquadInvite (int squadId) {
        // Runs the same scan over invites: true on the first matching squad id, false if none
        // match.
        foreach (SquadInvite squadInvite in SquadInvites) {
            if (squadInvite.SquadId == squadId) {
                return true;
            }
        }

        return false;
    }
}
