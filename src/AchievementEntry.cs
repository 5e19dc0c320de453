/*
 * Renders one stage of an achievement in the achievements list and forwards a claim.
 * SetupAchievementData compares the user's reached stage and rewarded stage with this stage to
 * pick one of three states, then colors the texts, shows a plain or VIP reward unless it was
 * already given, and shows either a progress bar or, on the user's own list, the claim button.
 * isFinished and CanClaim are read afterwards by the controller to sort entries, and Claim hands
 * achievementId to the OnClaim callback the controller sets.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntry : MonoBehaviour {
    public Image Icon;
    public Text Name;
    public Text Description;
    public GameObject RewardGroup;
    public Image RewardIcon;
    public Text RewardText;
    public GameObject VipRewardGroup;
    public VipRewardDisplay CurrentVipReward;
    public VipRewardDisplay NextVipReward;
    public Button ButtonClaimReward;
    public GameObject ProgressBar;
    public Image ProgressFilledArea;
    public Text ProgressText;
    public Color ColorRewardScore = new Color(1.0f, 0.8f, 0);
    public Color ColorRewardMoney = new Color(1.0f, 1.0f, 0);
    public Color ColorRewardDiamonds = new Color(0, 0.9f, 1.0f);
    public Color ColorRewardExperience = new Color(1.0f, 1.0f, 1.0f);
    public Sprite ImageRewardScore;
    public Sprite ImageRewardMoney;
    public Sprite ImageRewardDiamonds;
    public Sprite ImageRewardExperience;
    public bool isFinished;
    /// <summary>
    /// True only while the claim button is shown, which SetupAchievementData does only for a
    /// reached, unrewarded stage on the user's own list.
    /// </summary>
    public bool CanClaim => ButtonClaimReward.gameObject.activeInHierarchy;
    public bool myAchievement;
    public int achievementId;
    public Action<int> OnClaim;
    public AchievementsController controller;

    /// <summary>
    /// Set by the first Claim and never cleared here, so a row sends at most one claim; a refresh
    /// creates new rows with this flag false.
    /// </summary>
    private bool claimClicked = false;

    public void SetupAchievementData(Achievement achievement, UserAchievement userData) {
        // A user with no record for this achievement gets a fresh UserAchievement so the stage
        // comparisons below can run.
        if (userData == null) {
            userData = new UserAchievement();
        }

        achievementId = achievement.AchievementId;

        string colorHex;
        string colorHexBack;
        // Example for StageId 3: CurStage 2 gives the white and grey not-achieved look; CurStage 3
        // with RewardedStage 2 gives gold; RewardedStage 3 marks the row finished.
        if (userData.CurStage < achievement.StageId) {
            // not achieved
            colorHex = "#ffffffff";
            colorHexBack = "#999999ff";
        } else if (userData.RewardedStage < achievement.StageId) {
            // achieved but not awarded
            colorHex = "#ffcc00ff";
            colorHexBack = "#997700ff";
        } else {
            // awarded
            colorHex = "#66aa66";
            colorHexBack = "#667766";
            isFinished = true;
        }
        Icon.sprite = Resources.Load<Sprite>("Icons/Achievements/" + achievement.IconName);
        Icon.SetNativeSize();
        Name.text = "<color=" + colorHex + ">" + I2.Loc.LocalizationManager.GetTranslation("Achievements/" + achievement.Name) + " " + achievement.StageId + "</color>";
        Description.text = "<color=" + colorHexBack + ">" + I2.Loc.LocalizationManager.GetTranslation("Achievements/" + achievement.Name + "_desc") + "</color>";

        if (!achievement.IsVip) {
            VipRewardGroup.SetActive(false);
            if (userData.RewardedStage >= achievement.StageId) {
                RewardGroup.SetActive(false);
            } else {
                switch ((Constants.RewardType) achievement.RewardType) {
                    case Constants.RewardType.Score:
                        RewardIcon.sprite = ImageRewardScore;
                        break;
                    case Constants.RewardType.Money:
                        RewardIcon.sprite = ImageRewardMoney;
                        break;
                    case Constants.RewardType.Diamonds:
                        RewardIcon.sprite = ImageRewardDiamonds;
                        break;
                    case Constants.RewardType.Experience:
                        RewardIcon.sprite = ImageRewardExperience;
                        break;
                }
                RewardText.text = achievement.RewardAmount.ToString();
                RewardGroup.SetActive(true);
            }
        } else {
            RewardGroup.SetActive(false);
            if (userData.RewardedStage >= achievement.StageId) {
                VipRewardGroup.SetActive(false);
            } else {
                CurrentVipReward.DisplayReward(SmartFoxConnection.LoggedInUser.VipStatus, achievement);
                // The next tier is shown only while one exists: with three VIP statuses and
                // VipStatus 3 the next-tier display is hidden.
                if (SmartFoxConnection.LoggedInUser.VipStatus < SmartFoxConnection.ServerData.VipStatuses.Count) {
                    NextVipReward.DisplayReward(SmartFoxConnection.LoggedInUser.VipStatus + 1, achievement);
                } else {
                    NextVipReward.gameObject.SetActive(false);
                }
                VipRewardGroup.SetActive(true);
            }
        }

        ButtonClaimReward.gameObject.SetActive(false);
        ProgressBar.SetActive(false);

        if (userData.CurStage < achievement.StageId) {
            DisplayProgressBar(achievement, userData);    
        } else if (userData.RewardedStage < achievement.StageId) {
            // Only the owner of the list can claim; someone else's reached but unclaimed stage
            // shows as a full bar instead.
            if (myAchievement) {
                ButtonClaimReward.gameObject.SetActive(true);    
            } else {
                DisplayFullProgressBar(achievement);
            }
        } else {
            DisplayFullProgressBar(achievement);
        }

        achievementId = achievement.AchievementId;
    }

    private void DisplayProgressBar(Achievement achievement, UserAchievement userData) {
        ProgressBar.SetActive(true);
        // The float cast keeps the ratio fractional: 30 of 120 scales the fill to 0.25 on x.
        ProgressFilledArea.transform.localScale = new Vector3((float)userData.CurProgress / achievement.ReqProgress, 1.0f, 1.0f);
        ProgressText.text = "<color=#88aabb>" + userData.CurProgress + "</color>/" + achievement.ReqProgress;
    }

    private void DisplayFullProgressBar(Achievement achievement) {
        ProgressBar.SetActive(true);
        ProgressFilledArea.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ProgressText.text = achievement.ReqProgress + " / " + achievement.ReqProgress;
    }

    public void Claim() {
        if (claimClicked) return;

        claimClicked = true;
        OnClaim(achievementId);
    }
}
