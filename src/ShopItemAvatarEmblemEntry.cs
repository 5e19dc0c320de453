/*
 * Fills one shop tile for an avatar or emblem. A setup call fills the image and translated name.
 * It shows the already-bought button for owned items, otherwise the buy button for the item's
 * currency, labeled with the cost. Purchase hands an item to ShopController, built from whichever
 * of avatar, emblem or item was set.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemAvatarEmblemEntry : MonoBehaviour
{
	public Text Name;
	public Image ItemImage;

	public Button ButtonBuyMoney;
	public Button ButtonBuyDiamonds;
	public Button ButtonAlreadyBought;

	public ShopController controller;

	/// <summary>
	/// Each setup method fills only one of these three; Purchase checks avatar first, then emblem,
	/// then falls back to item.
	/// </summary>
	public ShopItem item;
	public Avatar avatar;
	public Emblem emblem;

	public void DisplayAvatarData(Avatar avatar)
	{
		ItemImage.sprite = IconRepository.Instance.GetAvatarIcon(avatar);
		Name.text = LocalizationManager.GetTranslation("Avatars/" + avatar.Name);
		// Free avatars count as bought even when the user does not own them, so no price is shown
		// for them.
		if (SmartFoxConnection.LoggedInUser.Avatars.Contains(avatar.AvatarId) || avatar.IsFree)
		{
			ButtonAlreadyBought.gameObject.SetActive(true);
		}
		else
		{
			// A currency type other than money or diamonds leaves all three buttons as the prefab
			// has them.
			switch (avatar.CurrencyType)
			{
				case (int) CurrencyType.IngameMoney:
					ButtonBuyMoney.gameObject.SetActive(true);
					ButtonBuyMoney.GetComponentInChildren<Text>().text = avatar.Cost.ToString();
					break;
				//we can ignore all other currency types because they won't be returned for avatars
				case (int) CurrencyType.Diamond:
					ButtonBuyDiamonds.gameObject.SetActive(true);
					ButtonBuyDiamonds.GetComponentInChildren<Text>().text = avatar.Cost.ToString();
					break;
			}
		}
		this.avatar = avatar;
	}

	public void DisplayEmblemData(Emblem emblem)
	{
		ItemImage.sprite = IconRepository.Instance.GetEmblemIcon(emblem);
		Name.text = LocalizationManager.GetTranslation("Emblems/" + emblem.Name);
		// Unlike avatars, emblems have no free case: only ownership marks them as bought.
		if (SmartFoxConnection.LoggedInUser.Emblems.Contains(emblem.EmblemId))
		{
			ButtonAlreadyBought.gameObject.SetActive(true);
		}
		else
		{
			switch (emblem.CurrencyType)
			{
				case (int) CurrencyType.IngameMoney:
					ButtonBuyMoney.gameObject.SetActive(true);
					ButtonBuyMoney.GetComponentInChildren<Text>().text = emblem.Cost.ToString();
					break;
				//we can ignore all other currency types because they won't be returned for emblems
				case (int) CurrencyType.Diamond:
					ButtonBuyDiamonds.gameObject.SetActive(true);
					ButtonBuyDiamonds.GetComponentInChildren<Text>().text = emblem.Cost.ToString();
					break;
			}
		}
		this.emblem = emblem;
	}

	public void SetupShopItemData(ShopItem shopItem)
	{
		switch (shopItem.ShopItemGroup)
		{
			case (int) Constants.ShopItemGroups.Avatar:
				ItemImage.sprite = IconRepository.Instance.GetAvatarIcon(shopItem.ShopItemId);
				Avatar shopAvatar = null;
				// TryGetValue leaves the local null when the id is missing, so the name lookup
				// below needs the id to exist in server data.
				SmartFoxConnection.ServerData.Avatars.TryGetValue(shopItem.ShopItemId, out shopAvatar);
				Name.text = LocalizationManager.GetTranslation("Avatars/" + shopAvatar.Name);
				break;
			case (int) Constants.ShopItemGroups.Emblem:
				ItemImage.sprite = IconRepository.Instance.GetEmblemIcon(shopItem.ShopItemId);
				Emblem shopEmblem = null;
				SmartFoxConnection.ServerData.Emblems.TryGetValue(shopItem.ShopItemId, out shopEmblem);
				Name.text = LocalizationManager.GetTranslation("Emblems/" + shopEmblem.Name);
				break;
		}
		//check if already bought
		if (shopItem.ShopItemGroup == (int) Constants.ShopItemGroups.Avatar && SmartFoxConnection.LoggedInUser.Avatars.Contains(shopItem.ShopItemId) ||
		    shopItem.ShopItemGroup == (int) Constants.ShopItemGroups.Emblem && SmartFoxConnection.LoggedInUser.Emblems.Contains(shopItem.ShopItemId))
		{
			ButtonAlreadyBought.gameObject.SetActive(true);
		}
		else
		{
			switch (shopItem.CurrencyType)
			{
				case (int) CurrencyType.IngameMoney:
					ButtonBuyMoney.gameObject.SetActive(true);
					ButtonBuyMoney.GetComponentInChildren<Text>().text = shopItem.Cost.ToString();
					break;
				case (int) CurrencyType.Diamond:
					ButtonBuyDiamonds.gameObject.SetActive(true);
					ButtonBuyDiamonds.GetComponentInChildren<Text>().text = shopItem.Cost.ToString();
					break;
			}
		}
		this.item = shopItem;
	}

	public void Purchase()
	{
		if (avatar != null)
		{
			// Avatar and emblem tiles are wrapped in a new ShopItem here, because
			// OnPurchaseShopItem takes only that type.
			controller.OnPurchaseShopItem(new ShopItem(avatar));
		}
		else if (emblem != null)
		{
			controller.OnPurchaseShopItem(new ShopItem(emblem));
		}
		else
		{
			controller.OnPurchaseShopItem(item);
		}
	}
}
