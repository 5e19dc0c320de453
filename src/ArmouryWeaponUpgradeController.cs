/*
 * Shows the state of one upgrade type for a user's weapon, in one of three modes: a delivery
 * countdown with a fill bar and a skip price, the next upgrade's value and price, or maxed out.
 * DisplayUpgradeInfo stores the weapon and chooses the mode. The countdown coroutine then lowers
 * secondsToDelivery once a second and redraws the timer. OnEnable restarts the countdown from the
 * stored weapon's delivery date, because Unity stops coroutines when the object is deactivated.
 * Purchase hands the buy action to the detail view.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ArmouryWeaponUpgradeController : MonoBehaviour
{
    public Constants.WeaponUpgrade UpgradeType;
    public Text UpgradeTitle;
    public Text MaxedOut;
    
    public GameObject UpgradeInfo;
    public Text UpgradeValue;
    public Text UpgradePrice;
    
    public GameObject WaitInfo;
    public Image WaitFill;
    public Text WaitTimer;
    public Text SkipPrice;

    public Text CurrentLevel;
    public Button ButtonUpgrade;
    public GameObject DeliveryDelayContainer;
    public Text TimerDisplay;
    public Button ButtonSkipDelay;
    /// <summary>
    /// Full delivery time of the pending upgrade in milliseconds; it is the denominator of the fill
    /// bar.
    /// </summary>
    long currentUpgradeDelay;
    double secondsToDelivery;
    
    Coroutine waitUpdater;
    public DetailedArmouryItemView DetailedItemView;
    private UserWeapon curWeapon;

    /// <summary>
    /// curWeapon is only set by DisplayUpgradeInfo, so enabling this before that call has no
    /// countdown to resume.
    /// </summary>
    private void OnEnable()
    {
        // The remaining time is worked out again from the delivery date rather than kept, so time
        // that passed while the panel was disabled is counted.
        if (curWeapon != null && curWeapon.UpgradeDeliveryInProgress && curWeapon.DeliveredUpgradeType == UpgradeType)
        {
            Weapon.Upgrade upgrade = SmartFoxConnection.ServerData.Weapons[curWeapon.WeaponId].Upgrades[UpgradeType][curWeapon.GetUpgradeLevel(UpgradeType) - 1];
            currentUpgradeDelay = upgrade.DelayMilliseconds;
            // DeliveredUpgradeDate is compared in milliseconds since the Unix epoch (UTC). For
            // example, a date 90,000 ms ahead gives 90 seconds to delivery.
            double nowMilliseconds = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
            secondsToDelivery = (curWeapon.DeliveredUpgradeDate - nowMilliseconds) / 1000.0;
            waitUpdater = StartCoroutine(UpdateDeliveryTimer());
        }
    }

    public void DisplayUpgradeInfo(UserWeapon weapon)
    {
        curWeapon = weapon;
        Weapon wpData = SmartFoxConnection.ServerData.Weapons[weapon.WeaponId];
        // Stops any earlier countdown so that two coroutines never decrement the same timer.
        if (waitUpdater != null)
            StopCoroutine(waitUpdater);

        UpgradeTitle.text = Constants.GetWeaponUpgradeDescription(UpgradeType) + " " + weapon.GetUpgradeLevel(UpgradeType) + " " +
                            LocalizationManager.GetTranslation("Equipment/level_short");
        MaxedOut.gameObject.SetActive(false);
        UpgradeInfo.SetActive(false);
        WaitInfo.SetActive(false);
        if (weapon.UpgradeDeliveryInProgress && weapon.DeliveredUpgradeType == UpgradeType) // delivery
        {
            WaitInfo.gameObject.SetActive(true);
            Weapon.Upgrade upgrade = wpData.Upgrades[UpgradeType][weapon.GetUpgradeLevel(UpgradeType) - 1];
            currentUpgradeDelay = upgrade.DelayMilliseconds;
            double nowMilliseconds = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
            secondsToDelivery = (curWeapon.DeliveredUpgradeDate - nowMilliseconds) / 1000.0;
            SkipPrice.text = upgrade.DiscountedSkipDelayCost.ToString();
            // Unity cannot start a coroutine on an inactive object; in that case OnEnable starts
            // the countdown later.
            if (gameObject.activeInHierarchy)
                waitUpdater = StartCoroutine(UpdateDeliveryTimer());
        }
        else if (weapon.GetUpgradeLevel(UpgradeType) - 1 < wpData.Upgrades[UpgradeType].Count) // upgrading
        {
            Weapon.Upgrade upgrade = wpData.Upgrades[UpgradeType][weapon.GetUpgradeLevel(UpgradeType) - 1];

            
            WaitFill.fillAmount = 0.0f;
            UpgradeInfo.SetActive(true);
            UpgradeValue.text = "<color=\"yellow\">"+LocalizationManager.GetTranslation("Equipment/upgrade") + "</color> +" + wpData.GetStatUpgradeValue(UpgradeType);
            UpgradePrice.text = upgrade.DiscountedPurchaseCost.ToString();
        }
        else // maxed out
        {
            WaitFill.fillAmount = 0.0f;
            MaxedOut.gameObject.SetActive(true);
        }
    }

    void UpdateTimer()
    {
        // The fill is the fraction of the delay that has passed. For example, a 60,000 ms delay
        // with 15 s left gives 0.75.
        WaitFill.fillAmount = (float)(currentUpgradeDelay - secondsToDelivery*1000.0)/currentUpgradeDelay;
        // Clamped after the fill is computed, so an overdue delivery shows as zero time left.
        if (secondsToDelivery < 0.0) secondsToDelivery = 0;
        // For example, 93,784 s splits into 1 day, 2 hours, 3 minutes and 4 seconds; only the two
        // largest non-zero units are displayed, here days and hours.
        int days = Mathf.FloorToInt((float)secondsToDelivery / 86400.0f);
        int hours = Mathf.FloorToInt((float)secondsToDelivery / 3600.0f % 24.0f);
        int minutes = Mathf.FloorToInt((float) secondsToDelivery / 60.0f) % 60;
        int seconds = (int)(secondsToDelivery % 60.0);

        if (days > 0)
        {
            WaitTimer.text = days + " "+LocalizationManager.GetTranslation("Timer/days")+". " + hours + " "+LocalizationManager.GetTranslation("Timer/hours")+".";
        }
        else if (hours > 0)
        {
            WaitTimer.text = hours + " "+LocalizationManager.GetTranslation("Timer/hours")+". " + minutes + " "+LocalizationManager.GetTranslation("Timer/minutes")+".";
        }
        else
        {
            WaitTimer.text = minutes + " "+LocalizationManager.GetTranslation("Timer/minutes")+". " + seconds + " "+LocalizationManager.GetTranslation("Timer/seconds")+".";
        }
    }

    private IEnumerator UpdateDeliveryTimer()
    {
        UpdateTimer();
        // Draws once straight away, then counts down locally once per second until UpdateTimer has
        // clamped the value to zero.
        while (secondsToDelivery > 0)
        {
            yield return new WaitForSeconds(1.0f);
            secondsToDelivery--;
            UpdateTimer();
        }
    }

    public void Purchase()
    {
        DetailedItemView.PurchaseUpgrade(UpgradeType);
    }
}
