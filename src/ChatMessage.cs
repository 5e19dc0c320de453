/*
 * Builds one chat message from a SmartFox object by reading each field under a fixed key, so each
 * key must be present with the matching type.
 */
using System;
using Sfs2X.Entities.Data;

/// <summary>
/// Chat message
/// </summary>
[Serializable]
public class ChatMessage {
    public int UserId;
    public int UserRank;
    public string UserName;
    public int FlagId = 1;
    public int AvatarId = 1;
    public string SquadName = "";
    public int SquadRank;
    public string Message;
    public double Timestamp;

    public ChatMessage (ISFSObject sfsObject) {
        UserId = sfsObject.GetInt ("userId");
        UserRank = sfsObject.GetInt ("userRank");
        FlagId = sfsObject.GetInt ("flagId");
        AvatarId = sfsObject.GetInt ("avatarId");
        UserName = sfsObject.GetUtfString ("userName");
        SquadName = sfsObject.GetUtfString ("squadName");
        SquadRank = sfsObject.GetInt ("squadRank");
        Message = sfsObject.GetUtfString ("message");
        // The server sends the timestamp as a long, and it is stored as a double.
        Timestamp = (double)sfsObject.GetLong ("timestamp");
    }
}
