/*
 * Holds squad and player-history records that arrive from the SmartFox server. Every type here
 * except SquadRequest copies its fields out of an ISFSObject in its constructor, reading each
 * value under a fixed key. SquadRequest has no constructor, so its creator fills it field by
 * field; UserData, for example, sets only SquadId and UserId.
 */
using System;
using Sfs2X.Entities.Data;

/// <summary>
/// Request to join the squad
/// </summary>
[Serializable]
public class SquadRequest {
    /// <summary>
    /// Fields the creator leaves unset keep their defaults: zero, false or null, or 1 for FlagId
    /// and AvatarId.
    /// </summary>
    public int UserId;
    public string UserName;
    public int UserRank;
    public int FlagId = 1;
    public int AvatarId = 1;
    public bool IsOnline;
    public int Score;
    public int SquadId;
}

/// <summary>
/// Invite to join the squad
/// </summary>
[Serializable]
public class SquadInvite {
    public int SquadId;
    public int UserId;
    public int EmblemId = 1;
    public string SquadName;
    public int SquadScore;

    public SquadInvite (ISFSObject sfsObject) {
        this.SquadId = sfsObject.GetInt ("squadId");
        this.UserId = sfsObject.GetInt ("userId");
        this.EmblemId = sfsObject.GetInt ("emblemId");
        this.SquadName = sfsObject.GetUtfString ("squadName");
        this.SquadScore = sfsObject.GetInt ("squadScore");
    }
}

/// <summary>
/// Squad history
/// </summary>
public class SquadHistory {
    public int SquadId;
    public string SquadName;
    public double JoinDate;
    public double LeaveDate;
    public int SquadRank;

    public SquadHistory (ISFSObject sfsObject) {
        SquadId = sfsObject.GetInt ("squadId");
        SquadName = sfsObject.GetUtfString ("squadName");
        // Join and leave dates arrive as longs and are stored as doubles.
        JoinDate = (double)sfsObject.GetLong ("joinDate");
        LeaveDate = (double)sfsObject.GetLong ("leaveDate");
        SquadRank = sfsObject.GetInt ("squadRank");
    }
}

/// <summary>
/// Battle
/// </summary>
public class PlayerBattle {
    public double Date;
    public Constants.GameType GameType;
    public int MapId;
    public bool Victory;
    public int Score;
    public int Kills;
    public int Deaths;

    public PlayerBattle (ISFSObject sfsObject) {
        Date = (double)sfsObject.GetLong ("date");
        // The integer is cast straight to the enum, so a value with no named member is kept as a
        // bare number.
        GameType = (Constants.GameType)sfsObject.GetInt ("gameType");
        MapId = sfsObject.GetInt ("mapId");
        Victory = sfsObject.GetBool ("victory");
        Score = sfsObject.GetInt ("score");
        Kills = sfsObject.GetInt ("kills");
        Deaths = sfsObject.GetInt ("deaths");
    }
}

/// <summary>
/// Gift
/// </summary>
public class PlayerGift {
    public string GiverName;
    public int Money;
    public int Rubies;

    public PlayerGift (ISFSObject sfsObject) {
        GiverName = sfsObject.GetUtfString ("giverName");
        Money = sfsObject.GetInt ("money");
        Rubies = sfsObject.GetInt ("rubies");
    }
}
