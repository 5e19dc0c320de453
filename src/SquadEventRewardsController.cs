/*
 * Builds the current squad event's score rewards and ranking rewards from the server data cached
 * on the client. Both lists are rebuilt on each enable. Claiming a score reward asks the server,
 * and on success the reward id is recorded locally and the score list is rebuilt. Selecting a
 * ranking reward opens the details popup.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SquadEventRewardsController : MonoBehaviour
{
    public ScrollRect ScoreRewardsScrollView;
    public GameObject ScoreRewardItemPrefab;

    public ScrollRect RankingRewardsScrollView;
    public GameObject RankingRewardItemPrefab;
    public PopupRankingRewardDetailsController PopupRankingRewardDetails;

    public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        DisplayScoreRewards();
        DisplayRankingRewards();
    }

    private void DisplayScoreRewards()
    {
        for (int i = 0; i < ScoreRewardsScrollView.content.childCount; i++)
        {
            Destroy(ScoreRewardsScrollView.content.GetChild(i).gameObject);
        }

        // One handler shared by all score reward items, called with the reward id to claim.
        Action<int> onClaimButtonClick = (int rewardId) =>
        {
            serverConnector.ClaimSquadEventScoreReward(rewardId, (ISFSObject result) =>
            {
                // On success the id joins ClaimedSquadEventRewards before the rebuild, so the new
                // items can see it; on failure nothing changes.
                if (result.GetBool("success"))
                {
                    SmartFoxConnection.LoggedInUser.ClaimedSquadEventRewards.Add(rewardId);
                    DisplayScoreRewards();
                }
            });
        };

        // Comes from cached server data, not a fresh request, so the list matches what was loaded
        // earlier.
        foreach (ServerEventScoreReward reward in SmartFoxConnection.ServerData.CurrentSquadEvent.ScoreRewards)
        {
            GameObject scoreReward = Instantiate(ScoreRewardItemPrefab, ScoreRewardsScrollView.content);
            scoreReward.GetComponent<ScoreRewardItem>().OnClaim = onClaimButtonClick;
            scoreReward.GetComponent<ScoreRewardItem>().DisplayRewardInfo(reward, true);
        }
    }

    private void DisplayRankingRewards()
    {
        for (int i = 0; i < RankingRewardsScrollView.content.childCount; i++)
        {
            Destroy(RankingRewardsScrollView.content.GetChild(i).gameObject);
        }

        // Fills the popup before activating it, so it appears with this reward's details.
        Action<ServerEventRankingReward> onRewardSelect = (ServerEventRankingReward reward) =>
        {
            PopupRankingRewardDetails.DisplayRewardDetails(reward, true);
            PopupRankingRewardDetails.gameObject.SetActive(true);
        };

        foreach (ServerEventRankingReward reward in SmartFoxConnection.ServerData.CurrentSquadEvent.RankingRewards)
        {
            GameObject scoreReward = Instantiate(RankingRewardItemPrefab, RankingRewardsScrollView.content);
            scoreReward.GetComponent<RankingRewardItem>().OnSelect = onRewardSelect;
            scoreReward.GetComponent<RankingRewardItem>().DisplayRewardInfo(reward);
        }
    }
}
