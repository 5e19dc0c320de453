/*
 * Models a pre-game room and the players in a running match, both built from SmartFox objects.
 * GameRoom keeps a player list plus a separate Owner reference. AddOwner puts the owner into that
 * list, so Owner is also one of the Players, and Clear empties both. GameRoomPlayer and
 * PlayerInGame copy appearance and equipment ids from fixed keys, and their PrintName properties
 * build a display name with the squad tag in front. PlayerInGame refreshes its score fields later
 * through UpdateScoringStats and names bots through LocalizationManager instead of the sent name.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Game room
/// </summary>
[Serializable]
public class GameRoom {
    public List<GameRoomPlayer> Players = new List<GameRoomPlayer> ();
    public GameRoomPlayer Owner;

    /// <summary>
    /// Clear room
    /// </summary>
    public void Clear () {
        // Owner is dropped along with the list, so no earlier owner is left behind when the room
        // is filled again.
        this.Owner = null;
        this.Players.Clear ();
    }

    /// <summary>
    /// Add owner
    /// </summary>
    /// <param name="owner">owner</param>
    public void AddOwner (GameRoomPlayer owner) {
        // Nothing checks for an existing entry, so calling this twice with the same player lists
        // that player twice.
        this.Players.Add (owner);
        this.Owner = owner;
    }
}

/// <summary>
/// Game room player
/// </summary>
[Serializable]
public class GameRoomPlayer {
    public int Id;
    public string Name;
    public string PrintName
    {
        get
        {
            // Wraps the bracketed squad in a Unity rich-text color tag. If SquadName is null or
            // empty, only Name is returned. For example, squad S1 and name P1 give the colored
            // [S1] followed by P1.
            return (string.IsNullOrEmpty(SquadName) ? "" : "<color=#0BC8F9FF>[" + SquadName + "]</color> ") + Name;
        }
    }
    public string SquadName;
    public int UserRank;
    public int Avatar;
    public int Face;
    public int Head;
    public int HelmetLevel;
    public int Body;
    public int Arms;
    public int Legs;
    public int Weapon;
    public int WeaponLevel;
    public int Charm;
    public int Bullets;
    public int Camouflage;
    public bool Joined;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sfsObject">sfs object</param>
    public GameRoomPlayer (ISFSObject sfsObject) {
        Id = sfsObject.GetInt ("id");
        Name = sfsObject.GetUtfString ("name");
        SquadName = sfsObject.GetUtfString ("squadName");
        UserRank = sfsObject.GetInt ("rank");
        Avatar = sfsObject.GetInt ("avatar");
        Face = sfsObject.GetInt ("face");
        Head = sfsObject.GetInt ("head");
        HelmetLevel = sfsObject.GetInt ("helmetLevel");
        Body = sfsObject.GetInt ("body");
        Arms = sfsObject.GetInt ("arms");
        Legs = sfsObject.GetInt ("legs");
        Weapon = sfsObject.GetInt ("weapon");
        WeaponLevel = sfsObject.GetInt ("weaponLevel");
        Charm = sfsObject.GetInt ("charm");
        Bullets = sfsObject.GetInt ("bullets");
        Camouflage = sfsObject.GetInt ("camouflage");
        Joined = sfsObject.GetBool ("joined");
}

}

/// <summary>
/// Player in game
/// </summary>
[Serializable]
public class PlayerInGame {
    public int Id;
    public int UserId;
    public bool IsBot;
    public int BotNameId;
    public Constants.PlayerTeam Team;
    public string Name;
    public string SquadName;
    public int Rank;
    public int Avatar;
    public int MaxHealth;
    public int Score;
    public int Kills;
    public int Deaths;
    public bool WantsReplay;
    public int VengeanceTarget;
    public int Face;
    public int Head;
    public int Body;
    public int Arms;
    public int Legs;
    public int Weapon;
    public int WeaponLevel;
    public int HelmetLevel;
    public int Charm;
    public int Camouflage;
    public int Bullets;

    /// <summary>
    /// Leaves every field at its default value.
    /// </summary>
    public PlayerInGame () {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sfsObject">sfs object</param>
    public PlayerInGame (ISFSObject sfsObject) {
        Id = sfsObject.GetInt ("id");
        UserId = sfsObject.GetInt ("userId");
        IsBot = sfsObject.GetBool ("isBot");
        BotNameId = sfsObject.GetInt ("botNameId");
        // The integer from the server is cast directly to the team enum.
        Team = (Constants.PlayerTeam)sfsObject.GetInt ("team");
        Name = sfsObject.GetUtfString ("name");
        SquadName = sfsObject.GetUtfString ("squadName");
        Rank = sfsObject.GetInt ("rank");
        Avatar = sfsObject.GetInt ("avatar");
        MaxHealth = sfsObject.GetInt ("maxHealth");
        Score = sfsObject.GetInt ("score");
        Kills = sfsObject.GetInt ("kills");
        Deaths = sfsObject.GetInt ("deaths");
        VengeanceTarget = sfsObject.GetInt ("vengeanceTargetId");
        Face = sfsObject.GetInt ("face");
        Head = sfsObject.GetInt ("head");
        Body = sfsObject.GetInt ("body");
        Arms = sfsObject.GetInt ("arms");
        Legs = sfsObject.GetInt ("legs");
        Weapon = sfsObject.GetInt ("weapon");
        WeaponLevel = sfsObject.GetInt ("weaponLevel");
        HelmetLevel = sfsObject.GetInt ("helmetLevel");
        // Charm, camouflage and bullets are read from keys with an Id suffix, unlike the matching
        // GameRoomPlayer keys.
        Charm = sfsObject.GetInt ("charmId");
        Camouflage = sfsObject.GetInt ("camouflageId");
        Bullets = sfsObject.GetInt ("bulletsId");
        Debug.Log ("User id: " + UserId);
    }

    public string PrintName {
        get {
            if (!IsBot) {
                // Returns plain text with no color tag, unlike the GameRoomPlayer name.
                return (string.IsNullOrEmpty (SquadName) ? "" : "[" + SquadName + "] ") + Name;
            }
            // Bots ignore Name: the key is built from BotNameId plus one, so BotNameId 0 looks up
            // Ingame/bot_1.
            return LocalizationManager.GetTranslation ("Ingame/bot_" + (BotNameId + 1), true, 0, true, false, null, null);
        }
    }

    public string PrintNameNoSquad {
        get {
            if (!IsBot) {
                return Name;
            }
            return LocalizationManager.GetTranslation ("Ingame/bot_" + (BotNameId + 1), true, 0, true, false, null, null);
        }
    }

    /// <summary>
    /// Update scoring stats
    /// </summary>
    /// <param name="sfsObject">sfs object</param>
    public void UpdateScoringStats (ISFSObject sfsObject) {
        // Only score, kills, deaths and vengeance target are refreshed; identity and equipment
        // stay as they were first read.
        Score = sfsObject.GetInt ("score");
        Kills = sfsObject.GetInt ("kills");
        Deaths = sfsObject.GetInt ("deaths");
        VengeanceTarget = sfsObject.GetInt ("vengeanceTargetId");
    }
}
