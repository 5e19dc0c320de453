using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one ranking reward tier: the places it covers and every reward it gives. The caller
/// fills it and then shows it; Close hides it again.
/// </summary>
public class PopupRankingRewardDetailsController : MonoBehaviour
{
    public Image ImagePlace;
    public Text TextPlaces;
    public GameObject RewardsContainer;
    /// <summary>
    /// One reward: an Image and a Text among its children.
    /// </summary>
    public GameObject RewardEntryPrefab;

    /// <summary>
    /// isSquadEvent picks the squad cups instead of the legend cups.
    /// </summary>
    public void DisplayRewardDetails(ServerEventRankingReward reward, bool isSquadEvent)
    {
        ImagePlace.sprite = RankingRewardItem.GetPlaceIcon(reward.MaxRanking);
        TextPlaces.text = RankingRewardItem.GetPlacesText(reward);

        Utils.RemoveChildrenFromTransform(RewardsContainer.transform);
        foreach (Reward tierReward in reward.Rewards)
        {
            GameObject rewardObject = Instantiate(RewardEntryPrefab, RewardsContainer.transform);
            ScoreRewardItem.DisplayReward(tierReward, rewardObject.GetComponentInChildren<Image>(), rewardObject.GetComponentInChildren<Text>(), isSquadEvent);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
