/*
 * Drives a detail panel for one weapon or armour piece. It shows the item's preview or character
 * model, compares its stats with what the player has equipped, and chooses which equip, buy and
 * upgrade buttons appear. The ArmouryController found among the parents sets whether the panel
 * works in weapon or armour mode, and that mode decides which upgrade-delivered server event is
 * subscribed while the panel is enabled. DisplayedWeapon and DisplayedArmor hold the item on show;
 * the buttons, equip, purchase and skip paths read them, testing the weapon first. Purchases and
 * upgrades each go through a confirmation dialog, then a server call, then a profile reload or a
 * local state change, and end by redrawing through DisplayDetailedInfo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Sfs2X.Util;
using Sfs2X.Entities.Data;

public class DetailedArmouryItemView : MonoBehaviour {
    /// <summary>
    /// Parent of the upgrade controls; it is deactivated whenever the item on show is not owned.
    /// </summary>
    public GameObject UpgradesContainer;
    /// <summary>
    /// When an owned weapon is shown, every controller receives the same owned UserWeapon.
    /// </summary>
    public ArmouryWeaponUpgradeController[] UpgradeControllers;
    /// <summary>
    /// Entries at indexes 2 and 3 are switched on or off by whether the armour has a battery, so
    /// the array needs at least four entries in that order.
    /// </summary>
    public ArmouryArmorUpgradeController[] ArmorUpgradeControllers;
    /// <summary>
    /// Holds the instantiated weapon preview; its existing children are destroyed before each new
    /// preview is added.
    /// </summary>
    public GameObject PreviewContainer;
    public Text Name;
    /// <summary>
    /// Shows the owned weapon's total upgrade level; it is hidden for weapons the player does not
    /// own.
    /// </summary>
    public Text CurrentLevel;
    public Text Description;
    /// <summary>
    /// The player's summed armour from GetTotalArmor, refreshed on enable, on equip, after purchase
    /// and on upgrade delivery in armour mode.
    /// </summary>
    public Text ArmorTotal;
    /// <summary>
    /// Each weapon bar receives the equipped value, the displayed value and the displayed weapon's
    /// maximum for that stat.
    /// </summary>
    public WeaponStatView StatDamage, StatFireRate, StatAccuracy, StatZoom, StatClipSize;
    public WeaponStatView StatArmor, StatCamouflage, StatBattery, StatSearching;
    public Button ButtonEquip;
    public Button ButtonEquipped;
    /// <summary>
    /// A plain GameObject toggled with SetActive directly, and not part of the reset at the start
    /// of DisplayActionButtons.
    /// </summary>
    public GameObject ButtonUpgrade;
    public Button ButtonRankRequired;
    /// <summary>
    /// Only the buy button that matches the item's currency is shown, and its price label receives
    /// the item's Cost.
    /// </summary>
    public Button ButtonBuyMoney;
    public Text MoneyPrice;
    public Button ButtonBuyDiamonds;
    public Text DiamondsPrice;

    /// <summary>
    /// Receives the armour item being viewed so the preview character wears it.
    /// </summary>
    public MainMenuCharacterModel CharacterModel;
    /// <summary>
    /// Neither DisplayDetailedInfo overload clears the other field; the buttons, equip, purchase
    /// and skip paths test DisplayedWeapon first.
    /// </summary>
    public ShopWeapon DisplayedWeapon;
    public ArmorItem DisplayedArmor;

    /// <summary>
    /// Set each time a weapon preview is instantiated, and used by ViewWeapon and
    /// StopViewingWeapon, which therefore need a weapon to have been shown first.
    /// </summary>
    private GameObject displayedWeaponObject;
    private TouchControlModelRotator displayedWeaponRotator;
    private TouchControlModelZooming displayedWeaponZoomer;

    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Found in Awake; its Type selects the mode for the event subscriptions, the maximum stat
    /// values and the armour total.
    /// </summary>
    [HideInInspector]
    public ArmouryController armouryController;
    [HideInInspector]
    public Constants.ArmorSlot ChosenArmorSlot;

    /// <summary>
    /// Runs before OnEnable, which reads armouryController.Type, so the parent lookup has to happen
    /// here.
    /// </summary>
    void Awake() {
        armouryController = GetComponentInParent<ArmouryController>();
    }

    /// <summary>
    /// Runs when the server reports that an upgrade has finished delivering. The profile is
    /// reloaded for the new levels, then whichever item is on show is redrawn. For armour it also
    /// refreshes the total, because upgrades change it.
    /// </summary>
    void OnUpgradeDelivered (ISFSObject result) {
        serverConnector.ReloadProfileInfo(() => {
            // The weapon is checked first, so armour is redrawn only when no weapon is held.
            if (DisplayedWeapon != null) DisplayDetailedInfo(DisplayedWeapon);
            else if (DisplayedArmor != null) {
                ArmorTotal.text = SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString();
                DisplayDetailedInfo(DisplayedArmor);
            }
        });
    }

    /// <summary>
    /// Subscribes only to the event that matches the armoury type, and OnDisable removes that same
    /// handler, so repeated enable cycles do not stack subscriptions.
    /// </summary>
    void OnEnable() {
        if (armouryController.Type == ArmouryController.ArmouryType.Weapons)
            serverConnector.weaponUpgradeDeliveredCallback += OnUpgradeDelivered;
        else if (armouryController.Type == ArmouryController.ArmouryType.Armor) {
            serverConnector.armorUpgradeDeliveredCallback += OnUpgradeDelivered;
            // Refreshing here makes the total match the current profile each time the panel is
            // enabled.
            ArmorTotal.text = SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString();
        }
    }

    void OnDisable() {
        if (armouryController.Type == ArmouryController.ArmouryType.Weapons)
            serverConnector.weaponUpgradeDeliveredCallback -= OnUpgradeDelivered;
        else if (armouryController.Type == ArmouryController.ArmouryType.Armor)
            serverConnector.armorUpgradeDeliveredCallback -= OnUpgradeDelivered;
    }

    /// <summary>
    /// Sets StatMaximumValue only on the bars of the current mode; the other mode's bars keep
    /// whatever values they already had.
    /// </summary>
    public void InitMaxStats() {
        switch (armouryController.Type) {
            case ArmouryController.ArmouryType.Weapons:
                StatDamage.StatMaximumValue = 5830;
                StatFireRate.StatMaximumValue = 1725;
                StatAccuracy.StatMaximumValue = 1400;
                StatZoom.StatMaximumValue = 32;
                StatClipSize.StatMaximumValue = 50;
                break;
            case ArmouryController.ArmouryType.Armor:
                StatArmor.StatMaximumValue = 5870;
                StatCamouflage.StatMaximumValue = 150;
                StatBattery.StatMaximumValue = 120;
                StatSearching.StatMaximumValue = 450;
                break;
        }
    }

    /// <summary>
    /// Redraws for a weapon in this order: upgrade info and level if the weapon is owned, a fresh
    /// preview model carrying the owned copy's charm and camouflage, the localized name and
    /// description, and finally the stat comparison and the buttons. DisplayedWeapon is assigned
    /// before those last two calls because both read the field and not the parameter.
    /// </summary>
    public void DisplayDetailedInfo(ShopWeapon item) {
        //Show weapon upgrade info
        if (SmartFoxConnection.LoggedInUser.HasWeapon(item.WeaponId)) {
            // GetWeapon is called for each controller, and every call returns the owned copy of
            // this weapon.
            foreach (ArmouryWeaponUpgradeController controller in UpgradeControllers)
                controller.DisplayUpgradeInfo(SmartFoxConnection.LoggedInUser.GetWeapon(item.WeaponId));

            CurrentLevel.gameObject.SetActive(true);
            // Combines the localized level label, a space and GetTotalUpgradeLevel; a total of 7
            // gives the label followed by " 7".
            CurrentLevel.text = I2.Loc.LocalizationManager.GetTranslation("Equipment/level") + " " + SmartFoxConnection.LoggedInUser.GetWeapon(item.WeaponId).GetTotalUpgradeLevel();
        } else {
            UpgradesContainer.SetActive(false);
            CurrentLevel.gameObject.SetActive(false);
        }

        // This must be set before DisplayWeaponStatComparison and DisplayActionButtons run, since
        // both read this field.
        DisplayedWeapon = item;

        Weapon weaponDefinition = SmartFoxConnection.ServerData.Weapons[item.WeaponId];
        Weapon equippedWeaponDefinition = SmartFoxConnection.ServerData.Weapons[SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId];

        //Display weapon model in container
        for (int i = 0; i < PreviewContainer.transform.childCount; i++)
            Destroy(PreviewContainer.transform.GetChild(i).gameObject);

        // The path is built from PrefabName: a PrefabName of X loads
        // Prefabs/Guns/Previews/X_Preview. Unity defers Destroy to the end of the frame, so the
        // old previews still exist at this point, but the lookups below search only the new
        // object.
        displayedWeaponObject = Instantiate(Resources.Load<GameObject>("Prefabs/Guns/Previews/"+weaponDefinition.PrefabName+"_Preview"), PreviewContainer.transform);
        // The rotator and zoomer are cached for the view and stop-viewing controls.
        displayedWeaponRotator = displayedWeaponObject.GetComponentInChildren<TouchControlModelRotator>();
        displayedWeaponZoomer = displayedWeaponObject.GetComponentInChildren<TouchControlModelZooming>();

        // Despite its name, this is the player's copy of the displayed weapon and not the active
        // one. It is null when the weapon is not owned, and then both accessories below are
        // cleared.
        UserWeapon equippedWeapon = SmartFoxConnection.LoggedInUser.GetWeapon(item.WeaponId);
        // A value above -1 indexes the Charm accessory list; otherwise null is passed so the
        // preview shows no charm.
        if (equippedWeapon != null && equippedWeapon.ActiveCharm > -1) {
            displayedWeaponObject.GetComponentInChildren<GunCharmModel>().DisplayCharm(SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][equippedWeapon.ActiveCharm]);
        } else displayedWeaponObject.GetComponentInChildren<GunCharmModel>().DisplayCharm(null);

        // Uses the same rule for camouflage: a value above -1 indexes the Camouflage list, and
        // anything else passes null.
        if (equippedWeapon != null && equippedWeapon.ActiveCamouflage > -1) {
            displayedWeaponObject.GetComponentInChildren<GunCamouflageTexture>().DisplayCamouflage(SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][equippedWeapon.ActiveCamouflage]);
        } else displayedWeaponObject.GetComponentInChildren<GunCamouflageTexture>().DisplayCamouflage(null);

        // Localization keys come from the definition's Name, and the description is stored under
        // Name plus "_desc".
        Name.text = I2.Loc.LocalizationManager.GetTranslation("Items/Weapons/" + weaponDefinition.Name);
        Description.text = I2.Loc.LocalizationManager.GetTranslation("Items/Weapons/" + weaponDefinition.Name + "_desc");

        DisplayWeaponStatComparison();
        DisplayActionButtons();
    }

    /// <summary>
    /// Redraws for an armour piece: upgrade controllers if it is owned, then the piece on the
    /// character model, then the stat comparison and the buttons. As in the weapon overload,
    /// DisplayedArmor is assigned before the helpers that read it.
    /// </summary>
    public void DisplayDetailedInfo(ArmorItem item) {
        //Show armor upgrade info
        if (SmartFoxConnection.LoggedInUser.HasArmor(item.Slot, item.ArmorId)) {
            // Only Head pieces feed data into the upgrade controllers, but the battery toggling
            // below runs for every owned slot.
            if (item.Slot == Constants.ArmorSlot.Head) {
                foreach (ArmouryArmorUpgradeController controller in ArmorUpgradeControllers)
                    controller.DisplayUpgradeInfo(SmartFoxConnection.LoggedInUser.GetArmor(item.Slot, item.ArmorId));
            }

            if (item.HasBattery()) {
                ArmorUpgradeControllers[2].gameObject.SetActive(true);
                ArmorUpgradeControllers[3].gameObject.SetActive(true);
            } else {
                ArmorUpgradeControllers[2].gameObject.SetActive(false);
                ArmorUpgradeControllers[3].gameObject.SetActive(false);
            }
        } else {
            // Hiding the container is the only change for unowned armour; the controllers keep
            // whatever they last displayed.
            UpgradesContainer.SetActive(false);
        }

        DisplayedArmor = item;
        // The character model shows the piece being viewed, whether or not it is equipped.
        CharacterModel.DisplayArmorItem(item);
        DisplayArmorStatComparison();
        DisplayActionButtons();
    }

    /// <summary>
    /// Fills each bar with the active weapon's value, the displayed weapon's value and the
    /// displayed weapon's maximum. An unowned weapon is compared through a new UserWeapon built
    /// from its id, so its unupgraded stats can still be shown.
    /// </summary>
    void DisplayWeaponStatComparison() {
        Weapon weaponDefinition = SmartFoxConnection.ServerData.Weapons[DisplayedWeapon.WeaponId];
        Weapon equippedWeaponDefinition = SmartFoxConnection.ServerData.Weapons[SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId];
        UserWeapon equippedWeapon = SmartFoxConnection.LoggedInUser.ActiveWeapon;
        UserWeapon displayedWeapon = SmartFoxConnection.LoggedInUser.GetWeapon(DisplayedWeapon.WeaponId);

        if (displayedWeapon == null) displayedWeapon = new UserWeapon(DisplayedWeapon.WeaponId);

        StatDamage.DisplayStatValue(
            equippedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.Damage), 
            displayedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.Damage),
            weaponDefinition.GetMaxWeaponStat(Constants.WeaponUpgrade.Damage));
        StatFireRate.DisplayStatValue(
            equippedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.FireRate), 
            displayedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.FireRate),
            weaponDefinition.GetMaxWeaponStat(Constants.WeaponUpgrade.FireRate));
        StatAccuracy.DisplayStatValue(
            equippedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.Accuracy),
            displayedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.Accuracy),
            weaponDefinition.GetMaxWeaponStat(Constants.WeaponUpgrade.Accuracy));
        // Zoom uses GetStatValue, while the other four stats use GetModifiedStatValue.
        StatZoom.DisplayStatValue(
            equippedWeapon.GetStatValue(Constants.WeaponUpgrade.Zoom),
            displayedWeapon.GetStatValue(Constants.WeaponUpgrade.Zoom),
            weaponDefinition.GetMaxWeaponStat(Constants.WeaponUpgrade.Zoom));
        StatClipSize.DisplayStatValue(
            equippedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.ClipSize), 
            displayedWeapon.GetModifiedStatValue(Constants.WeaponUpgrade.ClipSize),
            weaponDefinition.GetMaxWeaponStat(Constants.WeaponUpgrade.ClipSize));
    }

    /// <summary>
    /// Compares the displayed armour with whatever is equipped in the same slot, counting an empty
    /// slot as 0 for every stat. Face pieces hide all four bars. Other slots show armour and
    /// camouflage, and show battery and searching only when either piece has a battery.
    /// </summary>
    void DisplayArmorStatComparison() {
        // A slot with no entry in ActiveArmor gives null, and the stat lookups below then fall
        // back to 0.
        UserArmor equippedArmor = SmartFoxConnection.LoggedInUser.ActiveArmor.ContainsKey(DisplayedArmor.Slot) ? SmartFoxConnection.LoggedInUser.ActiveArmor[DisplayedArmor.Slot] : null;
        UserArmor displayedArmor = SmartFoxConnection.LoggedInUser.GetArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);
        // An unowned piece is compared through a new UserArmor built from its slot and id.
        if (displayedArmor == null) displayedArmor = new UserArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);

        if (DisplayedArmor.Slot != Constants.ArmorSlot.Face) {
            int equippedArmorValue = equippedArmor != null ? equippedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Armor) : 0;
            int equippedCamoValue = equippedArmor != null ? equippedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Camouflage) : 0;

            StatArmor.gameObject.SetActive(true);
            StatCamouflage.gameObject.SetActive(true);
            StatArmor.DisplayStatValue(equippedArmorValue, displayedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Armor), displayedArmor.ArmorDefinition.GetMaxArmorStat(Constants.ArmorUpgrade.Armor));
            StatCamouflage.DisplayStatValue(equippedCamoValue, displayedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Camouflage), displayedArmor.ArmorDefinition.GetMaxArmorStat(Constants.ArmorUpgrade.Camouflage));

            // The check covers both sides, so the battery and searching rows still appear when
            // only the equipped piece has a battery and the displayed one does not.
            if (displayedArmor.ArmorDefinition.HasBattery() || (equippedArmor != null && equippedArmor.ArmorDefinition.HasBattery())) {
                StatBattery.gameObject.SetActive(true);
                StatSearching.gameObject.SetActive(true);

                int equippedArmorBattery = equippedArmor != null ? equippedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Battery) : 0;
                int equippedArmorSearching = equippedArmor != null ? equippedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Searching) : 0;

                StatBattery.DisplayStatValue(equippedArmorBattery, displayedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Battery), displayedArmor.ArmorDefinition.GetMaxArmorStat(Constants.ArmorUpgrade.Battery));
                StatSearching.DisplayStatValue(equippedArmorSearching, displayedArmor.GetModifiedStatValue(Constants.ArmorUpgrade.Searching), displayedArmor.ArmorDefinition.GetMaxArmorStat(Constants.ArmorUpgrade.Searching));
            } else {
                StatBattery.gameObject.SetActive(false);
                StatSearching.gameObject.SetActive(false);
            }
        } else {
            StatArmor.gameObject.SetActive(false);
            StatCamouflage.gameObject.SetActive(false);
            StatBattery.gameObject.SetActive(false);
            StatSearching.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each path starts with the four equip and buy buttons hidden and turns on at most one of
    /// them. ButtonUpgrade is left out of that reset, so both the weapon and the armour branches
    /// set it explicitly.
    /// </summary>
    void DisplayActionButtons() {
        //Hide all buttons first
        ButtonEquip.gameObject.SetActive(false);
        ButtonEquipped.gameObject.SetActive(false);
        ButtonBuyMoney.gameObject.SetActive(false);
        ButtonBuyDiamonds.gameObject.SetActive(false);

        if (DisplayedWeapon != null) {
            if (SmartFoxConnection.LoggedInUser.HasWeapon(DisplayedWeapon.WeaponId)) {
                ButtonUpgrade.SetActive(true);

                // Equipped replaces Equip when the shown weapon is the active one.
                if (SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId == DisplayedWeapon.WeaponId)
                    ButtonEquipped.gameObject.SetActive(true);
                else ButtonEquip.gameObject.SetActive(true);
            } else {
                ButtonUpgrade.SetActive(false);

                // An unowned weapon gets a buy button only when its server definition allows
                // purchase; otherwise no equip or buy button is shown.
                if (SmartFoxConnection.ServerData.Weapons[DisplayedWeapon.WeaponId].CanPurchase) {
                    // Any CurrencyType other than the Money value shows the diamond button
                    // instead.
                    if (DisplayedWeapon.CurrencyType == (int) Constants.Currency.Money) {
                        ButtonBuyMoney.gameObject.SetActive(true);
                        MoneyPrice.text = DisplayedWeapon.Cost.ToString();
                    } else {
                        ButtonBuyDiamonds.gameObject.SetActive(true);
                        DiamondsPrice.text = DisplayedWeapon.Cost.ToString();
                    }
                }
            }
        } else if (DisplayedArmor != null) {
            if (SmartFoxConnection.LoggedInUser.HasArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId)) {
                // Upgrades are offered only for Head pieces, which matches the controller setup in
                // DisplayDetailedInfo.
                ButtonUpgrade.SetActive(DisplayedArmor.Slot == Constants.ArmorSlot.Head);

                if (SmartFoxConnection.LoggedInUser.ActiveArmor.ContainsKey(DisplayedArmor.Slot) && SmartFoxConnection.LoggedInUser.ActiveArmor[DisplayedArmor.Slot].ArmorId == DisplayedArmor.ArmorId)
                    ButtonEquipped.gameObject.SetActive(true);
                else ButtonEquip.gameObject.SetActive(true);
            } else {
                ButtonUpgrade.SetActive(false);

                // An unowned piece can be bought only at or below the player's rank; rank 5 armour
                // with a player at rank 4 shows no buy button.
                if (DisplayedArmor.Rank <= SmartFoxConnection.LoggedInUser.Rank) {
                    if (DisplayedArmor.CurrencyType == (int) Constants.Currency.Money) {
                        ButtonBuyMoney.gameObject.SetActive(true);
                        MoneyPrice.text = DisplayedArmor.Cost.ToString();
                    } else {
                        ButtonBuyDiamonds.gameObject.SetActive(true);
                        DiamondsPrice.text = DisplayedArmor.Cost.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the equip request to the server and applies it locally without waiting for a reply,
    /// then refreshes the character, stats and buttons so the Equipped state shows at once.
    /// </summary>
    public void Equip() {
        if (DisplayedWeapon != null) {
            MasterAudio.PlaySound("ui_equip_weapon");
            serverConnector.EquipWeapon(DisplayedWeapon.WeaponId);
            // The local change must come before the redraw, because the stat and button helpers
            // read ActiveWeapon from LoggedInUser.
            SmartFoxConnection.LoggedInUser.EquipWeapon(DisplayedWeapon.WeaponId);
            menuController.UpdateCharacterModel();
            DisplayWeaponStatComparison();
            DisplayActionButtons();
        } else if (DisplayedArmor != null) {
            MasterAudio.PlaySound("ui_equip_armor");
            serverConnector.EquipArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);
            SmartFoxConnection.LoggedInUser.EquipArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);
            menuController.UpdateCharacterModel();
            // The total is recomputed after the local equip so it includes the new piece.
            ArmorTotal.text = SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString();
            DisplayArmorStatComparison();
            DisplayActionButtons();
        }
    }

    /// <summary>
    /// Checks the player's funds locally, then asks for confirmation. On confirm it buys from the
    /// server, reloads the profile, redraws the item list and this panel, and reports an analytics
    /// event; cancelling does nothing.
    /// </summary>
    public void Purchase() {
        if (DisplayedWeapon != null) {
            // Type 1 is checked against Money and type 2 against Diamonds; any other type skips
            // both checks and goes straight to confirmation. For example, Cost 500 with type 1 and
            // 300 Money shows the not-enough-money message.
            if ((DisplayedWeapon.CurrencyType == 1 && SmartFoxConnection.LoggedInUser.Money < DisplayedWeapon.Cost) ||
            (DisplayedWeapon.CurrencyType == 2 && SmartFoxConnection.LoggedInUser.Diamonds < DisplayedWeapon.Cost)) {
                if (DisplayedWeapon.CurrencyType == 1) menuController.DisplayNotEnoughMoney();
                else menuController.DisplayNotEnoughRubies();
            } else {
                menuController.DisplayConfirmationDialog(
                    I2.Loc.LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
                    () => {
                        // The result is not inspected here; the profile reload runs whenever this
                        // callback fires.
                        serverConnector.PurchaseWeapon(DisplayedWeapon.WeaponId, (ISFSObject result) => {
                            serverConnector.ReloadProfileInfo(() => {
                                MainMenuController.Instance.SetupProfileReloadedCallback();

                                MasterAudio.PlaySound("ui_purchase_equipment");
                                // The list and the panel are both redrawn inside the reload
                                // callback, so both reflect the new ownership from the reloaded
                                // profile.
                                armouryController.DisplayArmouryItems();
                                DisplayDetailedInfo(DisplayedWeapon);
                                    
                                // The analytics payload carries the weapon's server-side Name.
                                Dictionary<string, object> weaponData = new Dictionary<string, object>();
                                weaponData.Add("WeaponName", SmartFoxConnection.ServerData.Weapons[DisplayedWeapon.WeaponId].Name);
                                AppMetrica.Instance.ReportEvent("PurchaseWeapon", weaponData);
                            });
                        });
                    },
                    () => { }
                );
            }
        } else if (DisplayedArmor != null) {
            // Uses the same currency rule as weapons: 1 is checked against Money, 2 against
            // Diamonds, and other types go straight to confirmation.
            if ((DisplayedArmor.CurrencyType == 1 && SmartFoxConnection.LoggedInUser.Money < DisplayedArmor.Cost) ||
            (DisplayedArmor.CurrencyType == 2 && SmartFoxConnection.LoggedInUser.Diamonds < DisplayedArmor.Cost)) {
                if (DisplayedArmor.CurrencyType == 1) menuController.DisplayNotEnoughMoney();
                else menuController.DisplayNotEnoughRubies();
            } else {
                menuController.DisplayConfirmationDialog(
                    I2.Loc.LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
                    () => {
                        serverConnector.PurchaseArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId, (ISFSObject result) => {
                            serverConnector.ReloadProfileInfo(() => {
                                MainMenuController.Instance.SetupProfileReloadedCallback();

                                MasterAudio.PlaySound("ui_purchase_equipment");
                                // The total is refreshed after the reload, since the new piece may
                                // change it.
                                ArmorTotal.text = SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString();
                                armouryController.DisplayArmouryItems();
                                DisplayDetailedInfo(DisplayedArmor);

                                Dictionary<string, object> armorData = new Dictionary<string, object>();
                                // The armour event carries both the slot name and the item name.
                                armorData.Add("ArmorSlot", DisplayedArmor.Slot.ToString());
                                armorData.Add("ArmorName", DisplayedArmor.Name);
                                AppMetrica.Instance.ReportEvent("PurchaseArmor", armorData);
                            });
                        });
                    },
                    () => { }
                );
            }
        }
    }

    /// <summary>
    /// Tapping the upgrade that is already being delivered turns into a skip-delay request.
    /// Otherwise, while levels remain, it refuses a second concurrent delivery, prices the next
    /// level with the squad discount, asks for confirmation, and on a successful reply records the
    /// delivery and its due time locally. Expects DisplayedWeapon to be owned.
    /// </summary>
    public void PurchaseUpgrade(Constants.WeaponUpgrade upgradeType) {
        Weapon weaponDefinition = SmartFoxConnection.ServerData.Weapons[DisplayedWeapon.WeaponId];
        UserWeapon equippedWeapon = SmartFoxConnection.LoggedInUser.GetWeapon(DisplayedWeapon.WeaponId);

        if (equippedWeapon.UpgradeDeliveryInProgress && equippedWeapon.DeliveredUpgradeType == upgradeType) {
            SkipUpgradeDelay();
        } else if (equippedWeapon.GetUpgradeLevel(upgradeType)-1 < weaponDefinition.Upgrades[upgradeType].Count) {
            if (equippedWeapon.UpgradeDeliveryInProgress) {
                menuController.DisplayErrorMessage(I2.Loc.LocalizationManager.GetTranslation("Equipment/msg_upgrade_in_progress"));
            } else {
                Weapon.Upgrade nextLevelUpgrade = weaponDefinition.Upgrades[upgradeType][equippedWeapon.GetUpgradeLevel(upgradeType)-1];

                // SquadLevels is indexed by the player's squad level, which supplies the discount
                // percentage.
                SquadLevel squadLevel = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel];
                int cost = nextLevelUpgrade.PurchaseCost;
                // The discount is a floored percentage off: a cost of 999 with a discount of 15
                // gives floor(999*85/100) = floor(849.15) = 849.
                cost = Mathf.FloorToInt(cost * (100 - squadLevel.BonusWeaponUpgradeDiscount) / 100f);
                
                if (SmartFoxConnection.LoggedInUser.Money < cost) {
                    menuController.DisplayNotEnoughMoney();
                } else {
                    menuController.DisplayConfirmationDialog(
                        I2.Loc.LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
                        () => {
                            serverConnector.PurchaseWeaponUpgrade(DisplayedWeapon.WeaponId, upgradeType, (ISFSObject result) => {
                                // A reply without success changes nothing and shows no message.
                                if (result.GetBool("success")) {
                                    MasterAudio.PlaySound("ui_start_upgrade");
                                    // The delivery is marked locally so the redraw below shows it
                                    // in progress without waiting for the delivered event.
                                    equippedWeapon.UpgradeDeliveryInProgress = true;
                                    equippedWeapon.DeliveredUpgradeType = upgradeType;

                                    // The due time is kept in milliseconds since the Unix epoch,
                                    // in UTC.
                                    double currentTime = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                                    if (result.ContainsKey("deliveryTime")) {
                                        // A server-supplied deliveryTime is a duration in
                                        // milliseconds added to the current time.
                                        equippedWeapon.DeliveredUpgradeDate = currentTime + result.GetLong("deliveryTime");

                                        // Bit 1 of the Notifications preference gates the
                                        // notification. The delay is passed in whole seconds, so
                                        // 90500 ms becomes 90.
                                        if ((PlayerPrefs.GetInt("Notifications", 0) & 1) > 0) {
                                            AppNotifications.Instance.ScheduleUpgradeDeliveredNotification((int)(result.GetLong("deliveryTime") / 1000f), equippedWeapon.BaseWeapon.WeaponId, true);
                                        }
                                    } else {
                                        // Without a server time, Delay is treated as minutes: a
                                        // Delay of 15 gives 15*60*1000 = 900000 ms.
                                        equippedWeapon.DeliveredUpgradeDate = currentTime + (long)(nextLevelUpgrade.Delay * 60 * 1000);
                                    }

                                    DisplayDetailedInfo(DisplayedWeapon);
                                }
                            });
                        },
                        () => {
                            //just hide the dialog
                        }
                    );
                }
            }
        }
    }

    /// <summary>
    /// Follows the weapon version for armour, reading levels from UpgradeLevels and the upgrade
    /// lists from DisplayedArmor. The price uses the same squad BonusWeaponUpgradeDiscount field as
    /// the weapon version.
    /// </summary>
    public void PurchaseUpgrade(Constants.ArmorUpgrade upgradeType) {
        UserArmor equippedArmor = SmartFoxConnection.LoggedInUser.GetArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);

        if (equippedArmor.UpgradeDeliveryInProgress && equippedArmor.DeliveredUpgradeType == upgradeType) {
            SkipUpgradeDelay();
        } else if (equippedArmor.UpgradeLevels[upgradeType]-1 < DisplayedArmor.Upgrades[upgradeType].Count) {
            if (equippedArmor.UpgradeDeliveryInProgress) {
                menuController.DisplayErrorMessage(I2.Loc.LocalizationManager.GetTranslation("Equipment/msg_upgrade_in_progress"));
            } else {
                ArmorItem.Upgrade nextLevelUpgrade = DisplayedArmor.Upgrades[upgradeType][equippedArmor.UpgradeLevels[upgradeType] - 1];

                SquadLevel squadLevel = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel];
                int cost = nextLevelUpgrade.PurchaseCost;
                cost = Mathf.FloorToInt(cost * (100 - squadLevel.BonusWeaponUpgradeDiscount) / 100f);

                if (SmartFoxConnection.LoggedInUser.Money < cost) {
                    menuController.DisplayNotEnoughMoney();
                } else {
                    menuController.DisplayConfirmationDialog(
                        I2.Loc.LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
                        () => {
                            // The server request identifies the armour by id only, without its
                            // slot.
                            serverConnector.PurchaseArmorUpgrade(DisplayedArmor.ArmorId, upgradeType, (ISFSObject result) => {
                                if (result.GetBool("success")) {
                                    MasterAudio.PlaySound("ui_start_upgrade");
                                    equippedArmor.UpgradeDeliveryInProgress = true;
                                    equippedArmor.DeliveredUpgradeType = upgradeType;

                                    double currentTime = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                                    if (result.ContainsKey("deliveryTime")) {
                                        equippedArmor.DeliveredUpgradeDate = currentTime + result.GetLong("deliveryTime");

                                        if ((PlayerPrefs.GetInt("Notifications", 0) & 1) > 0) {
                                            // The final argument is false for armour and true for
                                            // weapons, in both the schedule and the cancel calls.
                                            AppNotifications.Instance.ScheduleUpgradeDeliveredNotification((int)(result.GetLong("deliveryTime") / 1000f), equippedArmor.ArmorDefinition.ArmorId, false);
                                        }
                                    } else {
                                        // Delay is again taken as minutes and converted to
                                        // milliseconds, as in the weapon path.
                                        equippedArmor.DeliveredUpgradeDate = currentTime + (long)(nextLevelUpgrade.Delay * 60 * 1000);
                                    }

                                    DisplayDetailedInfo(DisplayedArmor);
                                }
                            });
                        },
                        () => {
                            //just hide the dialog
                        }
                    );
                }
            }
        }
    }

    /// <summary>
    /// Acts only while a delivery is in progress. It prices the skip from the upgrade entry at the
    /// current level of the delivered type, checks diamonds, asks for confirmation, then sends the
    /// skip request and cancels the pending notification. No local state or display is changed
    /// here.
    /// </summary>
    public void SkipUpgradeDelay() {
        if (DisplayedWeapon != null) {
            Weapon weaponDefinition = SmartFoxConnection.ServerData.Weapons[DisplayedWeapon.WeaponId];
            UserWeapon equippedWeapon = SmartFoxConnection.LoggedInUser.GetWeapon(DisplayedWeapon.WeaponId);

            if (equippedWeapon.UpgradeDeliveryInProgress) {
                Constants.WeaponUpgrade upgradeType = equippedWeapon.DeliveredUpgradeType;
                // Uses the same level-minus-one index as PurchaseUpgrade, so while the level is
                // unchanged the skip is priced by the entry that was bought.
                Weapon.Upgrade upgrade = weaponDefinition.Upgrades[upgradeType][equippedWeapon.GetUpgradeLevel(upgradeType) - 1];

                // For example, a DiscountedSkipDelayCost of 40 with 35 diamonds shows the
                // not-enough message instead of the dialog.
                if (SmartFoxConnection.LoggedInUser.Diamonds < upgrade.DiscountedSkipDelayCost) {
                    menuController.DisplayNotEnoughRubies();
                } else {
                    menuController.DisplayConfirmationDialog(
                        I2.Loc.LocalizationManager.GetTranslation("Equipment/msg_confirm_speed_up"),
                        () => {
                            serverConnector.SkipWeaponUpgradeDelay(DisplayedWeapon.WeaponId);
                            // The notification is cancelled right after the request is sent,
                            // without waiting for a server reply.
                            AppNotifications.Instance.CancelUpgradeDeliveredNotification(DisplayedWeapon.WeaponId, true);
                        },
                        () => {
                            //just hide the dialog
                        }
                    );
                }
            }
        } else if (DisplayedArmor != null) {
            UserArmor equippedArmor = SmartFoxConnection.LoggedInUser.GetArmor(DisplayedArmor.Slot, DisplayedArmor.ArmorId);

            if (equippedArmor.UpgradeDeliveryInProgress) {
                Constants.ArmorUpgrade upgradeType = equippedArmor.DeliveredUpgradeType;
                // The armour path prices the skip the same way, using UpgradeLevels minus one.
                ArmorItem.Upgrade upgrade = DisplayedArmor.Upgrades[upgradeType][equippedArmor.UpgradeLevels[upgradeType] - 1];

                if (SmartFoxConnection.LoggedInUser.Diamonds < upgrade.DiscountedSkipDelayCost) {
                    menuController.DisplayNotEnoughRubies();
                } else {
                    menuController.DisplayConfirmationDialog(
                        I2.Loc.LocalizationManager.GetTranslation("Equipment/msg_confirm_speed_up"),
                        () => {
                            serverConnector.SkipArmorUpgradeDelay(DisplayedArmor.ArmorId);
                            AppNotifications.Instance.CancelUpgradeDeliveredNotification(DisplayedArmor.ArmorId, false);
                        },
                        () => {
                            //just hide the dialog
                        }
                    );
                }
            }
        }
    }

    /// <summary>
    /// Hides the name, level, description and the five weapon stat bars; ShowWeaponUI switches the
    /// same set back on.
    /// </summary>
    public void HideWeaponUI() {
        Name.gameObject.SetActive(false);
        CurrentLevel.gameObject.SetActive(false);
        Description.gameObject.SetActive(false);

        StatDamage.gameObject.SetActive(false);
        StatFireRate.gameObject.SetActive(false);
        StatAccuracy.gameObject.SetActive(false);
        StatZoom.gameObject.SetActive(false);
        StatClipSize.gameObject.SetActive(false);
    }

    public void ShowWeaponUI() {
        Name.gameObject.SetActive(true);
        CurrentLevel.gameObject.SetActive(true);
        Description.gameObject.SetActive(true);

        StatDamage.gameObject.SetActive(true);
        StatFireRate.gameObject.SetActive(true);
        StatAccuracy.gameObject.SetActive(true);
        StatZoom.gameObject.SetActive(true);
        StatClipSize.gameObject.SetActive(true);
    }

    /// <summary>
    /// Relies on the rotator and zoomer cached by the last weapon preview in DisplayDetailedInfo.
    /// </summary>
    public void ViewWeapon() {
        displayedWeaponRotator.RotationActive = true;
        displayedWeaponZoomer.ViewingActive = true;
    }

    /// <summary>
    /// Puts the preview back to its reset rotation and zoom, then turns the touch controls off.
    /// </summary>
    public void StopViewingWeapon() {
        displayedWeaponRotator.RotationActive = false;
        displayedWeaponRotator.ResetRotation();
        displayedWeaponZoomer.ResetZooming();
        displayedWeaponZoomer.ViewingActive = false;
    }
}
