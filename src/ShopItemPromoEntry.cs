/*
 * Fills a shop tile for a promotion. It shows the translated name and description and the sale and
 * VIP markers. It also adds a preview prefab loaded by the promo's name and the store's localized
 * price for the product of that same name. Purchase invokes OnPurchase, which ShopController sets
 * to its promo purchase flow.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemPromoEntry : MonoBehaviour
{
    private Promo displayedPromo;
	public int PromoId;
	[SerializeField]
	private Text Name;
    [SerializeField]
    private GameObject ImageContainer;
    [SerializeField]
    private Image imgSaleIcon;
    [SerializeField]
    private Image imgVipIcon;
    [SerializeField]
    private Sprite sprIsVip;
    [SerializeField]
    private Sprite sprIsNotVip;
	[SerializeField]
	private Text Description;

    [SerializeField]
    private Button ButtonBuy;
    [HideInInspector]
    public ShopController controller;

    public void DisplayPromoData(Promo promo)
    {
        displayedPromo = promo;
        PromoId = promo.PromoId;
        Name.text = LocalizationManager.GetTranslation("Shop/Promo/" + promo.Name);
        imgSaleIcon.gameObject.SetActive(promo.IsSale);
        imgVipIcon.sprite = promo.IsVip ? sprIsVip: sprIsNotVip;
        imgVipIcon.preserveAspect = true;
        // The preview is looked up as Prefabs/ShopPromo/ plus the promo name and added under the
        // image container on each call.
        Instantiate(Resources.Load<GameObject>("Prefabs/ShopPromo/" + promo.Name), ImageContainer.transform);
        Description.text = LocalizationManager.GetTranslation("Shop/Promo/" + promo.Name + "_desc");

        // There are no null checks on this chain, so the store must already be initialized and
        // hold a product named after the promo.
        var cost = Purchaser.Controller.products.WithID(promo.Name).metadata.localizedPriceString;
	    ButtonBuy.GetComponentInChildren<Text>().text = cost;
	}

    /// <summary>
    /// A no-op default, so Purchase can call it before a handler is assigned.
    /// </summary>
    public Action<Promo> OnPurchase = (promo) =>
    {
        //empty default body
    };

    public void Purchase()
    {
        OnPurchase(displayedPromo);
    }
}
