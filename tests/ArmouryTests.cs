using System;
using System.IO;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArmouryTests : EngineTest
{
    /// <summary>The host's profile reply with the test's changes, as the server sends it after a purchase or delivery.</summary>
    internal static ISFSObject Profile(Action<ISFSObject> change)
    {
        // Reads and parses the data file on every call, so each call returns a separate reply
        // object and edits to one never reach another.
        var profile = TestGame.Json(File.ReadAllText(GameHost.DataFile)).GetSFSObject("replies").GetSFSObject("getProfileInfo");
        // The change is applied before returning, so the reply the server sends already holds the
        // test's edits.
        change(profile);
        return profile;
    }

    /// <summary>The user confirms the open confirmation dialog; the replies it leads to arrive.</summary>
    internal static void Confirm()
    {
        var dialog = MainMenuController.Instance.ConfirmationDialog;
        // Failing here shows at once that the step before never opened a dialog; calling OnConfirm
        // blindly would hide that.
        Assert.True(dialog.gameObject.activeSelf);
        dialog.OnConfirm();
        // Five frames leave room for a chain such as a purchase reply followed by the profile
        // reload it triggers.
        Engine.RunFrames(5);
    }

    /// <summary>The text of the message dialog the user sees.</summary>
    internal static string Message()
    {
        var dialog = MainMenuController.Instance.SimpleMessageDialog;
        Assert.True(dialog.gameObject.activeSelf);
        // Passing true also searches inactive children, so the text is found even if its own
        // object is hidden.
        return dialog.GetComponentInChildren<Text>(true).text;
    }

    static ArmouryController Open(Func<MainMenuSwitcher, GameObject> panel)
    {
        var switcher = MainMenuSwitcher.Instance;
        // The arsenal panel is opened first, then the chosen panel, so the back step has somewhere
        // to return to.
        switcher.OpenPanel(switcher.arsenalInfoPanel);
        switcher.OpenPanel(panel(switcher));
        // One frame passes before the controller is read. The selector runs twice: once to open
        // the panel, once to fetch its component.
        Engine.RunFrame();
        return panel(switcher).GetComponent<ArmouryController>();
    }

    static ArmouryItemEntry Row(ArmouryController armoury, int index)
    {
        // The index counts ArmouryItemEntry components under the list content in hierarchy order;
        // in these tests index 1 is the second item, e.g. Marksman after the equipped Hunter.
        return armoury.ArmouryItemsView.content.GetComponentsInChildren<ArmouryItemEntry>()[index];
    }

    static AccessoryItem Card(ArmouryController weapons, int slot)
    {
        weapons.DisplayAccessoriesPopup(slot);
        Engine.RunFrame();
        // Returns the first card in the popup, or null if the popup lists none.
        return weapons.PopupAccessories.AccessoriesScrollView.content.GetComponentInChildren<AccessoryItem>();
    }

    static Mesh PartMesh(string part)
    {
        // Builds the prefab path from the part name, e.g. "body_2" gives
        // "Prefabs/CharacterParts/body_2_mesh". The asserts compare this shared mesh by reference.
        return Resources.Load<GameObject>("Prefabs/CharacterParts/" + part + "_mesh").GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
    }

    /// <summary>Adds to the profile's list a copy of its first entry, changed by the test (another owned item).</summary>
    internal static void AddOwned(ISFSObject profile, string list, Action<ISFSObject> change)
    {
        // An unchanged profile supplies the first entry as a template, so the new item carries
        // every field the first has and the change overrides only what differs.
        var copy = Profile(_ => { }).GetSFSArray(list).GetSFSObject(0);
        change(copy);
        profile.GetSFSArray(list).AddSFSObject(copy);
    }

    static void OwnMarksman(ISFSObject profile)
    {
        // Makes weapon 2 owned but not equipped, with damage level 1, overriding the values copied
        // from the first weapon.
        AddOwned(profile, "weapons", w => { w.PutInt("weaponId", 2); w.PutBool("active", false); w.PutInt("activeCharm", -1); w.PutInt("activeBullets", -1); w.PutInt("damage", 1); });
    }

    // J24: the weapon list opens on the equipped gun; picking another compares its stats, and the preview turns full screen.
    [Fact]
    public void PickingAWeaponComparesItsStatsAndPreviewsIt()
    {
        TestGame.StartToMainMenu();
        var weapons = Open(s => s.weaponPanel);
        var view = weapons.DetailedItemView;
        Assert.Equal("Items/Weapons/Hunter", view.Name.text);
        Assert.True(view.ButtonEquipped.gameObject.activeSelf);

        // Null event data is enough because the handler is called directly, not through an event
        // system.
        Row(weapons, 1).OnPointerClick(null);
        Engine.RunFrame();
        Assert.Equal("Items/Weapons/Marksman", view.Name.text);
        // The picked gun's damage is shown with its difference from the equipped gun in green.
        Assert.Equal("450 <color=\"green\">+65</color>", view.StatDamage.TextValue.text);
        Assert.True(view.ButtonBuyMoney.gameObject.activeSelf);
        Assert.Equal("5000", view.MoneyPrice.text);
        var gun = view.PreviewContainer.transform.GetChild(0);
        // Exactly one child shows that the previous preview was replaced, not kept beside the new
        // one.
        Assert.Equal(1, view.PreviewContainer.transform.childCount);
        Assert.StartsWith("Marksman_Preview", gun.name);

        // Full screen: the list hides and a drag turns the gun; the menu's back leaves the preview.
        weapons.PreviewWeapon();
        Assert.False(weapons.ArmouryItemsView.gameObject.activeSelf);
        // Touch began at x=100 and moved to x=180 on the next frame: an 80-pixel drag to the
        // right.
        Input.touches = new[] { new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began } };
        Engine.RunFrame();
        Input.touches = new[] { new Touch { position = new Vector2(180, 100), phase = TouchPhase.Moved } };
        Engine.RunFrame();
        // Clearing the touches keeps later frames from seeing a held finger.
        Input.touches = null;
        Assert.NotEqual(0f, gun.localRotation.eulerAngles.y);
        MainMenuSwitcher.Instance.BackStepMenu();
        Assert.True(weapons.ArmouryItemsView.gameObject.activeSelf);
        Assert.False(gun.GetComponent<TouchControlModelRotator>().RotationActive);
    }

    // J24: the armour screen opens on the body slot; picking a piece compares it and dresses the model; the head slot adds battery bars.
    [Fact]
    public void PickingAnArmourPieceComparesItAndDressesTheModel()
    {
        TestGame.StartToMainMenu();
        var armour = Open(s => s.armorPanel);
        var view = armour.DetailedItemView;
        Assert.Equal("100", view.StatArmor.TextValue.text);

        Row(armour, 1).OnPointerClick(null);
        // 200 for the picked piece against 100 for the equipped one gives the +100 shown.
        Assert.Equal("200 <color=\"green\">+100</color>", view.StatArmor.TextValue.text);
        Assert.True(view.ButtonBuyMoney.gameObject.activeSelf);
        Assert.Same(PartMesh("body_2"), view.CharacterModel.MeshBody.sharedMesh);

        armour.ChooseArmorSlot((int)Constants.ArmorSlot.Head);
        Engine.RunFrame();
        Assert.Equal(4, armour.ArmouryItemsView.content.childCount); // the remove-helmet row and the three helmets
        Assert.True(view.StatBattery.gameObject.activeSelf);
        Assert.Equal("60", view.StatBattery.TextValue.text);
        armour.ChooseArmorSlot((int)Constants.ArmorSlot.Face);
        // The face slot hides the armour stat row.
        Assert.False(view.StatArmor.gameObject.activeSelf);
    }

    // J24: a gun above the user's rank shows its rank requirement and no buy button.
    [Fact]
    public void AWeaponAboveTheRankShowsTheRankItNeeds()
    {
        TestGame.StartToMainMenu();
        // The rank is lowered after login but before the panel opens, so the rows are built with
        // it.
        SmartFoxConnection.LoggedInUser.Rank = 1;
        var weapons = Open(s => s.weaponPanel);

        var row = Row(weapons, 1);
        Assert.True(row.LockedRequirements.activeSelf);
        Assert.Equal("user_rank_2", row.RequirementDescription.text);
        row.OnPointerClick(null);
        Assert.False(weapons.DetailedItemView.ButtonBuyMoney.gameObject.activeSelf);
        Assert.False(weapons.DetailedItemView.ButtonBuyDiamonds.gameObject.activeSelf);
    }

    // J25: equipping an owned gun and body armour tells the server and rebuilds the model; removing the helmet too.
    [Fact]
    public void EquippingAndRemovingTheHelmetTellTheServerAndRebuildTheModel()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("getProfileInfo", Profile(p =>
        {
            OwnMarksman(p);
            AddOwned(p, "armor", a => { a.PutInt("armorSlot", 1); a.PutInt("armorId", 2); a.PutBool("active", false); });
        }));
        // The reply was registered first; the five frames let the reloaded profile arrive before
        // the panels are opened.
        MainMenuServerConnector.Instance.ReloadProfileInfo();
        Engine.RunFrames(5);

        var weapons = Open(s => s.weaponPanel);
        Row(weapons, 1).OnPointerClick(null);
        weapons.DetailedItemView.Equip();
        Assert.Equal(2, server.LastRequest("equipWeapon").Params.GetInt("weaponId"));
        Assert.True(weapons.DetailedItemView.ButtonEquipped.gameObject.activeSelf);
        // Once equipped, the picked gun is the one compared against, so no difference is shown.
        Assert.Equal("450", weapons.DetailedItemView.StatDamage.TextValue.text);

        var armour = Open(s => s.armorPanel);
        var view = armour.DetailedItemView;
        var model = view.CharacterModel;
        Row(armour, 1).OnPointerClick(null);
        view.Equip();
        var equip = server.LastRequest("equipArmor").Params;
        Assert.Equal((1, 2), (equip.GetInt("armorSlot"), equip.GetInt("armorId")));
        Assert.Equal(SmartFoxConnection.LoggedInUser.GetTotalArmor().ToString(), view.ArmorTotal.text);
        // Clearing the mesh and then switching slots proves the body mesh is set again from the
        // equipped armour, not left over.
        model.MeshBody.sharedMesh = null;
        armour.ChooseArmorSlot((int)Constants.ArmorSlot.Head);
        Assert.Same(PartMesh("body_2"), model.MeshBody.sharedMesh);

        // The total is read before removal; the displayed total must then drop by exactly 50.
        var total = SmartFoxConnection.LoggedInUser.GetTotalArmor();
        armour.RemoveHelmet();
        Assert.NotNull(server.LastRequest("removeHelmet"));
        Assert.False(model.MeshHelmet.gameObject.activeSelf);
        Assert.Equal((total - 50).ToString(), view.ArmorTotal.text);
    }

    // J25: removing the helmet when none is worn changes nothing.
    [Fact]
    public void RemovingAHelmetThatIsNotWornChangesNothing()
    {
        var server = TestGame.StartToMainMenu();
        var armour = Open(s => s.armorPanel);
        armour.ChooseArmorSlot((int)Constants.ArmorSlot.Head);
        armour.RemoveHelmet();
        // The first call already took the helmet off; the total is recorded only after it.
        var total = armour.DetailedItemView.ArmorTotal.text;

        armour.RemoveHelmet();
        // The second call still sends a request; only the shown state must stay the same.
        Assert.Equal(2, server.Requests.Count(r => r.Command == "removeHelmet"));
        Assert.Equal(total, armour.DetailedItemView.ArmorTotal.text);
        Assert.False(armour.DetailedItemView.CharacterModel.MeshHelmet.gameObject.activeSelf);
    }

    // J26: buying a gun with money: confirmation, purchaseWeapon, then the reloaded profile shows it owned and the money spent.
    [Fact]
    public void BuyingAWeaponAsksConfirmationAndShowsItOwned()
    {
        var server = TestGame.StartToMainMenu();
        // Both replies are queued before the purchase: first the purchase result, then the profile
        // with money 0 and Marksman owned.
        server.Reply("purchaseWeapon", TestGame.Json("{\"success\":true}"));
        server.Reply("getProfileInfo", Profile(p =>
        {
            p.PutInt("money", 0);
            OwnMarksman(p);
        }));
        var weapons = Open(s => s.weaponPanel);
        var view = weapons.DetailedItemView;
        Row(weapons, 1).OnPointerClick(null);

        view.Purchase();
        Assert.Equal("Shop/msg_confirm_purchase", MainMenuController.Instance.ConfirmationDialog.QuestionMessage.text);
        Confirm();
        Assert.Equal(2, server.LastRequest("purchaseWeapon").Params.GetInt("weaponId"));
        Assert.True(view.ButtonEquip.gameObject.activeSelf);
        Assert.False(view.ButtonBuyMoney.gameObject.activeSelf);
        Assert.Equal("0", MainMenuController.Instance.MoneyText.text);
        // The purchase is also recorded as a metrics event.
        Assert.Contains(AppMetrica.Instance.Events, e => e.Name == "PurchaseWeapon");
    }

    // J26: too little money for an armour piece shows the message and buys nothing.
    [Fact]
    public void TooLittleMoneyForArmourShowsTheMessage()
    {
        var server = TestGame.StartToMainMenu();
        // 100 is below the 5000 price shown for Marksman, so the money check fails before any
        // confirmation.
        SmartFoxConnection.LoggedInUser.Money = 100;
        var armour = Open(s => s.armorPanel);
        Row(armour, 1).OnPointerClick(null);

        armour.DetailedItemView.Purchase();
        Assert.Equal("Messages/not_enough_money", Message());
        Assert.False(MainMenuController.Instance.ConfirmationDialog.gameObject.activeSelf);
        Assert.Null(server.LastRequest("purchaseArmor"));
    }

    // J27: a stat upgrade starts a countdown and a reminder; tapping it offers the skip, which cancels the reminder; the delivered push shows the next level.
    [Fact]
    public void AnUpgradeCountsDownCanBeSkippedAndIsDelivered()
    {
        var server = TestGame.StartToMainMenu();
        // A deliveryTime of 300000 matches the 300-second reminder and the 4-minute-59 timer
        // asserted below.
        server.Reply("purchaseWeaponUpgrade", TestGame.Json("{\"success\":true,\"deliveryTime\":300000}"));
        var weapons = Open(s => s.weaponPanel);
        // The upgrade button shows the upgrade rows in place of the list.
        weapons.ArmouryItemsView.gameObject.SetActive(false);
        weapons.UpgradeUI.SetActive(true);
        var damage = weapons.DetailedItemView.UpgradeControllers[0];
        Assert.Equal("<color=\"yellow\">Equipment/upgrade</color> +50", damage.UpgradeValue.text);
        Assert.Equal("200", damage.UpgradePrice.text);

        damage.Purchase();
        Confirm();
        var asked = server.LastRequest("purchaseWeaponUpgrade").Params;
        // Weapon 1 is the equipped Hunter; upgrade type 0 is the first row, the damage upgrade.
        Assert.Equal((1, 0), (asked.GetInt("weaponId"), asked.GetInt("upgradeType")));
        Assert.True(damage.WaitInfo.activeSelf);
        Assert.Equal("4 Timer/minutes. 59 Timer/seconds.", damage.WaitTimer.text);
        // A little over two seconds moves the timer from 59 to 57 seconds.
        Engine.RunFor(2.05f);
        Assert.Equal("4 Timer/minutes. 57 Timer/seconds.", damage.WaitTimer.text);
        Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.TriggerInSeconds == 300 && n.Text == "Your Items/Weapons/Hunter upgrade has been delivered");

        // Pressing the same row while it waits offers to skip the wait rather than buy again.
        damage.Purchase();
        Assert.Equal("Equipment/msg_confirm_speed_up", MainMenuController.Instance.ConfirmationDialog.QuestionMessage.text);
        Confirm();
        Assert.Equal(1, server.LastRequest("skipWeaponUpgradeDelay").Params.GetInt("weaponId"));
        // Skipping must cancel the 300-second reminder scheduled above.
        Assert.DoesNotContain(UTNotifications.Manager.Instance.Scheduled, n => n.TriggerInSeconds == 300);

        // The profile with damage level 3 is queued before the push, so the reload the push starts
        // receives it.
        server.Reply("getProfileInfo", Profile(p => p.GetSFSArray("weapons").GetSFSObject(0).PutInt("damage", 3)));
        server.Push("weaponUpgradeDelivered", TestGame.Json("{\"weaponId\":1}"));
        Engine.RunFrames(5);
        Assert.False(damage.WaitInfo.activeSelf);
        Assert.True(damage.UpgradeInfo.activeSelf);
        Assert.Contains(" 3 ", damage.UpgradeTitle.text);
    }

    // J27: an armour upgrade the server refuses starts no countdown.
    [Fact]
    public void ARefusedArmourUpgradeStartsNoCountdown()
    {
        var server = TestGame.StartToMainMenu();
        // The server refuses the upgrade, so the row must stay on its upgrade info.
        server.Reply("purchaseArmorUpgrade", TestGame.Json("{\"success\":false}"));
        var armour = Open(s => s.armorPanel);
        armour.ChooseArmorSlot((int)Constants.ArmorSlot.Head);
        armour.UpgradeUI.SetActive(true);
        var row = armour.DetailedItemView.ArmorUpgradeControllers[0];

        row.Purchase();
        Confirm();
        var asked = server.LastRequest("purchaseArmorUpgrade").Params;
        Assert.Equal((1, 0), (asked.GetInt("armorId"), asked.GetInt("upgradeType")));
        Assert.True(row.UpgradeInfo.activeSelf);
        Assert.False(row.WaitInfo.activeSelf);
        // The start-upgrade sound must not play for a refused upgrade.
        Assert.DoesNotContain("ui_start_upgrade", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
    }

    // J28: the accessory popup equips and unequips camouflage and buys charms; the slot buttons show what is fitted.
    [Fact]
    public void AccessoriesAreEquippedUnequippedAndBought()
    {
        var server = TestGame.StartToMainMenu();
        var weapons = Open(s => s.weaponPanel);
        // The charm slot shows the count from the host profile; the camouflage slot starts empty.
        Assert.Equal("3", weapons.EquippedCharm.TextCount.text);
        Assert.True(weapons.EquippedCamouflage.EmptySlot.activeSelf);

        var camouflage = Card(weapons, (int)Constants.AccessorySlot.Camouflage);
        Assert.Equal("Equipment/accessory_camouflage", weapons.PopupAccessories.TextTitle.text);
        Assert.Equal("2", camouflage.accessoryCount.text);
        camouflage.OnPointerClick(null);
        var equip = server.LastRequest("equipAccessory").Params;
        // Weapon 1, camouflage slot 2 and accessory 1 are sent with the equip.
        Assert.Equal((1, 2, 1), (equip.GetInt("weaponId"), equip.GetInt("accessorySlot"), equip.GetInt("accessoryId")));
        // Equipping closes the popup.
        Assert.False(weapons.PopupAccessories.gameObject.activeSelf);
        Assert.Equal("2", weapons.EquippedCamouflage.TextCount.text);

        // The popup is opened again so Unequip acts on the camouflage slot.
        Card(weapons, (int)Constants.AccessorySlot.Camouflage);
        weapons.PopupAccessories.Unequip();
        Assert.Equal(2, server.LastRequest("unequipAccessory").Params.GetInt("accessorySlot"));
        Assert.True(weapons.EquippedCamouflage.EmptySlot.activeSelf);

        server.Reply("purchaseAccessory", TestGame.Json("{\"success\":true}"));
        // The reloaded profile raises the first accessory's count to 8.
        server.Reply("getProfileInfo", Profile(p => p.GetSFSArray("accessories").GetSFSObject(0).PutInt("count", 8)));
        Card(weapons, (int)Constants.AccessorySlot.Charm).Purchase();
        Confirm();
        var bought = server.LastRequest("purchaseAccessory").Params;
        Assert.Equal((0, 1), (bought.GetInt("accessorySlot"), bought.GetInt("accessoryId")));
        // Both the popup card and the charm slot button must show the new count.
        Assert.Equal("8", weapons.PopupAccessories.AccessoriesScrollView.content.GetComponentInChildren<AccessoryItem>().accessoryCount.text);
        Assert.Equal("8", weapons.EquippedCharm.TextCount.text);
    }

    // J28: too few diamonds for a camouflage shows the message and buys nothing.
    [Fact]
    public void TooFewDiamondsForAnAccessoryShowsTheMessage()
    {
        var server = TestGame.StartToMainMenu();
        // Two diamonds are fewer than the 5 the camouflage card asks.
        SmartFoxConnection.LoggedInUser.Diamonds = 2;
        var weapons = Open(s => s.weaponPanel);

        var camouflage = Card(weapons, (int)Constants.AccessorySlot.Camouflage);
        Assert.Equal("5", camouflage.ButtonBuyForRubins.GetComponentInChildren<Text>().text);
        camouflage.Purchase();
        Assert.Equal("Messages/not_enough_rubies", Message());
        Assert.Null(server.LastRequest("purchaseAccessory"));
    }
}
