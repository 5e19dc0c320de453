/*
 * Fills the shop pages and handles every purchase flow. Enabling waits for the purchasing service:
 * until it is initialized, a loading panel is shown and OnEnable is rerun from its callback.
 * DisplayShopItems rebuilds all lists from server data and the user's owned items, and each entry
 * calls back here to buy. Currency, promos and the subscription are bought through Purchaser,
 * avatars and emblems through the server connector. Each purchase plays a sound, then reloads the
 * profile or rebuilds the lists.
 */
using System;
using DarkTonic.MasterAudio;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public GameObject ContentArea;
    //Tabs на страницы
    public TabsController Tabs;
    /// <summary>
    /// Shown while the purchasing service is still initializing, so no entries or store prices are
    /// built before it is ready.
    /// </summary>
    [SerializeField] GameObject panelShopLoading;
    //---Бустеры 
    public ShopBoosterElement[] Boosters;
    //Валюта
    public ScrollRect IngameCurrencyMoneyScrollView;
    public ScrollRect IngameCurrencyDiamondsScrollView;
    //Промо акции
    public ScrollRect PromosScrollView;
    //Аватары и эмблемы 
    public TabsController TabsAvatarsEmblems;
    public ScrollRect ShopAvatarsScrollView;
    public ScrollRect ShopEmblemsScrollView;
    //Префабы для заполнения
    public GameObject ShopItemIngameMoneyPrefab;
    public GameObject ShopItemDiamondsSubscriptionPrefab;
    public GameObject ShopItemIngameDiamondsPrefab;
    public GameObject ShopItemPromoPrefab;
    public GameObject ShopItemAvatarEmblemPrefab;
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    // Use this for initialization
    void OnEnable()
    {
        // Both tab sets are reset on every enable, so the shop always reopens on its first pages.
        Tabs.SwitchToFirstTab();
        TabsAvatarsEmblems.SwitchToFirstTab();
        if (Purchaser.Instance.isInitialized)
        {
            panelShopLoading.SetActive(false);
            foreach (var boosterElement in Boosters)
            {
                boosterElement.SetupBoosterShopInfo();
            }
            UpdateShopInfo();
        }
        else
        {
            panelShopLoading.SetActive(true);
            Purchaser.Instance.InitializedCallback = () =>
            {
                // The rerun now takes the initialized branch; the callback clears itself only
                // afterwards, so it cannot fire a second time.
                OnEnable();
                Purchaser.Instance.InitializedCallback = null;
            };
        }
    }

    void OnDisable()
    {
        // Without this, an initialization that finished after the shop closed would rerun OnEnable
        // on a disabled panel.
        Purchaser.Instance.InitializedCallback = null;
    }

    public void OpenTabAvatars()
    {
        // Outer tab 3 is paired with inner tab 0 here and inner tab 1 in OpenTabEmblems, so both
        // jump to the same outer page.
        Tabs.SwitchToTabByIndex(3);
        TabsAvatarsEmblems.SwitchToTabByIndex(0);
    }

    public void OpenTabEmblems()
    {
        Tabs.SwitchToTabByIndex(3);
        TabsAvatarsEmblems.SwitchToTabByIndex(1);
    }

    //обновить данные о количестве бустеров 
    public void UpdateShopInfo()
    {
        // The lists are rebuilt first, then each booster redraws its current amount.
        DisplayShopItems();
        foreach (var boosterElement in Boosters)
        {
            boosterElement.DisplayCurrentAmount();
        }
    }

    //заполнить страницу вкусной кашей
    public void DisplayShopItems()
    {
        //Страница Валюты
        //Заполнение ScrollView игровой валюты для покупки 
        Utils.RemoveChildrenFromTransform(IngameCurrencyMoneyScrollView.content);
        // The same currency list feeds both pages; each pass keeps only one currency type.
        foreach (var currency in SmartFoxConnection.ServerData.ShopIngameCurrency)
        {
            //добавить элементы игровой валюты
            if (currency.CurrencyType == (int) CurrencyType.IngameMoney)
            {
                var go = Instantiate(ShopItemIngameMoneyPrefab, IngameCurrencyMoneyScrollView.content);
                var controller = go.GetComponent<ShopItemIngameCurrencyEntry>();
                controller.controller = this;
                controller.SetupShopItemData(currency);
            }
        }

        Utils.RemoveChildrenFromTransform(IngameCurrencyDiamondsScrollView.content);
        // The subscription entry is created before the diamond items, so it sits first in that
        // list.
        var goSub = Instantiate(ShopItemDiamondsSubscriptionPrefab, IngameCurrencyDiamondsScrollView.content);
        var controllerSub = goSub.GetComponent<ShopItemDiamondsSubscriptionController>();
        controllerSub.OnPurchase = OnPurchaseDiamondsSubscription;
        controllerSub.DisplaySubscriptionInfo();

        foreach (var currency in SmartFoxConnection.ServerData.ShopIngameCurrency)
        {
            //добавить элементы игровой валюты
            if (currency.CurrencyType == (int) CurrencyType.Diamond)
            {
                var go = Instantiate(ShopItemIngameDiamondsPrefab, IngameCurrencyDiamondsScrollView.content);
                var controller = go.GetComponent<ShopItemIngameCurrencyEntry>();
                controller.controller = this;
                controller.SetupShopItemData(currency);
            }
        }

        //Промо акции
        Utils.RemoveChildrenFromTransform(PromosScrollView.content);
        foreach (var promo in SmartFoxConnection.ServerData.Promos.Values)
        {
            //показываем если акция доступна для покупки
            if (!promo.OneTime || !SmartFoxConnection.LoggedInUser.OneTimePromos.Contains(promo.PromoId))
            {
                var go = Instantiate(ShopItemPromoPrefab, PromosScrollView.content);
                var controller = go.GetComponent<ShopItemPromoEntry>();
                controller.OnPurchase = OnPurchasePromo;
                controller.DisplayPromoData(promo);
            }
        }

        //Страница Аватаров и эмблем
        //Заполнение ScrollView аватаров для покупки//заполнение аватаров и Эмблем - ShopAvatarsScrollView - ShopEmblemsScrollView
        //очищаем содержимое
        Utils.RemoveChildrenFromTransform(ShopAvatarsScrollView.content);
        Utils.RemoveChildrenFromTransform(ShopEmblemsScrollView.content);
        foreach (var avatar in SmartFoxConnection.ServerData.Avatars.Values)
        {
            // Default avatars and those not marked purchaseable are left out, while every emblem
            // is listed and owned ones show as bought.
            if (!avatar.IsDefault && avatar.Purchaseable)
            {
                var go = Instantiate(ShopItemAvatarEmblemPrefab, ShopAvatarsScrollView.content);
                var controller = go.GetComponent<ShopItemAvatarEmblemEntry>();
                controller.controller = this;
                controller.DisplayAvatarData(avatar);
            }
        }

        foreach (var emblem in SmartFoxConnection.ServerData.Emblems.Values)
        {
            // All five lists share one tile prefab; the Display call decides which data the tile
            // holds.
            var go = Instantiate(ShopItemAvatarEmblemPrefab, ShopEmblemsScrollView.content);
            var controller = go.GetComponent<ShopItemAvatarEmblemEntry>();
            controller.controller = this;
            controller.DisplayEmblemData(emblem);
        }
    }
    
    //купить игровая валюта
    public void OnPurchaseCurrency(ShopItemIngameCurrency item)
    {
        MasterAudio.PlaySound("ui_button_click");
        // There is no balance check here, since store purchases are paid outside the in-game
        // currencies.
        menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Shop/msg_confirm_purchase_currency"), 
            () =>
        {
            //начисление гемов
            Purchaser.Instance.BuyCurrency(item, (result) =>
            {
                MasterAudio.PlaySound("ui_shop_purchase");
                // The profile reload refreshes balances; nothing in the shop itself is redrawn
                // afterwards.
                serverConnector.ReloadProfileInfo(() =>
                {
                });
            });
        }, 
            () =>
            {
                //back button pressed
            });
    }

    //купить промо
    public void OnPurchasePromo(Promo promo)
    {
        MasterAudio.PlaySound("ui_button_click");
        menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Shop/msg_confirm_purchase_promo"), 
            ()=>{
            Purchaser.Instance.BuyPromo(promo, (result) =>
                    {
                        MasterAudio.PlaySound("ui_shop_purchase");
                        if(promo.OneTime)
                        {
                            // Recorded locally so the rebuild below hides the promo at once,
                            // without waiting for a profile reload.
                            SmartFoxConnection.LoggedInUser.OneTimePromos.Add(promo.PromoId);
                        }
                        DisplayShopItems();
                    });
        }, 
        () =>
        {
            //back button pressed
        });
    }
    //покупка аватаров и эмблем
    public void OnPurchaseShopItem(ShopItem item)
    {
        MasterAudio.PlaySound("ui_button_click");
        // Built first and run only when the balance check below passes, so the confirmation dialog
        // opens only when the user has enough of the item's currency.
        Action confirm = () =>
        {
            menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Shop/msg_confirm_purchase"),
                ()=>
                {
                    serverConnector.PurchaseShopItem(item.ShopItemGroup, item.ShopItemId, (result) =>
                    {
                        MasterAudio.PlaySound("ui_shop_purchase");
                        // The reload must finish before UpdateShopInfo, so the new item shows as
                        // bought from fresh profile data.
                        serverConnector.ReloadProfileInfo(() =>
                        {
                            UpdateShopInfo();
                        });
                    });
                }, 
                () =>
                {
                    //back button pressed
                });
        };
        var currencyType = item.CurrencyType;
        // The comparison is inclusive: with 100 money and a cost of 100 the dialog still opens.
        // Any other currency type falls through with no dialog and no message.
        if (currencyType == (int) CurrencyType.IngameMoney)
        {
            if (SmartFoxConnection.LoggedInUser.Money >= item.Cost)
            {
                confirm();
            }
            else
            {
                menuController.DisplayNotEnoughMoney();
            }
        }
        else if( currencyType == (int) CurrencyType.Diamond)
        {
            if (SmartFoxConnection.LoggedInUser.Diamonds >= item.Cost)
            {
                confirm();
            }
            else
            {
                menuController.DisplayNotEnoughRubies();
            }
        }
    }

    //връзка с бекендом 
    //покупка подписки
    public void OnPurchaseDiamondsSubscription()
    {
        menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Shop/msg_confirm_purchase_subscription"),
                ()=>
                {
                    Purchaser.Instance.BuySubscription( (result) =>
                    {
                        // Only a successful result marks the subscription active locally and
                        // rebuilds the lists; on a failure nothing changes and no message is
                        // shown.
                        if(result.GetBool("success"))
                        {
                            MasterAudio.PlaySound("ui_shop_purchase");
                            SmartFoxConnection.LoggedInUser.IsDiamondsSubscriptionActive = true;
                            DisplayShopItems();
                        }
                    });
                }, 
                () =>
                {
                    //back button pressed
                });
    }
}
