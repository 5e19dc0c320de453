/*
 * Draws one day of the login reward calendar. The day's reward from server data sets the icon,
 * amount and rarity frame. The user's claim count then decides whether the day is marked claimed
 * and whether it is highlighted as the current day.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardEntry : MonoBehaviour
{
    public Image RewardImage;
    public Text RewardValue;
    public Image Frame;
    public Image ClaimedFill;
    public Image ClaimedCheckmark;
    public Image CurrentDay;
    public Text TextCurrentDay;

    public Sprite ImageMoney;
    public Sprite ImageRubies;
    public Sprite ImageBoosters;
    public Sprite ImageBullets;

    public void DisplayDailyRewardInfo(int day)
    {
        // The day is a zero-based index into the server's reward list, and only the first reward
        // for that day is shown.
        DailyReward reward = SmartFoxConnection.ServerData.LoginRewards[day][0];

        // Display reward icon
        switch (reward.Type)
        {
            case Constants.RewardType.Money:
                RewardImage.sprite = IconRepository.Instance.IconDailyRewardMoney;
                RewardValue.text = reward.Value.ToString();
                break;
            case Constants.RewardType.Diamonds:
                RewardImage.sprite = IconRepository.Instance.IconDailyRewardRubies;
                RewardValue.text = reward.Value.ToString();
                break;
            case Constants.RewardType.Boosters:
                RewardImage.sprite = IconRepository.Instance.IconDailyRewardBoosters;
                RewardValue.text = reward.Value.ToString();
                break;
            case Constants.RewardType.WheelSpins:
                RewardImage.sprite = IconRepository.Instance.IconDailyRewardWheelSpins;
                RewardValue.text = reward.Value.ToString();
                break;
        }
        // The image is resized to the native size of the newly set sprite, since icons differ per
        // reward type. A type not listed keeps the previous sprite and text.
        RewardImage.SetNativeSize();

        Frame.color = UIColors.Instance.GetColorByRarity(reward.Rarity);

        // Display claim status
        if (SmartFoxConnection.LoggedInUser.DailyRewardsClaimed >= day + 1)
        {
            ClaimedFill.color = Color.white;
            ClaimedCheckmark.color = Color.white;
            // The checkmark is set to full scale here because a claimed day is shown without the
            // claim animation.
            ClaimedCheckmark.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            // Unclaimed markers are fully transparent, which lets DailyRewardsController fade them
            // in when a claim happens.
            ClaimedFill.color = new Color(1, 1, 1, 0);
            ClaimedCheckmark.color = new Color(1, 1, 1, 0);
        }

        // The highlighted day is the next day to claim when a claim is available, and otherwise
        // the last day claimed. With 2 claimed, that is day 2 if claimable and day 1 if not.
        if ((SmartFoxConnection.LoggedInUser.CanClaimDailyReward && day == SmartFoxConnection.LoggedInUser.DailyRewardsClaimed) ||
            (!SmartFoxConnection.LoggedInUser.CanClaimDailyReward && day == SmartFoxConnection.LoggedInUser.DailyRewardsClaimed - 1))
        {
            CurrentDay.gameObject.SetActive(true);
            TextCurrentDay.color = Color.black;
        }
        else
        {
            CurrentDay.gameObject.SetActive(false);
            TextCurrentDay.color = Color.white;
        }
    }
}
