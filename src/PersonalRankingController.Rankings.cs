using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// The reply half of PersonalRankingController: builds the player ranking from getPlayerRankings.
/// </summary>
public partial class PersonalRankingController
{
    /// <summary>
    /// Reply to getPlayerRankings, passed by GetRankingsFromServer. The old rows are cleared here,
    /// so the previous list stays until new data exists; the rows are the same as in the friend
    /// ranking, and the content area hidden by the request is shown again.
    /// </summary>
    private void OnPlayerRankingsReceived(ISFSObject result)
    {
        for (int i = 0; i < RankingsScrollView.content.childCount; i++)
        {
            Destroy(RankingsScrollView.content.GetChild(i).gameObject);
        }

        foreach (SFSObject rankingEntry in result.GetSFSArray("playerRankings"))
        {
            GameObject personalRanking = Instantiate(PersonalRankingEntryPrefab, RankingsScrollView.content);
            personalRanking.GetComponent<RankingPersonalEntryItem>().OnClick = OnRankingEntryClicked;
            personalRanking.GetComponent<RankingPersonalEntryItem>().DisplayRankingEntryInfo(rankingEntry);
        }

        ContentArea.SetActive(true);
    }
}
