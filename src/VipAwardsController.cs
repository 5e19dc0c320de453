/*
 * Shows the player's VIP progress whenever the panel is enabled, and lists VIP rewards fetched
 * from the server. GetVipRewardsFromServer passes the server result to DisplayVipRewards, which
 * rebuilds the list from ServerData.VipRewards. It gives each entry ClaimReward as its claim
 * action. A successful claim fetches and rebuilds the whole list again, so counts and button
 * states come back from the server.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;


public class VipAwardsController : MonoBehaviour
{
    public GameObject ContentArea;
    public GameObject VipStatusGroup;
    public GameObject VipMaxGroup;
    public Text VipProgressDisplay;
    public Image VipProgressBar;
    public Text CurrentVipStatus;
    public Text NextVipStatus;
    public ScrollRect VipAwardsScrollView;
    public GameObject VipRewardEntryPrefab;
    public GameObject VipAchievementEntryPrefab;

    public AchievementsController Controller;
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        UpdateVipDisplay();
    }

    private void UpdateVipDisplay()
    {
        int currentProgress;
        int nextStatusThreshold ;

        // VipStatuses holds the threshold for reaching each next status, indexed by the current
        // one. For example, status 2 with 30 progress against VipStatuses[2] = 100 shows 30/100, a
        // 0.3 fill, and VIP 2 to VIP 3.
        if (SmartFoxConnection.LoggedInUser.VipStatus < SmartFoxConnection.ServerData.VipStatuses.Count)
        {
            currentProgress = SmartFoxConnection.LoggedInUser.VipProgress;
            nextStatusThreshold = SmartFoxConnection.ServerData.VipStatuses[SmartFoxConnection.LoggedInUser.VipStatus];

            VipProgressDisplay.text = currentProgress + "/" + nextStatusThreshold;
            VipProgressBar.fillAmount = (float)currentProgress / nextStatusThreshold;
            CurrentVipStatus.text = "VIP "+SmartFoxConnection.LoggedInUser.VipStatus;
            NextVipStatus.text = "VIP "+(SmartFoxConnection.LoggedInUser.VipStatus+1);

            VipStatusGroup.SetActive(true);
            VipMaxGroup.SetActive(false);
        }
        else
        {
            // At the top status the last threshold is shown as both numerator and denominator,
            // with a full bar and no next status.
            nextStatusThreshold = SmartFoxConnection.ServerData.VipStatuses[SmartFoxConnection.LoggedInUser.VipStatus - 1];
            CurrentVipStatus.text = "VIP "+SmartFoxConnection.LoggedInUser.VipStatus;
            NextVipStatus.text = "";
            VipProgressDisplay.text = nextStatusThreshold + "/" + nextStatusThreshold;
            VipProgressBar.fillAmount = 1;
        }
    }

    public void GetVipRewardsFromServer()
    {
        serverConnector.GetVipRewards((result) =>
        {
            ContentArea.SetActive(true);
            DisplayVipRewards(result.GetSFSObject("vipRewards"));
        });
    }

    public void DisplayVipRewards(ISFSObject sfsVipRewards)
    {
        Utils.RemoveChildrenFromTransform(VipAwardsScrollView.content);
        foreach (VipReward vipReward in SmartFoxConnection.ServerData.VipRewards.Values)
        {
            GameObject vipRewardEntryGameObject = Instantiate(VipRewardEntryPrefab, VipAwardsScrollView.content);
            vipRewardEntryGameObject.GetComponent<VipRewardEntry>().DisplayVipRewardData(vipReward, sfsVipRewards);
            vipRewardEntryGameObject.GetComponent<VipRewardEntry>().OnClaim = ClaimReward;
        }
        // Claimable entries sort first, because claimB.CompareTo(claimA) puts true before false.
        // Ties go in ascending reward id, so claimable 5 and 2, then unclaimable 1, become 2, 5,
        // 1.
        Utils.SortChildrenInTransform(VipAwardsScrollView.content, (a, b) =>
        {
            VipRewardEntry entryA = a.gameObject.GetComponent<VipRewardEntry>();
            VipRewardEntry entryB = b.gameObject.GetComponent<VipRewardEntry>();
            bool claimA = entryA.CanClaim;
            bool claimB = entryB.CanClaim;
            if (claimA == claimB)
            {
                return entryA.RewardId.CompareTo(entryB.RewardId);
            }
            return claimB.CompareTo(claimA);

        });
    }

    public void ClaimReward(int vipRewardId)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_claim_achievement");
        // The list is rebuilt after the claim request completes.
        serverConnector.ClaimVipReward(vipRewardId, (result) =>
        {
            GetVipRewardsFromServer();
        });
    }
}
