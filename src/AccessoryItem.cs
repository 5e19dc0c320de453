/*
 * Fills one shop row for an accessory and relays clicks on it. DisplayAccessoryInfo must run
 * first: it reads whether the weapon has the accessory active and how many the logged-in user
 * owns, then sets the icon, localized texts, rarity colors and exactly one purchase or lock state,
 * and finally stores the accessory in myAccessory. The click, purchase and special-requirement
 * handlers all act on that stored accessory, passing it to the OnSelect and OnPurchase callbacks
 * that the owner of the row assigns.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AccessoryItem : MonoBehaviour, IPointerClickHandler {
    public Image Selected;
    public Image Icon;
    public Text Name;
    public Text Description;
    public Button ButtonRankRequired;
    public GameObject rankLockObject;
    [SerializeField] private GameObject specialRequirementsObject;
    public Text rankLockDescription;
    public Image rankLockImage;
    public Button ButtonBuyForDollars;
    public Button ButtonBuyForRubins;
    public Image rareStroke;
    public Image rareLight;
    public Text accessoryCount;
    public Image bought;
    /// <summary>
    /// Both callbacks start as empty lambdas, so invoking them before a handler is assigned does
    /// nothing instead of throwing.
    /// </summary>
    public Action<Accessory> OnSelect = accessory => { };
    public Action<Accessory> OnPurchase = accessory => { };

    private Accessory myAccessory;

    public void DisplayAccessoryInfo(UserWeapon weapon, Accessory accessory) {
        bool isActive = weapon.IsAccessoryActive(accessory);
        bool isOwned = SmartFoxConnection.LoggedInUser.GetAccessoryCount(accessory) > 0;
        Selected.gameObject.SetActive(isActive);

        Icon.sprite = Resources.Load<Sprite>("Images/Accessories/" + accessory.IconName);
        Name.text = LocalizationManager.GetTranslation("Items/Accessories/" + accessory.Name);
        // Black text is used while the row is active or owned, white otherwise; an unowned row
        // shows "-" instead of a count of 0.
        if (isActive || isOwned)
            accessoryCount.color = Color.black;
        else
            accessoryCount.color = Color.white;
        accessoryCount.text =
            isOwned ? SmartFoxConnection.LoggedInUser.GetAccessoryCount(accessory).ToString() : "-";
        bought.gameObject.SetActive(isOwned);
        Name.color = UIColors.Instance.GetColorByRarity(accessory.Rarity);
        rareLight.color = UIColors.Instance.GetColorByRarity(accessory.Rarity);
        rareStroke.color = UIColors.Instance.GetColorByRarity(accessory.Rarity);
        Description.text =
            LocalizationManager.GetTranslation("Items/Accessories/" + accessory.Name + "_desc");
        Description.color = isActive ? Color.black : Color.white;

        // A lock from earlier data comes off; the branches below put back the one that applies.
        rankLockObject.SetActive(false);
        specialRequirementsObject.SetActive(false);

        // A purchasable item shows one price button chosen by CurrencyType (Money picks dollars,
        // any other value rubins); otherwise both are hidden and an unowned item gets either the
        // rank lock or the special-requirements marker, never both.
        if (accessory.CanPurchase) {
            if (accessory.CurrencyType == (int) Constants.Currency.Money) {
                ButtonBuyForDollars.gameObject.SetActive(true);
                ButtonBuyForDollars.GetComponentInChildren<Text>().text = accessory.Cost.ToString();
                ButtonBuyForRubins.gameObject.SetActive(false);
            } else {
                ButtonBuyForRubins.gameObject.SetActive(true);
                ButtonBuyForRubins.GetComponentInChildren<Text>().text = accessory.Cost.ToString();
                ButtonBuyForDollars.gameObject.SetActive(false);
            }
        } else {
            ButtonBuyForDollars.gameObject.SetActive(false);
            ButtonBuyForRubins.gameObject.SetActive(false);
            // can only add rank restriction if don't own the accessory yet
            if (SmartFoxConnection.LoggedInUser.GetAccessoryCount(accessory) == 0) {
                if (accessory.ExtraRequirements == Constants.PurchaseRequirement.None) {
                    rankLockObject.SetActive(true);
                    rankLockDescription.text = LocalizationManager.GetTranslation("user_rank_" + accessory.Rank);
                    rankLockImage.sprite = IconRepository.Instance.GetUserRankIcon(accessory.Rank);
                } else {
                    specialRequirementsObject.SetActive(true);
                }
            }
        }

        // Stored last so the click handlers below act on the accessory most recently displayed;
        // they dereference it, so DisplayAccessoryInfo has to run before any click.
        myAccessory = accessory;
    }

    public void SpecialRequirementsClick() {
        // Only the two legend-cup requirements show a message; any other value falls through the
        // switch and the click does nothing.
        switch (myAccessory.ExtraRequirements) {
            case Constants.PurchaseRequirement.LegendCupQuad:
                MainMenuController.Instance.DisplaySimpleMessageWithRank(
                    LocalizationManager.GetTranslation("Requirements/accessory_special_quad_detailed"), 37, () => { });
                break;
            case Constants.PurchaseRequirement.LegendCupTriple:
                MainMenuController.Instance.DisplaySimpleMessageWithRank(
                    LocalizationManager.GetTranslation("Requirements/accessory_special_triple_detailed"), 37, () => { });
                break;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        OnSelect(myAccessory);
    }

    public void Purchase() {
        OnPurchase(myAccessory);
    }
}
