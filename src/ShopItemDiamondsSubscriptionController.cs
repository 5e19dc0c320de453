/*
 * Shows either the purchase button with the store's localized price or an active marker, depending
 * on whether the user's diamonds subscription is active. Purchase only calls OnPurchase, which
 * starts as a no-op so the call is valid until other code assigns a handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemDiamondsSubscriptionController : MonoBehaviour
{
    public Button ButtonPurchase;
    public GameObject SubscriptionActive;
    public Action OnPurchase = () => { };

    public void DisplaySubscriptionInfo()
    {
        if (SmartFoxConnection.LoggedInUser.IsDiamondsSubscriptionActive)
        {
            ButtonPurchase.gameObject.SetActive(false);
            SubscriptionActive.SetActive(true);
        }
        else
        {
            ButtonPurchase.gameObject.SetActive(true);
            SubscriptionActive.SetActive(false);
        }

        // The price label is set even when the button is hidden, so it is already correct if the
        // subscription later lapses.
        var localizedPrice = Purchaser.Controller.products.WithID("rubies_subscription").metadata.localizedPriceString;
        ButtonPurchase.GetComponentInChildren<Text>().text = localizedPrice;
    }

    public void Purchase()
    {
        OnPurchase();
    }
}
