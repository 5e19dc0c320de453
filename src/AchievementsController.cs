/*
 * Loads a user's achievement list from the server and builds its scroll view. Each enable hides
 * the content, requests the data and, for another user, limits the tabs to the second one. The
 * reply is turned into records keyed by achievement id, then one AchievementEntry is created per
 * non-VIP achievement at its first stage still worth showing, the entries are sorted, the unlocked
 * counter and unclaimed marker are updated, and for the logged-in user the VIP rewards are
 * fetched. A claim goes to the server and the whole list is reloaded once it answers.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AchievementsController : MonoBehaviour {
    public GameObject ContentArea;
    public GameObject VipContentArea;
    public TabsController Tabs;
    [SerializeField] private GameObject unclaimedAchievementsMarker;
    public ScrollRect AchievementsScrollView;
    public Text TextAchievementsUnlocked;
    public Image AchievementsUnlockedProgressBar;
    public VipAwardsController VipController;
    public GameObject AchievementEntryPrefab;
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;
    public int userId;

    private void Awake() {
        Tabs.SwitchToFirstTab();
    }

    public void OnEnable() {
        ContentArea.SetActive(false);
        VipContentArea.SetActive(false);

        GetAchievementsFromServer();

        if (userId == SmartFoxConnection.LoggedInUser.UserId) {
            Tabs.ShowAllTabs();
        } else {
            Tabs.SwitchToTabByIndexHideOthers(1);
        }
    }

    public void GetAchievementsFromServer() {
        serverConnector.GetAchievements(userId, result => {
            if (result.GetBool("success")) {
                Dictionary<int, UserAchievement> userAchievements = new Dictionary<int, UserAchievement>();
                foreach (ISFSObject sfsObject in result.GetSFSArray("achievements")) {
                    UserAchievement ua = new UserAchievement();
                    ua.AchievementId = sfsObject.GetInt("achievementId");
                    ua.CurStage = sfsObject.GetInt("curStage");
                    ua.RewardedStage = sfsObject.GetInt("rewardedStage");
                    ua.CurProgress = sfsObject.GetInt("curProgress");
                    // Dictionary.Add throws if the reply lists the same achievementId twice.
                    userAchievements.Add(ua.AchievementId, ua);
                }

                Utils.RemoveChildrenFromTransform(AchievementsScrollView.content);

                HashSet<int> displayed = new HashSet<int>();
                bool hasUnclaimedAchievements = false;

                foreach (Achievement achievement in SmartFoxConnection.ServerData.Achievements) {
                    // displayed keeps only the first shown stage of each achievement, in the order
                    // of ServerData.Achievements.
                    if (achievement.IsVip || displayed.Contains(achievement.AchievementId)) continue;

                    UserAchievement userData = new UserAchievement();
                    userData.AchievementId = achievement.AchievementId;
                    // When the id has no server record, TryGetValue sets userData to null, so the
                    // filter below is skipped and SetupAchievementData receives null.
                    userAchievements.TryGetValue(achievement.AchievementId, out userData);
                    if (userData != null) {
                        int achievementStageCount = 0;
                        SmartFoxConnection.ServerData.AchievementsStageCount.TryGetValue(achievement.AchievementId,
                            out achievementStageCount);
                        // A stage that is both reached and rewarded is skipped unless it is the
                        // last one, so the next stage shows instead. Example with three stages,
                        // CurStage 2, RewardedStage 1: stage 1 is skipped and stage 2 is shown as
                        // claimable; once all three are rewarded, stage 3 remains. If the id is
                        // missing from AchievementsStageCount the count stays 0 and no stage
                        // counts as last.
                        if (achievement.StageId != achievementStageCount) {
                            if (userData.CurStage >= achievement.StageId &&
                                userData.RewardedStage >= achievement.StageId) {
                                // hide obtained stages
                                continue;
                            }
                        }
                    }

                    GameObject g = Object.Instantiate(AchievementEntryPrefab, AchievementsScrollView.content);

                    var entry = g.GetComponent<AchievementEntry>();
                    entry.myAchievement = userId == SmartFoxConnection.LoggedInUser.UserId;
                    entry.OnClaim = id => OnClaimReward(id, false);
                    entry.SetupAchievementData(achievement, userData);
                    if (userData != null && userData.CurStage >= achievement.StageId
                                         && userData.RewardedStage < achievement.StageId &&
                                         userId == SmartFoxConnection.LoggedInUser.UserId) {
                        hasUnclaimedAchievements = true;
                    }

                    displayed.Add(achievement.AchievementId); // to skip other stages
                }

                // Unfinished rows come before finished ones (false sorts before true), then
                // claimable before unclaimable (y is compared with x to put true first), then
                // ascending achievement id.
                Utils.SortChildrenInTransform(AchievementsScrollView.content, (a, b) => {
                    AchievementEntry x = a.gameObject.GetComponent<AchievementEntry>();
                    AchievementEntry y = b.gameObject.GetComponent<AchievementEntry>();
                    bool xCanClaim = x.CanClaim;
                    bool yCanClaim = y.CanClaim;
                    return x.isFinished == y.isFinished ? 
                        (xCanClaim == yCanClaim ? x.achievementId.CompareTo(y.achievementId) : yCanClaim.CompareTo(xCanClaim)) : x.isFinished.CompareTo(y.isFinished);
                });

                DisplayAchievementsUnlocked();
                unclaimedAchievementsMarker.SetActive(hasUnclaimedAchievements);
                ContentArea.SetActive(true);

                if (userId == SmartFoxConnection.LoggedInUser.UserId) {
                    VipController.GetVipRewardsFromServer();
                }
            }
        });
    }

    private void DisplayAchievementsUnlocked() {
        // Another user's list is opened from their profile, which holds their count.
        int obtainedCount = userId == SmartFoxConnection.LoggedInUser.UserId ? SmartFoxConnection.LoggedInUser.AchievementsObtained : menuController.UserInfo.userData.AchievementsObtained;
        int totalCount = SmartFoxConnection.ServerData.GetNonVipAchievementsCount();
        // Example: 12 obtained of 40 non-VIP achievements shows 12/40 and a 0.3 fill.
        TextAchievementsUnlocked.text = obtainedCount + "/" + totalCount;
        AchievementsUnlockedProgressBar.fillAmount = (float) obtainedCount / totalCount;
    }

    public void OnClaimReward(int achievementId, bool isVip) {
        // VIP claims are refused locally when the user has no VIP status, before any sound or
        // server call.
        if (isVip && SmartFoxConnection.LoggedInUser.VipStatus == 0) {
            menuController.DisplayErrorMessage(LocalizationManager.GetTranslation("Achievements/msg_no_vip_status"));
            return;
        }

        MasterAudio.PlaySound("ui_claim_achievement");

        // The reply content is not inspected; the list is always reloaded, which also replaces the
        // rows whose claim flag was set.
        serverConnector.ClaimAchievementReward(achievementId, result => { GetAchievementsFromServer(); });
    }
}
