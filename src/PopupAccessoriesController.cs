using System;
using DarkTonic.MasterAudio;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Accessories popup of the weapon armoury (MainMenuSwitcher.accessoriesPanel): lists every
/// accessory of one slot as an AccessoryItem card, buys them with game currency, and hands the
/// choice to equip or unequip back to ArmouryController through OnEquip and OnUnequip.
/// </summary>
public class PopupAccessoriesController : MonoBehaviour
{
    public Text TextTitle;
    public ScrollRect AccessoriesScrollView;
    public GameObject AccessoryItemPrefab;
    public Button ButtonUnequip;

    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Set by ArmouryController each time the popup opens; the defaults do nothing.
    /// </summary>
    public Action OnPurchaseCompleted = () => { };
    public Action<Accessory> OnEquip = accessory => { };
    public Action OnUnequip = () => { };

    /// <summary>
    /// The owned copy of the weapon shown in the armoury; null when the player does not own it.
    /// </summary>
    private UserWeapon weapon;
    private Constants.AccessorySlot slot;

    public void DisplayAccessoryList(UserWeapon weapon, Constants.AccessorySlot slot)
    {
        this.weapon = weapon;
        this.slot = slot;

        TextTitle.text = Constants.GetAccessorySlotDescription(slot);
        // Only a weapon that carries something in this slot can have it taken off.
        ButtonUnequip.gameObject.SetActive(weapon != null && GetFittedAccessoryId(weapon, slot) > -1);

        Utils.RemoveChildrenFromTransform(AccessoriesScrollView.content);

        // The cards show which accessory is fitted; a weapon the player does not own has none.
        UserWeapon shownWeapon = weapon ?? new UserWeapon(-1);
        foreach (Accessory accessory in SmartFoxConnection.ServerData.Accessories[slot].Values)
        {
            GameObject itemObject = Instantiate(AccessoryItemPrefab, AccessoriesScrollView.content);
            AccessoryItem item = itemObject.GetComponent<AccessoryItem>();
            item.OnSelect = SelectAccessory;
            item.OnPurchase = PurchaseAccessory;
            item.DisplayAccessoryInfo(shownWeapon, accessory);
        }
    }

    /// <summary>
    /// Unequip button.
    /// </summary>
    public void Unequip()
    {
        OnUnequip();
    }

    private void SelectAccessory(Accessory accessory)
    {
        // Accessories are fitted to an owned weapon only.
        if (weapon != null)
            OnEquip(accessory);
    }

    /// <summary>
    /// Money prices are checked against money, any other currency against diamonds, as the cards
    /// show them. After the purchase the profile is reloaded, so the counts come from the server.
    /// </summary>
    private void PurchaseAccessory(Accessory accessory)
    {
        bool priceInMoney = accessory.CurrencyType == (int)Constants.Currency.Money;
        int balance = priceInMoney ? SmartFoxConnection.LoggedInUser.Money : SmartFoxConnection.LoggedInUser.Diamonds;
        if (balance < accessory.Cost)
        {
            if (priceInMoney) menuController.DisplayNotEnoughMoney();
            else menuController.DisplayNotEnoughRubies();
            return;
        }

        menuController.DisplayConfirmationDialog(
            LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
            () => {
                serverConnector.PurchaseAccessory(accessory.Slot, accessory.AccessoryId, (ISFSObject result) => {
                    serverConnector.ReloadProfileInfo(() => {
                        MainMenuController.Instance.SetupProfileReloadedCallback();

                        MasterAudio.PlaySound("ui_purchase_equipment");
                        // The reload builds new weapon objects, so the shown weapon is looked up
                        // again before the list is redrawn.
                        UserWeapon reloadedWeapon = weapon != null ? SmartFoxConnection.LoggedInUser.GetWeapon(weapon.WeaponId) : null;
                        DisplayAccessoryList(reloadedWeapon, slot);
                        OnPurchaseCompleted();
                    });
                });
            },
            () => { }
        );
    }

    private static int GetFittedAccessoryId(UserWeapon weapon, Constants.AccessorySlot slot)
    {
        switch (slot)
        {
            case Constants.AccessorySlot.Charm: return weapon.ActiveCharm;
            case Constants.AccessorySlot.Bullets: return weapon.ActiveBullets;
            case Constants.AccessorySlot.Camouflage: return weapon.ActiveCamouflage;
        }
        return -1;
    }
}
