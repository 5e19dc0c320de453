using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupSelectSquadRank : MonoBehaviour
{
    public Button[] SquadRanks;

    /// <summary>
    /// Below commander, the caller only sees buttons for ranks below their own, the ranks
    /// SquadMemberEditEntry lets them give; e.g. rank 2 sees only the first button. The argument
    /// is not used.
    /// </summary>
    public void DisplayPermittedRanks(int memberSquadRank)
    {
        int index = 0;
        foreach (Button squadRank in SquadRanks)
        {
            // Index is 1-based, so button n corresponds to rank n.
            index++;
            if(SmartFoxConnection.LoggedInUser.SquadRank < Constants.SQUAD_RANK_COMMANDER && SmartFoxConnection.LoggedInUser.SquadRank <= index)
            {
                squadRank.gameObject.SetActive(false);
            }
            else
            {
                squadRank.gameObject.SetActive(true);
            }
        }
    }

    public Action<int> OnSelect = (squadRank) => { };

    public void SelectRank(int rank)
    {
        OnSelect(rank);
    }

}
