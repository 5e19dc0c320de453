using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// The member-list half of SquadInfoController: redraws the members from getSquadMembers.
/// </summary>
public partial class SquadInfoController
{
    /// <summary>
    /// Reply to getSquadMembers, passed by GetSquadMembersFromServer. On success the member rows
    /// are rebuilt from "squadMembers" the same way OnSquadInfoReceived builds them; on failure the
    /// old rows stay.
    /// </summary>
    void OnSquadMembersReceived(ISFSObject result)
    {
        if (result.GetBool("success"))
        {
            for (int i = 0; i < MembersScrollView.content.childCount; i++)
            {
                Destroy(MembersScrollView.content.GetChild(i).gameObject);
            }

            // Positions start at 1 for the first member, as in OnSquadInfoReceived.
            int index = 0;
            foreach (ISFSObject memberData in result.GetSFSArray("squadMembers"))
            {
                index++;
                SquadMember member = new SquadMember(memberData);
                var memberObject = GameObject.Instantiate(MemberEntryPrefab, MembersScrollView.content);
                memberObject.GetComponent<SquadMemberEntry>().SquadController = this;
                memberObject.GetComponent<SquadMemberEntry>().userId = member.UserId;
                memberObject.GetComponent<SquadMemberEntry>().SetupMemberData(member, index);
            }
        }
    }
}
