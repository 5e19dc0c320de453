using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One score reward of an event: the score it needs, what it gives, and a claim button that works
/// once the player's (or the squad's) event score has reached it and it is not claimed yet.
/// </summary>
public class ScoreRewardItem : MonoBehaviour
{
    public Text TextScore;
    public Image ImageReward;
    public Text TextRewardValue;
    public Button ButtonClaim;
    public GameObject ClaimedMarker;

    /// <summary>
    /// Called with the reward id when the claim button is pressed; the default does nothing.
    /// </summary>
    public Action<int> OnClaim = (rewardId) => { };

    private int rewardId;

    /// <summary>
    /// isSquadEvent picks the squad event's score and claimed list instead of the personal ones.
    /// </summary>
    public void DisplayRewardInfo(ServerEventScoreReward reward, bool isSquadEvent)
    {
        rewardId = reward.Id;

        LoggedInUserData user = SmartFoxConnection.LoggedInUser;
        int eventScore = isSquadEvent ? user.SquadEventScore : user.EventScore;
        bool claimed = (isSquadEvent ? user.ClaimedSquadEventRewards : user.ClaimedEventRewards).Contains(reward.Id);

        TextScore.text = reward.Score.ToString();
        DisplayReward(reward.Reward, ImageReward, TextRewardValue, isSquadEvent);

        ClaimedMarker.SetActive(claimed);
        ButtonClaim.gameObject.SetActive(!claimed);
        ButtonClaim.interactable = eventScore >= reward.Score;
    }

    public void Claim()
    {
        OnClaim(rewardId);
    }

    /// <summary>
    /// Icon and amount of one event reward. Accessory rewards name the accessory in Value1 and the
    /// amount in Value2; cups are gold, silver or bronze for Value1 1, 2 or 3, from the squad or
    /// the legend set. Rewards without an icon hide the image.
    /// </summary>
    public static void DisplayReward(Reward reward, Image image, Text text, bool isSquadEvent)
    {
        Sprite icon = null;
        string value = reward.Value1.ToString();
        switch ((Constants.RewardType)reward.Type)
        {
            case Constants.RewardType.Money:
                icon = IconRepository.Instance.IconRewardMoney;
                break;
            case Constants.RewardType.Diamonds:
                icon = IconRepository.Instance.IconRewardRubies;
                break;
            case Constants.RewardType.Boosters:
                icon = IconRepository.Instance.IconRewardBoosters;
                break;
            case Constants.RewardType.WheelSpins:
                icon = IconRepository.Instance.IconRewardWheelSpins;
                break;
            case Constants.RewardType.AccessoryCharm:
                icon = Resources.Load<Sprite>("Images/Accessories/" + SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][reward.Value1].IconName);
                value = reward.Value2.ToString();
                break;
            case Constants.RewardType.AccessoryBullets:
                icon = Resources.Load<Sprite>("Images/Accessories/" + SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Bullets][reward.Value1].IconName);
                value = reward.Value2.ToString();
                break;
            case Constants.RewardType.AccessoryCamo:
                icon = Resources.Load<Sprite>("Images/Accessories/" + SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][reward.Value1].IconName);
                value = reward.Value2.ToString();
                break;
            case Constants.RewardType.Avatar:
                icon = IconRepository.Instance.GetAvatarIcon(reward.Value1);
                value = "";
                break;
            case Constants.RewardType.Weapon:
                icon = Resources.Load<Sprite>("Images/ShopItems/Armoury/" + SmartFoxConnection.ServerData.Weapons[reward.Value1].PrefabName + "_ArmouryIcon");
                value = "";
                break;
            case Constants.RewardType.Cup:
                switch (reward.Value1)
                {
                    case 1:
                        icon = isSquadEvent ? IconRepository.Instance.IconCupSquadGold : IconRepository.Instance.IconCupLegendGold;
                        break;
                    case 2:
                        icon = isSquadEvent ? IconRepository.Instance.IconCupSquadSilver : IconRepository.Instance.IconCupLegendSilver;
                        break;
                    case 3:
                        icon = isSquadEvent ? IconRepository.Instance.IconCupSquadBronze : IconRepository.Instance.IconCupLegendBronze;
                        break;
                }
                value = "";
                break;
        }

        image.sprite = icon;
        image.enabled = icon != null;
        text.text = value;
    }
}
