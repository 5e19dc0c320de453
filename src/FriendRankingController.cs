/*
 * Loads the friend rankings whenever the panel is enabled and rebuilds the list from the response.
 * Clicking an entry passes its user id to the menu controller's user info panel, and the content
 * area stays hidden while data loads.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FriendRankingController : MonoBehaviour
{
    public GameObject ContentArea;

    public ScrollRect RankingsScrollView;
    public GameObject PersonalRankingEntryPrefab;

    public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        GetRankingsFromServer();
    }

    private void GetRankingsFromServer()
    {
        ContentArea.SetActive(false);
        serverConnector.GetFriendRankings((ISFSObject sfsObject) =>
        {
            // Destroy runs at the end of the frame, so the count doesn't shrink while this loop
            // runs.
            for (int i = 0; i < RankingsScrollView.content.childCount; i++)
            {
                Destroy(RankingsScrollView.content.GetChild(i).gameObject);
            }

            // Shared by all entries; each entry passes in its own user id.
            Action<int> onClickPlayerEntry = (int id) =>
            {
                OnUserSelected(id);
            };

            foreach (SFSObject rankingEntry in sfsObject.GetSFSArray("playerRankings"))
            {
                GameObject personalRanking = Instantiate(PersonalRankingEntryPrefab, RankingsScrollView.content);
                personalRanking.GetComponent<RankingPersonalEntryItem>().OnClick = onClickPlayerEntry;
                personalRanking.GetComponent<RankingPersonalEntryItem>().DisplayRankingEntryInfo(rankingEntry);
            }

            ContentArea.SetActive(true);
        });
    }

    public void OnUserSelected(int userId)
    {
        menuController.DisplayUserInfoPanel(userId);
    }
}
