/*
 * Fills one VIP reward line for an achievement: the status label, and an icon and colour chosen by
 * the reward type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VipRewardDisplay : MonoBehaviour
{
    public Text StatusText;
    public Image RewardIcon;
    public Text RewardText;

    public Sprite ImageRewardScore;
    public Sprite ImageRewardMoney;
    public Sprite ImageRewardDiamonds;

    public Color ColorRewardScore = new Color(1, 0.8f, 0);
    public Color ColorRewardMoney = new Color(1, 1, 0);
    public Color ColorRewardDiamonds = new Color(0, 0.9f, 1);



    public void DisplayReward(int vipStatus, Achievement achievement)
    {
        StatusText.text = "VIP "+vipStatus;
        Constants.RewardType rewardType;
        
        // Status 0 has no reward of its own, so the first reward's type picks the look while the
        // amount shows 0. Status 3 reads VipRewards[2].
        if (vipStatus == 0)
        {
            rewardType = (Constants.RewardType)achievement.VipRewards[0].Type;
        }
        else
        {
            rewardType = (Constants.RewardType)achievement.VipRewards[vipStatus-1].Type;
        }
        switch (rewardType)
        {
            case Constants.RewardType.Score:
                RewardIcon.sprite = ImageRewardScore;
                RewardIcon.color = ColorRewardScore;
                RewardText.color = ColorRewardScore;
                break;
            case Constants.RewardType.Money:
                RewardIcon.sprite = ImageRewardMoney;
                RewardIcon.color = ColorRewardMoney;
                RewardText.color = ColorRewardMoney;
                break;
            case Constants.RewardType.Diamonds:
                RewardIcon.sprite = ImageRewardDiamonds;
                RewardIcon.color = ColorRewardDiamonds;
                RewardText.color = ColorRewardDiamonds;
                break;
        }

        // Types other than Score, Money and Diamonds keep the prefab's existing sprite and
        // colours.
        RewardText.text = vipStatus == 0 ? "0" : achievement.VipRewards[vipStatus - 1].Value1.ToString();
    }
}
