/*
 * Draws one row of the armoury list for either a weapon or an armor item. Each setup call sorts
 * the item into one of three states: locked (not owned and not for sale), purchasable but not
 * owned, or owned. It then sets the locked panels, the image tint, the localized name, the rarity
 * colors and an icon loaded from Resources. Clicks and the special-requirements button both call
 * the OnSelect callback that the list controller assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class ArmouryItemEntry : MonoBehaviour, IPointerClickHandler
{
    public Image ItemImageContainer;
    public Image ItemIcon;
    public Image ItemFrame;
    public Image Selected;

    public Text Name;
    public Image RarityStroke;
    public Text Level;
    public Text BuyedStatus;

    /// <summary>
    /// Starts as an empty action, so a click on a row that was never given a callback does nothing
    /// instead of throwing.
    /// </summary>
    public System.Action OnSelect = () => {
    };

    public Color SelectedColor;

    public GameObject LockedState;
    public GameObject LockedRequirements;
    public GameObject LockedRequirementsSpecial;
    
    public Text RequirementDescription;
    public Image RequirementRankImage;
    
    /// <summary>
    /// Stays -1 until a setup call stores the weapon or armor id; SpecialRequirementsClick chooses
    /// its message from it.
    /// </summary>
    int itemId = -1;
    /// <summary>
    /// Only set by setup, and only for owned items; MarkSelected uses it to pick the frame color of
    /// an unselected row.
    /// </summary>
    bool userHasItem;
    
    private void Awake()
    {
        // When no icon image is assigned, the row's own Image is used as the icon.
        if (ItemIcon == null)
            ItemIcon = GetComponent<Image>();
    }

    public void SetupArmouryItemData(ShopWeapon item)
    {
        itemId = item.WeaponId;
        Weapon weapon = SmartFoxConnection.ServerData.Weapons[item.WeaponId];
        // Locked means the user does not own the weapon and the weapon cannot be bought. Locked
        // rows hide the purchasable marker and show either the rank requirement or the
        // special-requirements panel.
        if (!SmartFoxConnection.LoggedInUser.HasWeapon(item.WeaponId) && !weapon.CanPurchase) // locked
        {
            ItemImageContainer.color = Color.black;
            BuyedStatus.gameObject.SetActive(false);
            LockedState.SetActive(false);
            if (weapon.ExtraRequirements == Constants.PurchaseRequirement.None)
            {
                LockedRequirements.SetActive(true);
                DisplayRequirementText(weapon.Rank, weapon.ExtraRequirements);
            }
            else
            {
                LockedRequirements.SetActive(false);
                LockedRequirementsSpecial.SetActive(true);
            }
        }
        else
        {
            LockedRequirements.SetActive(false);
            if (!SmartFoxConnection.LoggedInUser.HasWeapon(item.WeaponId))
            {
                ItemImageContainer.color = Color.black;
                BuyedStatus.gameObject.SetActive(false);
                // LockedState is null-checked in these two branches but not in the locked branch
                // above.
                if (LockedState)
                    LockedState.SetActive(true);
            }
            else
            {
                userHasItem = true;
                ItemImageContainer.color = Color.white;
                BuyedStatus.gameObject.SetActive(true);
                if (LockedState)
                    LockedState.SetActive(false);
            }
        }


        Name.text = LocalizationManager.GetTranslation("Items/Weapons/"+weapon.Name);
        Name.color = UIColors.Instance.GetColorByRarity(weapon.Rarity);
        RarityStroke.color = UIColors.Instance.GetColorByRarity(weapon.Rarity);
        // Owned weapons show the localized short level label and their total upgrade level;
        // unowned weapons show an empty level text.
        Level.text = SmartFoxConnection.LoggedInUser.HasWeapon(weapon.WeaponId) ? LocalizationManager.GetTranslation("Equipment/level_short") + " " + SmartFoxConnection.LoggedInUser.GetWeapon(weapon.WeaponId).GetTotalUpgradeLevel() : "";
        // The icon path is the weapon's PrefabName plus "_ArmouryIcon"; SetNativeSize then sizes
        // the image to the sprite.
        ItemIcon.sprite = Resources.Load<Sprite>("Images/ShopItems/Armoury/" + weapon.PrefabName + "_ArmouryIcon");
        ItemIcon.SetNativeSize();
    }

    private void DisplayRequirementText(int rank, Constants.PurchaseRequirement extraRequirements)
    {
        RequirementDescription.text = LocalizationManager.GetTranslation("user_rank_"+rank);
        RequirementRankImage.sprite = IconRepository.Instance.GetUserRankIcon(rank);
        // A Legend Cup requirement adds a second line below the rank name.
        if (extraRequirements == Constants.PurchaseRequirement.LegendCup)
            RequirementDescription.text += "\n" + LocalizationManager.GetTranslation("Requirements/legend_cup");
    }

    public void SetupArmouryItemData(ArmorItem item)
    {
        itemId = item.ArmorId;
        // Armor has no special-requirements panel, so a locked armor row always shows the plain
        // rank requirement.
        if (!SmartFoxConnection.LoggedInUser.HasArmor(item.Slot, item.ArmorId) && !item.CanPurchase) // locked
        {
            ItemImageContainer.color = Color.black;
            BuyedStatus.gameObject.SetActive(false);
            LockedState.SetActive(false);
            LockedRequirements.SetActive(true);
            DisplayRequirementText(item.Rank, Constants.PurchaseRequirement.None);
        }
        else
        {
            LockedRequirements.SetActive(false);
            if (!SmartFoxConnection.LoggedInUser.HasArmor(item.Slot, item.ArmorId))
            {
                ItemImageContainer.color = Color.black;
                BuyedStatus.gameObject.SetActive(false);
                if (LockedState)
                    LockedState.SetActive(true);
            }
            else
            {
                userHasItem = true;
                ItemImageContainer.color = Color.white;
                BuyedStatus.gameObject.SetActive(true);
                if (LockedState)
                    LockedState.SetActive(false);
            }
        }


        // Unlike weapons, armor rows do not set the level text.
        Name.text = LocalizationManager.GetTranslation("Items/Armor/" + item.Name);
        Name.color = UIColors.Instance.GetColorByRarity(item.Rarity);
        RarityStroke.color = UIColors.Instance.GetColorByRarity(item.Rarity);
        ItemIcon.sprite = Resources.Load<Sprite>("Images/ShopItems/Armoury/Armor/" + item.PrefabName + "_ArmouryIcon");
        ItemIcon.SetNativeSize();
    }

    public void MarkSelected(bool selected)
    {
        if (selected)
            ItemFrame.color = SelectedColor;
        else
            ItemFrame.color = userHasItem ? Color.white : Color.black;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MasterAudio.PlaySound("ui_button_click");
        OnSelect();
    }

    public void SpecialRequirementsClick()
    {
        string specialReq="";
        int desiredRank = 1;
        // Only item ids 9 and 10 have a special message and rank; any other id shows an empty
        // message with rank 1.
        switch (itemId)
        {
            case 9:
                specialReq = LocalizationManager.GetTranslation("Requirements/quickline_detailed");
                desiredRank = 35;
                break;
            case 10:
                specialReq = LocalizationManager.GetTranslation("Requirements/rg_excalibur_detailed");
                desiredRank = 38;
                break;
        }
        
        // The row is selected before the message opens, so the detail view shows the item the
        // requirement belongs to.
        OnSelect();
        MainMenuController.Instance.ClearSimpleMessage();
        MainMenuController.Instance.DisplaySimpleMessageWithRank(specialReq, desiredRank, () => MainMenuController.Instance.HideSimpleMessage());
    }

}
