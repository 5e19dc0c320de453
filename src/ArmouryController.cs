/*
 * Runs the armoury screen in one of two modes, listing either the shop weapons or the armor items
 * of one chosen body slot as rows built from a prefab. Each row's click handler holds the row's
 * index, and SelectItem turns that index back into a list position to move the highlight and fill
 * the detail view. In weapon mode the controller also shows the accessories equipped on the weapon
 * in the detail view and opens the accessory popup, whose equip and unequip callbacks update the
 * server, the local user and the character model. A quick double click on the background toggles a
 * full-body or weapon preview. While previewing, the item list and upgrade panel are hidden, and
 * the hidden state is kept so it can be restored afterwards.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Linq;
using I2.Loc;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ArmouryController : MonoBehaviour {
    public enum ArmouryType{  Weapons, Armor} 
    public ArmouryType Type;
    public ScrollRect ArmouryItemsView;
    public GameObject ArmouryItemEntryPrefab;
    public GameObject RemoveHelmetPrefab;
    public Button ButtonPreview;
    public DetailedArmouryItemView DetailedItemView;
    public GameObject UpgradeUI;
    /// <summary>
    /// Records whether the upgrade panel was showing when the preview hid it, so ShowUI reopens
    /// that panel instead of the item list.
    /// </summary>
    bool upgradeWasActive;
    bool viewingWeapon;
    
    public EquippedAccessoryButton EquippedCharm;
    public EquippedAccessoryButton EquippedBullets;
    public EquippedAccessoryButton EquippedCamouflage;
    
    [Space] public PopupAccessoriesController PopupAccessories;

    [Space]
    public MainMenuCharacterModel CharacterModel;
    public MainMenuSwitcher menuSwitcher;
    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Selects which armor slot's items fill the list in Armor mode; it is also used to choose the
    /// camera focus when leaving the full-body preview.
    /// </summary>
    Constants.ArmorSlot ChosenArmorSlot = Constants.ArmorSlot.Body; 
    float lastClickTime;
    bool showingFullBodyPreview;
    ArmouryArmorSlotSelection armorSlotSelection;

    private void OnEnable()
    {
        showingFullBodyPreview = false;
        // Only a screen that has the slot selector gets a slot chosen here, because
        // ChooseArmorSlot calls the selector without a null check. ChooseArmorSlot also builds the
        // list, so on such a screen the list is built twice.
        armorSlotSelection = GetComponent<ArmouryArmorSlotSelection>();
        if (armorSlotSelection != null)
            ChooseArmorSlot(1);
        // The detail view gets its back-reference before anything asks it to display an item.
        DetailedItemView.armouryController = this;
        DetailedItemView.InitMaxStats();
        
        InitArmouryItems();
        
        if (Type == ArmouryType.Weapons)
        {
            // Runs after InitArmouryItems, which has already put the active weapon into the detail
            // view, so the accessories shown belong to that weapon.
            DisplayEquippedAccessories();
            MainMenuSwitcher.Instance.OnPartyRoomEnter = () => DetailedItemView.gameObject.SetActive(false);
            MainMenuSwitcher.Instance.OnPartyRoomLeave = () => DetailedItemView.gameObject.SetActive(true);
        }

    }
    
    private void OnDisable()
    {
        // Clears the party-room hooks that OnEnable set, so the switcher no longer toggles this
        // screen's detail view once it is disabled.
        MainMenuSwitcher.Instance.OnPartyRoomEnter = null;
        MainMenuSwitcher.Instance.OnPartyRoomLeave = null;
    }

    public void ChooseArmorSlot(int slotId)
    {
        // Switching slot resets the full-body toggle, so the next double click opens the full-body
        // preview again.
        menuSwitcher.BackStepIfPrev();
        showingFullBodyPreview = false;
        ChosenArmorSlot = (Constants.ArmorSlot)slotId;
        armorSlotSelection.SelectArmorSlot(ChosenArmorSlot);
        InitArmouryItems();
        DetailedItemView.CharacterModel.BuildCharacterModelFromLocalUser();
    }
    private void InitArmouryItems()
    {
        // Destroy only takes effect at the end of the frame, so the children do not shift while
        // this loop walks them by index.
        for (var i = 0; i < ArmouryItemsView.content.childCount; i++)
            Destroy(ArmouryItemsView.content.GetChild(i).gameObject);


        int currentId = 0;

        switch (Type)
        {
            case ArmouryType.Weapons:
                foreach (var item in SmartFoxConnection.ServerData.ShopWeapons)
                {
                    // Copies the counter so that each row's lambda keeps its own index; capturing
                    // currentId directly would give every row the final count.
                    var itemId = currentId;
                    var obj = Instantiate(ArmouryItemEntryPrefab, ArmouryItemsView.content);
                    obj.GetComponent<ArmouryItemEntry>().OnSelect = () => SelectItem(itemId);
                    obj.GetComponent<ArmouryItemEntry>().SetupArmouryItemData(item);
                    // The user's active weapon is highlighted and shown in the detail view, so the
                    // screen opens on what is equipped.
                    if (SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId == item.WeaponId)
                    {
                        obj.GetComponent<ArmouryItemEntry>().MarkSelected(true);
                        DetailedItemView.DisplayDetailedInfo(item);
                    }
                    else
                        obj.GetComponent<ArmouryItemEntry>().MarkSelected(false);

                    currentId++;
                }

                // Scrolls the rebuilt list back to its start.
                StartCoroutine(Utils.PositionScrollRectHorizontal(ArmouryItemsView, 0.0f));
                break;
            case ArmouryType.Armor:
                // The remove-helmet row comes first, so in the Head slot every item row sits one
                // position after its index; SelectItem makes up for this.
                if (ChosenArmorSlot == Constants.ArmorSlot.Head)
                    Instantiate(RemoveHelmetPrefab, ArmouryItemsView.content);
                
                // Rows follow the dictionary's Values order, and SelectItem takes the item at the
                // row's position in that same order.
                foreach (var item in SmartFoxConnection.ServerData.ArmorItems[ChosenArmorSlot].Values)
                {
                    var itemId = currentId;
                    var obj = Instantiate(ArmouryItemEntryPrefab, ArmouryItemsView.content);
                    obj.GetComponent<ArmouryItemEntry>().OnSelect = () => SelectItem(itemId);
                    obj.GetComponent<ArmouryItemEntry>().SetupArmouryItemData(item);
                    // The user may have nothing equipped in this slot, so the key is checked
                    // before the equipped item's id is read.
                    if (SmartFoxConnection.LoggedInUser.ActiveArmor.ContainsKey(ChosenArmorSlot) 
                        && SmartFoxConnection.LoggedInUser.ActiveArmor[ChosenArmorSlot].ArmorId == item.ArmorId)
                    {
                        obj.GetComponent<ArmouryItemEntry>().MarkSelected(true);
                        DetailedItemView.DisplayDetailedInfo(item);
                    }
                    else
                        obj.GetComponent<ArmouryItemEntry>().MarkSelected(false);

                    currentId++;
                }

                StartCoroutine(Utils.PositionScrollRectHorizontal(ArmouryItemsView, 0.0f));
                break;
        }
    }

    /// <summary>
    /// Builds the same rows as InitArmouryItems but marks none of them, leaves the detail view
    /// alone and does not reset the scroll position.
    /// </summary>
    public void DisplayArmouryItems()
    {
        for (var i = 0; i < ArmouryItemsView.content.childCount; i++)
            Destroy(ArmouryItemsView.content.GetChild(i).gameObject);


        int currentId = 0;

        switch (Type)
        {
            case ArmouryType.Weapons:
                foreach (var item in SmartFoxConnection.ServerData.ShopWeapons)
                {
                    var itemId = currentId;
                    var obj = Instantiate(ArmouryItemEntryPrefab, ArmouryItemsView.content);
                    obj.GetComponent<ArmouryItemEntry>().OnSelect = () => SelectItem(itemId);
                    obj.GetComponent<ArmouryItemEntry>().SetupArmouryItemData(item);

                    currentId++;
                }

                break;
            case ArmouryType.Armor:
                if (ChosenArmorSlot == Constants.ArmorSlot.Head)
                    Instantiate(RemoveHelmetPrefab, ArmouryItemsView.content);

                foreach (var item in SmartFoxConnection.ServerData.ArmorItems[ChosenArmorSlot].Values)
                {
                    var itemId = currentId;
                    var obj = Instantiate(ArmouryItemEntryPrefab, ArmouryItemsView.content);
                    obj.GetComponent<ArmouryItemEntry>().OnSelect = () => SelectItem(itemId);
                    obj.GetComponent<ArmouryItemEntry>().SetupArmouryItemData(item);

                    currentId++;
                }

                break;
        }
    }

    /// <summary>
    /// Matching goes by list index, so child i must be the row of ShopWeapons[i]; this holds in
    /// weapon mode, which adds no extra leading row.
    /// </summary>
    void SelectEquippedWeapon()
    {
        for (int i = 0; i < SmartFoxConnection.ServerData.ShopWeapons.Count; i++)
        {
            ShopWeapon item = SmartFoxConnection.ServerData.ShopWeapons[i];
            if (SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId == item.WeaponId)
            {
                ArmouryItemsView.content.GetChild(i).GetComponent<ArmouryItemEntry>().MarkSelected(true);
                DetailedItemView.DisplayDetailedInfo(item);
            }
        }
    }

    void SelectItem(int id)
    {
        // Converts the row index into a child position. For example, in the Head slot index 0 is
        // child 1, because child 0 is the remove-helmet row.
        int elementId = (Type == ArmouryType.Armor && ChosenArmorSlot == Constants.ArmorSlot.Head) ? id + 1 : id;
        for (int j = 0; j < ArmouryItemsView.content.childCount; j++)
        {
            var itemEntry = ArmouryItemsView.content.GetChild(j).GetComponent<ArmouryItemEntry>();
            // Children without an ArmouryItemEntry component are skipped rather than marked.
            if (itemEntry != null)
                itemEntry.MarkSelected(j == elementId);
        }

        switch (Type)
        {
            case ArmouryType.Weapons:
                DetailedItemView.DisplayDetailedInfo(SmartFoxConnection.ServerData.ShopWeapons[id]);
                // A different weapon is now in the detail view, so its accessory buttons are
                // refreshed.
                DisplayEquippedAccessories();
                break;
            case ArmouryType.Armor:
                // ElementAt walks the dictionary values in the same order InitArmouryItems used,
                // so index id picks the item of the clicked row.
                DetailedItemView.DisplayDetailedInfo(SmartFoxConnection.ServerData.ArmorItems[ChosenArmorSlot].Values.ElementAt(id));
                break;
        }
    }

    public void DisplayAccessoriesPopup(int slotId)
    {
        // Each call replaces the popup's callbacks, so they always act on the weapon shown now and
        // on this call's slotId.
        PopupAccessories.OnPurchaseCompleted = DisplayEquippedAccessories;
        
        PopupAccessories.OnEquip = (Accessory accessory) =>
        {
            // Equipping only goes ahead when the user owns at least one of the accessory. The
            // detail view and model below are refreshed either way.
            if (SmartFoxConnection.LoggedInUser.GetAccessoryCount(accessory) > 0)
            {
                switch (accessory.Slot)
                {
                    case Constants.AccessorySlot.Charm:
                        MasterAudio.PlaySound("ui_equip_charm");
                        break;
                    case Constants.AccessorySlot.Camouflage:
                        MasterAudio.PlaySound("ui_equip_camouflage");
                        break;
                    case Constants.AccessorySlot.Bullets:
                        MasterAudio.PlaySound("ui_equip_bullets");
                        break;
                }
                
                // The server is told first and the local user copy is then changed directly,
                // without waiting for a reply.
                serverConnector.EquipAccessory(DetailedItemView.DisplayedWeapon.WeaponId, accessory.Slot, accessory.AccessoryId);
                SmartFoxConnection.LoggedInUser.EquipAccessory(DetailedItemView.DisplayedWeapon.WeaponId, accessory.Slot, accessory.AccessoryId);
                MainMenuSwitcher.Instance.BackStepMenu();
                DisplayEquippedAccessories();
            }
            
            DetailedItemView.DisplayDetailedInfo(DetailedItemView.DisplayedWeapon);
            CharacterModel.BuildCharacterModelFromLocalUser();
        };
        PopupAccessories.OnUnequip = () =>
        {
            // Unequip takes its slot from the slotId passed when the popup was opened, not from an
            // accessory.
            serverConnector.UnequipAccessory(DetailedItemView.DisplayedWeapon.WeaponId, (Constants.AccessorySlot)slotId);
            SmartFoxConnection.LoggedInUser.UnequipAccessory(DetailedItemView.DisplayedWeapon.WeaponId, (Constants.AccessorySlot)slotId);
            MainMenuSwitcher.Instance.BackStepMenu();
            DisplayEquippedAccessories();
            DetailedItemView.DisplayDetailedInfo(DetailedItemView.DisplayedWeapon);
            CharacterModel.BuildCharacterModelFromLocalUser();
        };

        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(MainMenuSwitcher.Instance.accessoriesPanel);
        // The list is built from the user's own copy of the weapon on display, for the requested
        // slot.
        PopupAccessories.DisplayAccessoryList(SmartFoxConnection.LoggedInUser.GetWeapon(DetailedItemView.DisplayedWeapon.WeaponId), 
            (Constants.AccessorySlot)slotId);
    }

    void DisplayEquippedAccessories()
    {
        // userWeapon is null when the user does not own the displayed weapon; each slot is then
        // looked up with -1 as the accessory id.
        var userWeapon = SmartFoxConnection.LoggedInUser.GetWeapon(DetailedItemView.DisplayedWeapon.WeaponId);
        
        EquippedCharm.DisplayAccessory(SmartFoxConnection.LoggedInUser.GetAccessoryById(Constants.AccessorySlot.Charm, userWeapon?.ActiveCharm ?? -1));
        EquippedBullets.DisplayAccessory(SmartFoxConnection.LoggedInUser.GetAccessoryById(Constants.AccessorySlot.Bullets, userWeapon?.ActiveBullets ?? -1));
        EquippedCamouflage.DisplayAccessory(SmartFoxConnection.LoggedInUser.GetAccessoryById(Constants.AccessorySlot.Camouflage, userWeapon?.ActiveCamouflage ?? -1));
    }

    public void RemoveHelmet()
    {
        // The server command sends no reply; local state, the character model and the armor total
        // are updated straight away.
        MainMenuServerConnector.Instance.SendCommandWithoutCallback("removeHelmet");
        SmartFoxConnection.LoggedInUser.RemoveHelmet();
        MainMenuController.Instance.UpdateCharacterModel();
        DetailedItemView.ArmorTotal.text = SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString();
        // Rebuilds the list without any highlight.
        DisplayArmouryItems();
    }

    public void BackgroundClicked()
    {
        // Clicks count as a double click when they are at most 0.25 s apart. For example, clicks
        // at 10.0 s and 10.2 s toggle the preview. Because lastClickTime is updated on every
        // click, a third click at 10.4 s toggles it again.
        if (Time.time - lastClickTime <= 0.25f)
        {
            if (Type == ArmouryType.Armor)
            {
                if (!showingFullBodyPreview)
                {
                    CharacterModel.ShowFulBodyPreview();
                    showingFullBodyPreview = true;
                }
                else
                {
                    // Leaving the full-body preview returns the camera to the part of the body for
                    // the chosen armor slot.
                    switch (ChosenArmorSlot)
                    {
                        case Constants.ArmorSlot.Face :
                            CharacterModel.ShowFace();
                            break;
                        case Constants.ArmorSlot.Body :
                            CharacterModel.ShowArmor();
                            break;
                        case Constants.ArmorSlot.Head :
                            CharacterModel.ShowHelmet();
                            break;
                        case Constants.ArmorSlot.Arms :
                            CharacterModel.ShowHands();
                            break;
                        case Constants.ArmorSlot.Legs :
                            CharacterModel.ShowLegs();
                            break;
                    }
                    showingFullBodyPreview = false;
                }
            }
            else  // weapons mode, preview weapon
            {
                PreviewWeapon();
            }
        }

        lastClickTime = Time.time;
    }

    public void PreviewWeapon()
    {
        if (!viewingWeapon)
            ViewWeaponModel();
        else
        {
            // When the preview is closed here, the back handler is cleared so a later back step
            // does not stop it a second time.
            menuSwitcher.OnGoBack = null;
            StopViewingWeapon();
        }
            
    }

    void ViewWeaponModel()
    {
        HideUI();
        DetailedItemView.ViewWeapon();
        viewingWeapon = true;
        // While the weapon is being previewed, the menu's back action closes the preview.
        menuSwitcher.OnGoBack = () => StopViewingWeapon();
    }
    void StopViewingWeapon()
    {
        ShowUI();
        DetailedItemView.StopViewingWeapon();
        viewingWeapon = false;
    }

    void HideUI()
    {
        ButtonPreview.gameObject.SetActive(false);
        DetailedItemView.HideWeaponUI();
        ArmouryItemsView.gameObject.SetActive(false);
        // Read before the panel is disabled, so it records whether the panel was showing before
        // the preview.
        upgradeWasActive = UpgradeUI.gameObject.activeInHierarchy;
        UpgradeUI.SetActive(false);
    }
    void ShowUI()
    {
        ButtonPreview.gameObject.SetActive(true);
        DetailedItemView.ShowWeaponUI();
        // Shows exactly one of the item list and the upgrade panel, whichever was showing before
        // HideUI.
        ArmouryItemsView.gameObject.SetActive(!upgradeWasActive);
        UpgradeUI.SetActive(upgradeWasActive);
    }
}
