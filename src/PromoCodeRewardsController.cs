/*
 * Rebuilds the list of rewards granted by a promo code from a SmartFox array. The container's
 * transform is handed to Utils.RemoveChildrenFromTransform, and then one prefab instance is added
 * for each array entry. Each entry's "type" chooses where the icon comes from and which integer
 * becomes the label. Money, diamonds, boosters and wheel spins show "value". Accessories look up
 * "value" in server data and show "value2". Avatars and weapons show no number.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Sfs2X.Entities.Data;

public class PromoCodeRewardsController : MonoBehaviour
{
    #region Serialized fields
    [SerializeField] private GameObject rewardsContainer;
    [SerializeField] private GameObject prefabReward;
    #endregion

    #region Public methods
    public void DisplayPromoCodeRewards(ISFSArray rewardList)
    {
        Utils.RemoveChildrenFromTransform(rewardsContainer.transform);
        foreach(ISFSObject rewardSfs in rewardList)
        {
            Accessory tempAccessory = null;
            GameObject rewardGO = GameObject.Instantiate(prefabReward, rewardsContainer.transform);
            // Both lookups take the first matching component in the prefab hierarchy, the root
            // included, so the prefab's first Image and first Text must be the icon and the label.
            Image imageReward = rewardGO.GetComponentInChildren<Image>();
            Text textValue = rewardGO.GetComponentInChildren<Text>();
            // A type with no case below keeps the prefab's default sprite and text, and its row
            // still appears.
            switch ((Constants.RewardType)rewardSfs.GetInt("type"))
            {
                case Constants.RewardType.Money:
                    imageReward.sprite = IconRepository.Instance.IconRewardMoney;
                    textValue.text = "" + rewardSfs.GetInt("value");
                    break;
                case Constants.RewardType.Diamonds:
                    imageReward.sprite = IconRepository.Instance.IconRewardRubies;
                    textValue.text = "" + rewardSfs.GetInt("value");
                    break;
                case Constants.RewardType.Boosters:
                    imageReward.sprite = IconRepository.Instance.IconRewardBoosters;
                    textValue.text = "" + rewardSfs.GetInt("value");
                    break;
                case Constants.RewardType.WheelSpins:
                    imageReward.sprite = IconRepository.Instance.IconRewardWheelSpins;
                    textValue.text = "" + rewardSfs.GetInt("value");
                    break;
                case Constants.RewardType.AccessoryCharm:
                    // Here "value" indexes the accessory within the Charm table, and "value2" is
                    // the quantity shown. The Bullets and Camo cases split the fields the same
                    // way.
                    tempAccessory = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][rewardSfs.GetInt("value")];
                    // If no sprite exists at Images/Accessories/ plus the icon name,
                    // Resources.Load returns null and the image is left without a sprite.
                    imageReward.sprite = Resources.Load<Sprite>("Images/Accessories/" + tempAccessory.IconName);
                    textValue.text = "" + rewardSfs.GetInt("value2");
                    break;
                case Constants.RewardType.AccessoryBullets:
                    tempAccessory = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Bullets][rewardSfs.GetInt("value")];
                    imageReward.sprite = Resources.Load<Sprite>("Images/Accessories/" + tempAccessory.IconName);
                    textValue.text = "" + rewardSfs.GetInt("value2");
                    break;
                case Constants.RewardType.AccessoryCamo:
                    tempAccessory = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][rewardSfs.GetInt("value")];
                    imageReward.sprite = Resources.Load<Sprite>("Images/Accessories/" + tempAccessory.IconName);
                    textValue.text = "" + rewardSfs.GetInt("value2");
                    break;
                case Constants.RewardType.Avatar:
                    imageReward.sprite = IconRepository.Instance.GetAvatarIcon(rewardSfs.GetInt("value"));
                    textValue.text = "";
                    break;
                case Constants.RewardType.Weapon:
                    // The path is the weapon's prefab name plus the _ArmouryIcon suffix. For
                    // example, a PrefabName of Rifle loads
                    // Images/ShopItems/Armoury/Rifle_ArmouryIcon.
                    imageReward.sprite = Resources.Load<Sprite>("Images/ShopItems/Armoury/" + SmartFoxConnection.ServerData.Weapons[rewardSfs.GetInt("value")].PrefabName + "_ArmouryIcon");
                    textValue.text = "";
                    break;
            }
        }
    }
    #endregion
}
