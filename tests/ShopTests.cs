/*
 * Drives the main menu's shop through the engine's frame loop and checks what each purchase sends
 * to the server and what it changes for the logged-in user. Each test starts the game at the main
 * menu, opens a shop tab, and finds entries by component type inside a scroll list's content. It
 * triggers a purchase and answers its confirmation through ArmouryTests.Confirm. Real-money items
 * go through StandInStore: NextPurchasePaid is set to true before each purchase meant to be paid,
 * and PurchasesAsked records the product ids in order. Game-currency items go to the server's
 * purchaseShopItem command, whose reply is set before the purchase.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : EngineTest
{
    /// <summary>
    /// Opens the shop through the menu switcher and runs one frame before the lists are read; the
    /// controller is then looked up in the scene.
    /// </summary>
    static ShopController OpenShop()
    {
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.shopPanel);
        Engine.RunFrame();
        return TestGame.Scene<ShopController>();
    }

    /// <summary>
    /// Returns every T under the list's content, nested ones included; inactive entries are left
    /// out because includeInactive defaults to false.
    /// </summary>
    static T[] Entries<T>(ScrollRect list) where T : Component { return list.content.GetComponentsInChildren<T>(); }

    /// <summary>
    /// Returns the text of the first Text on the button or its children, which is where the price
    /// labels are read.
    /// </summary>
    static string Label(Button button) { return button.GetComponentInChildren<Text>().text; }

    // J29: currency, promo and subscription are paid in the store, but the receipt check refuses them: nothing reaches the server, nothing is granted.
    [Fact]
    public void RealMoneyPurchasesWithoutAValidReceiptGrantNothing()
    {
        var server = TestGame.StartToMainMenu();
        var shop = OpenShop();
        // Single() also asserts that the real-money currency list holds exactly one entry.
        var money = Entries<ShopItemIngameCurrencyEntry>(shop.IngameCurrencyMoneyScrollView).Single();
        // A store-priced label starts with "$", unlike the game-currency prices such as "1000"
        // read later.
        Assert.StartsWith("$", Label(money.ButtonBuy));
        var promo = Entries<ShopItemPromoEntry>(shop.PromosScrollView).First(p => p.PromoId == 1);
        var subscription = Entries<ShopItemDiamondsSubscriptionController>(shop.IngameCurrencyDiamondsScrollView).Single();

        // The flag is set again before each of the three purchases, so each one reaches the
        // payment step.
        StandInStore.NextPurchasePaid = true;
        money.Purchase();
        Assert.Equal("Shop/msg_confirm_purchase_currency", MainMenuController.Instance.ConfirmationDialog.QuestionMessage.text);
        ArmouryTests.Confirm();
        StandInStore.NextPurchasePaid = true;
        promo.Purchase();
        ArmouryTests.Confirm();
        StandInStore.NextPurchasePaid = true;
        subscription.Purchase();
        ArmouryTests.Confirm();

        // The store was asked for all three products, in this order, so the refusal happens after
        // payment.
        Assert.Equal(new[] { "money_small", "starter_pack", "rubies_subscription" }, StandInStore.PurchasesAsked);
        // No command starting with "purchase" was sent, which covers the currency command and the
        // shop-item command alike.
        Assert.DoesNotContain(server.Requests, r => r.Command.StartsWith("purchase"));
        // 5000 is the money the test expects when nothing has been granted.
        Assert.Equal(5000, SmartFoxConnection.LoggedInUser.Money);
        // The promo is still listed and the subscription can still be bought, so neither was
        // marked as owned.
        Assert.Contains(Entries<ShopItemPromoEntry>(shop.PromosScrollView), p => p.PromoId == 1);
        Assert.True(subscription.ButtonPurchase.gameObject.activeSelf);
        Assert.False(SmartFoxConnection.LoggedInUser.IsDiamondsSubscriptionActive);
    }

    // J29: a purchase the user cancels in the store sends nothing and changes nothing.
    [Fact]
    public void ACancelledStorePurchaseSendsNothing()
    {
        var server = TestGame.StartToMainMenu();
        var shop = OpenShop();
        var diamonds = Entries<ShopItemIngameCurrencyEntry>(shop.IngameCurrencyDiamondsScrollView).Single();
        // 55 is the amount shown on the single diamonds pack.
        Assert.Equal("55", diamonds.CurrencyAmount.text);

        // NextPurchasePaid is left unset here, so the store request ends without payment.
        diamonds.Purchase();
        ArmouryTests.Confirm();
        // The store was still asked for the product, but no currency request followed, and
        // diamonds stay at 50.
        Assert.Equal(new[] { "diamonds_small" }, StandInStore.PurchasesAsked);
        Assert.Null(server.LastRequest("purchaseIngameCurrency"));
        Assert.Equal(50, SmartFoxConnection.LoggedInUser.Diamonds);
    }

    // J30: the avatar tab opens from the menu; an avatar and a booster pack are bought with game currency; the emblem tab opens too.
    [Fact]
    public void AvatarsAndBoostersAreBoughtWithGameCurrency()
    {
        var server = TestGame.StartToMainMenu();
        // Both replies are set before the purchase: the reloaded profile has 4000 money and owns
        // avatar 2, which makes the entry show as already bought and the header show 4000.
        server.Reply("purchaseShopItem", TestGame.Json("{\"success\":true}"));
        server.Reply("getProfileInfo", ArmouryTests.Profile(p => { p.PutInt("money", 4000); p.GetSFSArray("avatars").AddInt(2); }));
        // OpenShopAvatars opens the shop on its avatar tab with the emblem tab hidden, as the next
        // two asserts check.
        MainMenuController.Instance.OpenShopAvatars();
        Engine.RunFrame();
        var shop = TestGame.Scene<ShopController>();
        Assert.True(shop.ShopAvatarsScrollView.gameObject.activeInHierarchy);
        Assert.False(shop.ShopEmblemsScrollView.gameObject.activeInHierarchy);
        var avatar = Entries<ShopItemAvatarEmblemEntry>(shop.ShopAvatarsScrollView).First();
        Assert.Equal("Avatars/avatar_2", avatar.Name.text);
        Assert.Equal("1000", Label(avatar.ButtonBuyMoney));

        avatar.Purchase();
        ArmouryTests.Confirm();
        var bought = server.LastRequest("purchaseShopItem").Params;
        // Comparing a tuple checks group and id together: group 1 with item 2 for the avatar.
        Assert.Equal((1, 2), (bought.GetInt("shopItemGroup"), bought.GetInt("shopItemId")));
        Assert.True(Entries<ShopItemAvatarEmblemEntry>(shop.ShopAvatarsScrollView).First().ButtonAlreadyBought.gameObject.activeSelf);
        Assert.Equal("4000", MainMenuController.Instance.MoneyText.text);

        var booster = shop.Boosters[0];
        // Pack 0 shows 1 plus a green bonus of 5 and costs 300; it is sent as group 3, item 1.
        booster.SelectPack(0);
        Assert.Equal("1 + <color=\"green\">5</color>", booster.CurrentAmount.text);
        Assert.Equal("300", Label(booster.ButtonBuyMoney));
        booster.Purchase();
        ArmouryTests.Confirm();
        bought = server.LastRequest("purchaseShopItem").Params;
        Assert.Equal((3, 1), (bought.GetInt("shopItemGroup"), bought.GetInt("shopItemId")));

        // Switching to the emblem tab takes effect at once, with no frame run before the assert.
        MainMenuController.Instance.OpenShopEmblems();
        Assert.True(shop.ShopEmblemsScrollView.gameObject.activeInHierarchy);
    }

    // J30: too few diamonds for an emblem shows the message and buys nothing.
    [Fact]
    public void TooFewDiamondsForAnEmblemShowsTheMessage()
    {
        var server = TestGame.StartToMainMenu();
        // Sets 5 diamonds, below the emblem's price of 10 read from its diamonds button.
        SmartFoxConnection.LoggedInUser.Diamonds = 5;
        MainMenuController.Instance.OpenShopEmblems();
        Engine.RunFrame();
        var emblem = Entries<ShopItemAvatarEmblemEntry>(TestGame.Scene<ShopController>().ShopEmblemsScrollView).Single(e => e.emblem.EmblemId == 2);
        Assert.Equal("10", Label(emblem.ButtonBuyDiamonds));

        // The message appears without running a frame, and no purchaseShopItem request is sent.
        emblem.Purchase();
        Assert.Equal("Messages/not_enough_rubies", ArmouryTests.Message());
        Assert.Null(server.LastRequest("purchaseShopItem"));
    }
}
