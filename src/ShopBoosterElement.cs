/*
 * Shows one booster type in the shop. It collects the shop items of the booster group whose pack
 * has that type, labels a pack button with each pack's amount and shows the buy button for the
 * selected pack's currency. shopBoosters and shopItems are parallel lists, so the same index means
 * the same pack in SelectPack, DisplayCurrentAmount and Purchase. SetupBoosterShopInfo must run
 * first, because it creates those lists.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class ShopBoosterElement : MonoBehaviour
{
    public int BoosterType;
    public Text CurrentAmount;
    public Button[] PackSelectionButtons;
    public Button ButtonBuyMoney;
    public Button ButtonBuyDiamonds;

    public Color ActiveButtonColor = new Color(1f, 0.8f, 0f);
    public Color InactiveButtonColor = new Color(0.6f, 0.6f, 0.6f);

    public ShopController controller;
    private int currentPackId;
    private List<BoosterPack> shopBoosters;
    private List<ShopItem> shopItems;

    public void SetupBoosterShopInfo()
    {
        shopBoosters = new List<BoosterPack>();
        shopItems = new List<ShopItem>();
        foreach (var item in SmartFoxConnection.ServerData.ShopItems)
        {
            // Keeps items in list order, so button i always stands for the i-th matching pack.
            if (item.ShopItemGroup == (int) Constants.ShopItemGroups.Booster)
            {
                BoosterPack booster;
                SmartFoxConnection.ServerData.Boosters.TryGetValue(item.ShopItemId, out booster);
                if (booster.BoosterType == BoosterType)
                {
                    shopBoosters.Add(booster);
                    shopItems.Add(item);
                }
            }
        }

        // Needs at least as many buttons as matching packs; extra buttons keep their old labels.
        for (var i = 0; i < shopBoosters.Count; i++)
        {
            PackSelectionButtons[i].GetComponentInChildren<Text>().text = shopBoosters[i].Amount.ToString();
        }

        // Selects the first pack, so this type needs at least one pack in the server data.
        SelectPack(0);
    }

    public void SelectPack(int packId)
    {
        MasterAudio.PlaySound("ui_button_click");
        currentPackId = packId;

        for (var i = 0; i < shopBoosters.Count; i++)
        {
            DisplayPackSelectionStatus(PackSelectionButtons[i], i == packId);
        }

        ButtonBuyMoney.gameObject.SetActive(false);
        ButtonBuyDiamonds.gameObject.SetActive(false);
        
        // Only one buy button stays visible; a currency other than money or diamonds leaves both
        // hidden.
        switch (shopItems[packId].CurrencyType)
        {
            case (int) CurrencyType.IngameMoney:
                ButtonBuyMoney.gameObject.SetActive(true);
                ButtonBuyMoney.GetComponentInChildren<Text>().text = shopItems[packId].Cost.ToString();
                break;
            case (int) CurrencyType.Diamond:
                ButtonBuyDiamonds.gameObject.SetActive(true);
                ButtonBuyDiamonds.GetComponentInChildren<Text>().text = shopItems[packId].Cost.ToString();
                break;
        }

        DisplayCurrentAmount();
    }

    private void DisplayPackSelectionStatus(Button button, bool isHighlighted)
    {
        button.GetComponent<Image>().enabled = isHighlighted;
        button.GetComponentInChildren<Text>().color = isHighlighted ? Color.black : Color.white;
    }

    public void DisplayCurrentAmount()
    {
        // Shows the owned count plus the selected pack's amount in green; for example, 3 owned and
        // a pack of 5 gives "3 + 5".
        CurrentAmount.text = SmartFoxConnection.LoggedInUser.GetBoosterCount(BoosterType) + " + <color=\"green\">" + shopBoosters[currentPackId].Amount + "</color>";
    }

    public void Purchase()
    {
        controller.OnPurchaseShopItem(shopItems[currentPackId]);
    }
}
