// The armoury (weapons and armour, with their detail views, upgrade rows and accessory popup) and the shop
// (currency, promos, avatars and emblems, boosters) in the MainMenu scene, with the art their code loads.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A button as the scene's UI has it: an Image the code tints and a Text child for its label.</summary>
    static Button LabelledButton(Component owner, string name, bool shown = true)
    {
        var go = SceneFiller.Child(owner.gameObject, name);
        go.AddComponent<Image>();
        SceneFiller.Part(SceneFiller.Child(go, "Text"), typeof(Text));
        go.SetActive(shown);
        return go.AddComponent<Button>();
    }

    /// <summary>A game component on its own child object (a field's own instance, not the scene's shared one).</summary>
    static T Own<T>(SceneFiller scene, GameObject parent, string name) where T : Component
    {
        return (T)scene.Add(SceneFiller.Child(parent, name), typeof(T));
    }

    /// <summary>A tab bar whose tab panels are children of the owner, found later by name.</summary>
    static TabsController TabBar(Component owner, string name, params string[] panels)
    {
        var bar = SceneFiller.Child(owner.gameObject, name);
        var tabs = bar.AddComponent<TabsController>();
        tabs.Tabs = panels.Select(p =>
        {
            var button = SceneFiller.Child(bar, p + "Button");
            button.AddComponent<Image>();
            return new TabEntry { TabName = "Shop/" + p, TabButton = button.AddComponent<Button>(), TabPanel = SceneFiller.Child(owner.gameObject, p) };
        }).ToList();
        return tabs;
    }

    static ScrollRect ListIn(Component owner, string panel, string name)
    {
        return (ScrollRect)SceneFiller.Part(SceneFiller.Child(owner.transform.Find(panel).gameObject, name), typeof(ScrollRect));
    }

    /// <summary>A body part: a skinned mesh (and the same mesh in a MeshFilter, for the rigid helmet) named after the asset.</summary>
    static GameObject MeshPrefab(string path)
    {
        var go = new GameObject(System.IO.Path.GetFileName(path));
        var mesh = new Mesh { name = go.name };
        go.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        return Engine.MakePrefab(go);
    }

    /// <summary>A prefab made while the game runs (a Resources load): built inactive so no script starts on the asset.</summary>
    static GameObject LoadedPrefab(SceneFiller scene, string name, params System.Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        foreach (var type in components) scene.Fill(go.AddComponent(type));
        Engine.MakePrefab(go);
        go.SetActive(true);
        return go;
    }

    static partial void ArmouryScreens(SceneFiller scene)
    {
        var t = scene.Table;

        // Art the armoury loads by name: gun previews (turned and zoomed by touch) and body parts (the charm meshes
        // come from the game-room screens' registration).
        Resources.Register("Prefabs/Guns/Previews/", (path, type) => type == typeof(GameObject) || type == typeof(Object)
            ? LoadedPrefab(scene, System.IO.Path.GetFileName(path), typeof(TouchControlModelRotator), typeof(TouchControlModelZooming), typeof(GunCharmModel), typeof(GunCamouflageTexture))
            : null);
        Resources.Register("Prefabs/CharacterParts/", (path, type) => type == typeof(GameObject) ? MeshPrefab(path) : null);
        Resources.Register("Prefabs/ShopPromo/", (path, type) => type == typeof(GameObject) ? Engine.MakePrefab(new GameObject(System.IO.Path.GetFileName(path))) : null);

        // The helmet is a rigid mesh: its renderer has a MeshFilter beside it, as a scene's 3D object has.
        if (!t.ContainsKey("MainMenuCharacterModel.MeshHelmet"))
            t["MainMenuCharacterModel.MeshHelmet"] = c =>
            {
                var helmet = SceneFiller.Child(c.gameObject, "MeshHelmet");
                helmet.AddComponent<MeshFilter>();
                return helmet.AddComponent<MeshRenderer>();
            };

        // The arsenal: one ArmouryController for weapons, one (with the slot selector) for armour, each with its detail view.
        var building = ArmouryController.ArmouryType.Weapons;
        System.Func<ArmouryController.ArmouryType, ArmouryController> armoury = type =>
        {
            building = type;
            var go = new GameObject(type + "Panel", typeof(RectTransform));
            go.SetActive(false);
            if (type == ArmouryController.ArmouryType.Armor) scene.Add(go, typeof(ArmouryArmorSlotSelection));
            var controller = (ArmouryController)scene.Add(go, typeof(ArmouryController));
            controller.Type = type;
            return controller;
        };
        t["MainMenuSwitcher.arsenalInfoPanel"] = c => scene.Panel(c, "ArsenalInfoPanel");
        t["MainMenuSwitcher.weaponPanel"] = _ => armoury(ArmouryController.ArmouryType.Weapons).gameObject;
        t["MainMenuSwitcher.weaponsList"] = c => ((MainMenuSwitcher)c).weaponPanel.GetComponent<ArmouryController>().ArmouryItemsView.gameObject;
        t["MainMenuSwitcher.armorPanel"] = _ => armoury(ArmouryController.ArmouryType.Armor).gameObject;
        t["MainMenuSwitcher.armorList"] = c => ((MainMenuSwitcher)c).armorPanel.GetComponent<ArmouryController>().ArmouryItemsView.gameObject;
        t["MainMenuSwitcher.upgradeWeaponPanel"] = c => ((MainMenuSwitcher)c).weaponPanel.GetComponent<ArmouryController>().UpgradeUI;

        GameObject itemEntry = null;
        t["ArmouryController.ArmouryItemEntryPrefab"] = _ => itemEntry ?? (itemEntry = scene.Prefab("ArmouryItemEntry", typeof(ArmouryItemEntry)));
        t["ArmouryController.DetailedItemView"] = c => Own<DetailedArmouryItemView>(scene, c.gameObject, "DetailedItemView");
        // The upgrade button opens the detail view's upgrade rows in place of the item list.
        t["ArmouryController.UpgradeUI"] = c => ((ArmouryController)c).DetailedItemView.UpgradesContainer;
        foreach (var slot in new[] { "EquippedCharm", "EquippedBullets", "EquippedCamouflage" })
            t["ArmouryController." + slot] = c => Own<EquippedAccessoryButton>(scene, c.gameObject, slot);

        t["DetailedArmouryItemView.PreviewContainer"] = c => SceneFiller.Child(c.gameObject, "PreviewContainer");
        foreach (var stat in new[] { "StatDamage", "StatFireRate", "StatAccuracy", "StatZoom", "StatClipSize", "StatArmor", "StatCamouflage", "StatBattery", "StatSearching" })
            t["DetailedArmouryItemView." + stat] = c => Own<WeaponStatView>(scene, c.gameObject, stat);
        // One upgrade row per stat, in the order of the upgrade enums, inside the upgrades container.
        t["DetailedArmouryItemView.UpgradeControllers"] = c => building != ArmouryController.ArmouryType.Weapons ? new ArmouryWeaponUpgradeController[0]
            : SceneFiller.Many(5, i =>
            {
                var row = Own<ArmouryWeaponUpgradeController>(scene, ((DetailedArmouryItemView)c).UpgradesContainer, "Upgrade" + (Constants.WeaponUpgrade)i);
                row.UpgradeType = (Constants.WeaponUpgrade)i;
                row.DetailedItemView = (DetailedArmouryItemView)c;
                return row;
            });
        t["DetailedArmouryItemView.ArmorUpgradeControllers"] = c => building != ArmouryController.ArmouryType.Armor ? new ArmouryArmorUpgradeController[0]
            : SceneFiller.Many(4, i =>
            {
                var row = Own<ArmouryArmorUpgradeController>(scene, ((DetailedArmouryItemView)c).UpgradesContainer, "Upgrade" + (Constants.ArmorUpgrade)i);
                row.UpgradeType = (Constants.ArmorUpgrade)i;
                row.DetailedItemView = (DetailedArmouryItemView)c;
                return row;
            });

        // The accessory popup's cards.
        t["PopupAccessoriesController.AccessoryItemPrefab"] = _ => scene.Prefab("AccessoryItem", typeof(AccessoryItem));
        t["AccessoryItem.ButtonBuyForDollars"] = c => LabelledButton(c, "ButtonBuyForDollars", false);
        t["AccessoryItem.ButtonBuyForRubins"] = c => LabelledButton(c, "ButtonBuyForRubins", false);

        // The shop: tabs 0 money, 1 diamonds (subscription first), 2 promos, 3 avatars and emblems, 4 boosters.
        t["ShopController.Tabs"] = c => TabBar(c, "Tabs", "TabMoney", "TabDiamonds", "TabPromos", "TabAvatarsEmblems", "TabBoosters");
        t["ShopController.Boosters"] = c => SceneFiller.Many(3, i =>
        {
            var booster = Own<ShopBoosterElement>(scene, c.transform.Find("TabBoosters").gameObject, "Booster" + (i + 1));
            booster.BoosterType = i + 1;
            return booster;
        });
        t["ShopController.IngameCurrencyMoneyScrollView"] = c => ListIn(c, "TabMoney", "MoneyList");
        t["ShopController.IngameCurrencyDiamondsScrollView"] = c => ListIn(c, "TabDiamonds", "DiamondsList");
        t["ShopController.PromosScrollView"] = c => ListIn(c, "TabPromos", "PromosList");
        t["ShopController.TabsAvatarsEmblems"] = c => TabBar(c.transform.Find("TabAvatarsEmblems"), "TabsAvatarsEmblems", "TabAvatars", "TabEmblems");
        t["ShopController.ShopAvatarsScrollView"] = c => ListIn(c.transform.Find("TabAvatarsEmblems"), "TabAvatars", "AvatarsList");
        t["ShopController.ShopEmblemsScrollView"] = c => ListIn(c.transform.Find("TabAvatarsEmblems"), "TabEmblems", "EmblemsList");
        t["ShopController.ShopItemIngameMoneyPrefab"] = _ => scene.Prefab("ShopItemIngameMoney", typeof(ShopItemIngameCurrencyEntry));
        t["ShopController.ShopItemIngameDiamondsPrefab"] = _ => scene.Prefab("ShopItemIngameDiamonds", typeof(ShopItemIngameCurrencyEntry));
        t["ShopController.ShopItemDiamondsSubscriptionPrefab"] = _ => scene.Prefab("ShopItemDiamondsSubscription", typeof(ShopItemDiamondsSubscriptionController));
        t["ShopController.ShopItemPromoPrefab"] = _ => scene.Prefab("ShopItemPromo", typeof(ShopItemPromoEntry));
        t["ShopController.ShopItemAvatarEmblemPrefab"] = _ => scene.Prefab("ShopItemAvatarEmblem", typeof(ShopItemAvatarEmblemEntry));
        t["ShopItemIngameCurrencyEntry.ButtonBuy"] = c => LabelledButton(c, "ButtonBuy");
        t["ShopItemDiamondsSubscriptionController.ButtonPurchase"] = c => LabelledButton(c, "ButtonPurchase");
        t["ShopItemPromoEntry.ButtonBuy"] = c => LabelledButton(c, "ButtonBuy");
        // An entry shows only the button its state turns on.
        t["ShopItemAvatarEmblemEntry.ButtonBuyMoney"] = c => LabelledButton(c, "ButtonBuyMoney", false);
        t["ShopItemAvatarEmblemEntry.ButtonBuyDiamonds"] = c => LabelledButton(c, "ButtonBuyDiamonds", false);
        t["ShopItemAvatarEmblemEntry.ButtonAlreadyBought"] = c => LabelledButton(c, "ButtonAlreadyBought", false);
        t["ShopBoosterElement.PackSelectionButtons"] = c => SceneFiller.Many(3, i => LabelledButton(c, "Pack" + i));
        t["ShopBoosterElement.ButtonBuyMoney"] = c => LabelledButton(c, "ButtonBuyMoney", false);
        t["ShopBoosterElement.ButtonBuyDiamonds"] = c => LabelledButton(c, "ButtonBuyDiamonds", false);
    }
}
