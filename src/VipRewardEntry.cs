/*
 * Fills one entry in the VIP rewards list: name, description and icon, the reward's stages at the
 * player's current and next status, and, for claimable rewards, the count still to claim. The
 * Claim button forwards this entry's reward id to the OnClaim action set by the list owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using DG.Tweening;
using Sfs2X.Entities.Data;


public class VipRewardEntry : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Description;
    public VipStageDisplay VipStageCurrent;
    public VipStageDisplay VipStageNext;
    public GameObject RewardGroup;
    public Image RewardIcon;
    public Text RewardText;
    public Button ButtonClaimReward;

    private int vipRewardId;

    public Action<int> OnClaim;

    public AchievementsController controller;
    /// <summary>
    /// Derived from the button's state after DisplayVipRewardData: hidden for non-claimable rewards
    /// and non-interactable when the count is 0. The list sort relies on this.
    /// </summary>
    public bool CanClaim => ButtonClaimReward.gameObject.activeInHierarchy && ButtonClaimReward.interactable;
    public int RewardId { get { return vipRewardId; } }


    public void DisplayVipRewardData(VipReward vipReward, ISFSObject sfsUserVipRewards)
    {
        vipRewardId = vipReward.Id;
        Icon.sprite = Resources.Load<Sprite>("Icons/Achievements/" + vipReward.IconName);
        Icon.SetNativeSize();
        Name.text = LocalizationManager.GetTranslation("Vip Rewards/" + vipReward.Name);
        Description.text = LocalizationManager.GetTranslation("Vip Rewards/" + vipReward.Name + "_desc");
        

        VipStageCurrent.DisplayVipStage(vipReward, SmartFoxConnection.LoggedInUser.VipStatus);
        // The next stage may be past the highest status, in which case VipStageDisplay hides it.
        VipStageNext.DisplayVipStage(vipReward, SmartFoxConnection.LoggedInUser.VipStatus + 1);

        if (vipReward.IsClaimable)
        {
            switch ((Constants.RewardType)vipReward.RewardType)
            {
                case Constants.RewardType.Money:
                    RewardIcon.sprite = IconRepository.Instance.IconRewardMoney;
                    break;
                case Constants.RewardType.Diamonds:
                    RewardIcon.sprite = IconRepository.Instance.IconRewardRubies;
                    break;
            }

            // The count comes from the server result under this reward's field. At 0, the button
            // is disabled and tinted white while still shown.
            int claimsCount = sfsUserVipRewards.GetInt(VipRewardList.GetSFSField(vipReward.Id));

            RewardText.text = claimsCount.ToString();

            if (claimsCount == 0)
            {
                ButtonClaimReward.interactable = false;
                ButtonClaimReward.GetComponent<Image>().color = Color.white;
            }
        }
        else
        {
            RewardIcon.gameObject.SetActive(false);
            RewardText.gameObject.SetActive(false);
            ButtonClaimReward.gameObject.SetActive(false);
        }
    }

    public void Claim()
    {
        OnClaim(vipRewardId);
    }
}
