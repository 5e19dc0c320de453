/*
 * Fills a shop tile for an in-game currency pack sold through the store. Setup shows the
 * translated name, an image loaded from Resources by the item's image name, and the amount. It
 * then reads the localized price from the store product whose id is the item's Name. Purchase
 * passes the stored item to ShopController.OnPurchaseCurrency.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemIngameCurrencyEntry : MonoBehaviour
{
	private ShopItemIngameCurrency item;
	public int CurrencyType;
	public int ShopItemId;
	public Text Name;
	public Image ItemImage;
	public Text CurrencyAmount;
	public Button ButtonBuy;
	public ShopController controller;

	public void SetupShopItemData(ShopItemIngameCurrency shopItem)
	{
		// Stored first, so Purchase has the item even when the price lookup below returns early.
		item = shopItem;
		ShopItemId = shopItem.ShopItemId;
		Name.text = LocalizationManager.GetTranslation("Shop/" + shopItem.Name);
		ItemImage.sprite = Resources.Load<Sprite>("Images/ShopItems/Currency/" + shopItem.ImageName);
		CurrencyAmount.text = shopItem.CurrencyAmount.ToString();

		Debug.Log("Load price for: " + shopItem.Name + ".android");
		// Each missing link in the store chain logs a warning and returns, leaving the buy
		// button's label as the prefab has it.
		if (Purchaser.Controller == null)
		{
			Debug.LogWarning("Purchaser.Controller is null");
			return;
		}
		if (Purchaser.Controller.products.WithID(shopItem.Name) == null)
		{
			Debug.LogWarning("Product is null");
			return;
		}
		if (Purchaser.Controller.products.WithID(shopItem.Name).metadata == null)
		{
			Debug.LogWarning("Product meatadata is null");
			return;
		}
		if (Purchaser.Controller.products.WithID(shopItem.Name).metadata.localizedPriceString == null)
		{
			// A null price string only logs; the method goes on and writes it to the label below.
			Debug.LogWarning("Product localizedPriceString is null");
		}
		var cost = Purchaser.Controller.products.WithID(shopItem.Name).metadata.localizedPriceString;
		ButtonBuy.GetComponentInChildren<Text>().text = cost;
	}

	public void Purchase()
	{
		controller.OnPurchaseCurrency(item);
	}
}
