/*
 * Renders one row of the daily missions list. The row gets a description with the progress count,
 * one reward badge chosen by reward type, and colours and markers that show whether the mission is
 * completed. DisplayMissionInfo builds the content and then calls DisplayCompletionStatus to apply
 * the completed or pending look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionEntry : MonoBehaviour
{
    public Text Description;
    public GameObject RewardContainer;

    public Image Background1;
    public Image Background2;
    public Color ColorNotCompleted;
    public Color ColorCompleted;
    public Image NotCompleted;
    public Image Completed;

    public GameObject RewardMoneyPrefab;
    public GameObject RewardDiamondsPrefab;
    public GameObject RewardBoostersPrefab;

    public void DisplayMissionInfo(DailyMission mission)
    {
        String missionProgress = mission.Progress + "/" + mission.GoalAmount;
        // With progress 2 and a goal of 10, the text is the mission description followed by "
        // (2/10)".
        Description.text = Constants.GetMissionDescriptionByType(mission.MissionType) + " (" + missionProgress + ")";

        // Clearing the container first keeps exactly one badge when the row is shown again. Reward
        // types other than money, diamonds or boosters add none.
        Utils.RemoveChildrenFromTransform(RewardContainer.transform);
        switch (mission.RewardType)
        {
            case Constants.RewardType.Money:
                GameObject moneyReward = Instantiate(RewardMoneyPrefab, RewardContainer.transform);
                moneyReward.GetComponentInChildren<Text>().text = mission.Reward.ToString();
                break;
            case Constants.RewardType.Diamonds:
                GameObject diamondsReward = Instantiate(RewardDiamondsPrefab, RewardContainer.transform);
                diamondsReward.GetComponentInChildren<Text>().text = mission.Reward.ToString();
                break;
            case Constants.RewardType.Boosters:
                GameObject boosterReward = Instantiate(RewardBoostersPrefab, RewardContainer.transform);
                boosterReward.GetComponentInChildren<Text>().text = mission.Reward.ToString();
                break;
        }
        // The status is applied after the content, using the same mission object.
        DisplayCompletionStatus(mission);
    }

    private void DisplayCompletionStatus(DailyMission mission)
    {
        // Both backgrounds always share one colour, picked from Completed.
        Color color = mission.Completed ? ColorCompleted : ColorNotCompleted;

        Background1.color = color;
        Background2.color = color;
        // Exactly one of the two markers is active after this call.
        if (mission.Completed)
        {
            NotCompleted.gameObject.SetActive(false);
            Completed.gameObject.SetActive(true);
        }
        else
        {
            NotCompleted.gameObject.SetActive(true);
            Completed.gameObject.SetActive(false);
        }
    }
}
