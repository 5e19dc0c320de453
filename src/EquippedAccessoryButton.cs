using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Armoury button for one accessory slot of the shown weapon: the fitted accessory's icon and how
/// many the player has left, or the empty-slot look. Its click (set in the scene) opens the
/// accessories popup for the slot through ArmouryController.DisplayAccessoriesPopup.
/// </summary>
public class EquippedAccessoryButton : MonoBehaviour
{
    public Image Icon;
    public Text TextCount;
    public GameObject EmptySlot;

    /// <summary>
    /// Null means nothing is fitted in the slot (or the weapon is not owned).
    /// </summary>
    public void DisplayAccessory(UserAccessory accessory)
    {
        bool isEquipped = accessory != null;
        Icon.gameObject.SetActive(isEquipped);
        TextCount.gameObject.SetActive(isEquipped);
        EmptySlot.SetActive(!isEquipped);

        if (!isEquipped)
            return;

        Icon.sprite = Resources.Load<Sprite>("Images/Accessories/" + accessory.AccessoryDefinition.IconName);
        TextCount.text = accessory.Count.ToString();
    }
}
