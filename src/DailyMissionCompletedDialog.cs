/*
 * Shows a popup for a finished daily mission: it plays a sound on enable, then fills a description
 * with the mission's progress and puts one reward badge into the container. Close hides the popup
 * and then runs OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionCompletedDialog : MonoBehaviour
{
    public Text Description;
    public GameObject RewardContainer;

    public GameObject RewardMoneyPrefab;
    public GameObject RewardDiamondsPrefab;
    public GameObject RewardBoostersPrefab;

    /// <summary>
    /// Defaults to an empty action, so Close can call it without a null check unless the caller
    /// assigns null.
    /// </summary>
    public Action OnClose = () => { };

    private void OnEnable()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_mission_complete");
    }

    public void DisplayMissionInfo(DailyMission mission)
    {
        // For example, 5 progress out of a goal of 5 gives the description text followed by "
        // (5/5)".
        String missionProgress = mission.Progress + "/" + mission.GoalAmount;
        Description.text = Constants.GetMissionDescriptionByType(mission.MissionType) + " (" + missionProgress + ")";

        // Old badges are removed first, so repeated calls show a single reward. A reward type
        // other than the three listed leaves the container empty.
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
    }

    public void Close()
    {
        gameObject.SetActive(false);
        OnClose();
    }
}
