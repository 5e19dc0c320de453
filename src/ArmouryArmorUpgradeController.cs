/*
 * Drives one upgrade-type panel of an armor item, showing either a delivery countdown, an upgrade
 * offer with value and price, or a maxed-out note. DisplayUpgradeInfo stores the armor, stops any
 * running countdown and picks the state from the armor's upgrade level and delivery fields; the
 * countdown is a coroutine that ticks the remaining seconds down once a second and redraws the
 * fill and text. Because a coroutine ends when its object is disabled, OnEnable restarts it from
 * the stored armor. Purchase forwards this panel's upgrade type to the detailed item view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ArmouryArmorUpgradeController : MonoBehaviour {
    public Constants.ArmorUpgrade UpgradeType;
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
    public DetailedArmouryItemView DetailedItemView;

    private long currentUpgradeDelay;
    private double secondsToDelivery;
    private Coroutine waitUpdater;
    private UserArmor curArmor;

    /// <summary>
    /// This resumes the countdown after the object is re-enabled. Before DisplayUpgradeInfo has
    /// set curArmor there is no countdown to resume.
    /// </summary>
    private void OnEnable() {
        if (curArmor != null && curArmor.UpgradeDeliveryInProgress && curArmor.DeliveredUpgradeType == UpgradeType) {
            ArmorItem.Upgrade upgrade = curArmor.ArmorDefinition.Upgrades[UpgradeType][curArmor.UpgradeLevels[UpgradeType]-1];
            currentUpgradeDelay = upgrade.DelayMilliseconds;
            // DeliveredUpgradeDate is compared with milliseconds since the Unix epoch, so the
            // difference divided by 1000 is the seconds left.
            double now = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            secondsToDelivery = (curArmor.DeliveredUpgradeDate - now) / 1000.0d;
            waitUpdater = StartCoroutine(UpdateDeliveryTimer());
        }
    }

    public void DisplayUpgradeInfo(UserArmor armor) {
        curArmor = armor;
        
        if (waitUpdater != null)
            StopCoroutine(waitUpdater);

        UpgradeTitle.text = Constants.GetArmorUpgradeDescription(UpgradeType) + " " + armor.UpgradeLevels[UpgradeType] + " " + LocalizationManager.GetTranslation("Equipment/level_short");
        MaxedOut.gameObject.SetActive(false);
        UpgradeInfo.SetActive(false);
        WaitInfo.SetActive(false);
        
        if (armor.UpgradeDeliveryInProgress && armor.DeliveredUpgradeType == UpgradeType) {
            WaitInfo.gameObject.SetActive(true);
            // The upgrade at index level minus 1 in this type's list supplies the delay and the
            // skip cost.
            ArmorItem.Upgrade upgrade = armor.ArmorDefinition.Upgrades[UpgradeType][armor.UpgradeLevels[UpgradeType]-1];
            currentUpgradeDelay = upgrade.DelayMilliseconds;
            double now = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            secondsToDelivery = (curArmor.DeliveredUpgradeDate - now) / 1000.0d;
            SkipPrice.text = upgrade.DiscountedSkipDelayCost.ToString();
            // Unity can't start a coroutine on an inactive object; in that case OnEnable starts it
            // when the panel is shown.
            if (gameObject.activeInHierarchy)
                waitUpdater = StartCoroutine(UpdateDeliveryTimer());
        } else {
            // Level L is offered from entry L-1 while it exists: with five entries, levels 1 to 5
            // show an offer and level 6 shows maxed out.
            if (armor.UpgradeLevels[UpgradeType]-1 < armor.ArmorDefinition.Upgrades[UpgradeType].Count) {
                ArmorItem.Upgrade u = armor.ArmorDefinition.Upgrades[UpgradeType][armor.UpgradeLevels[UpgradeType] - 1];
                WaitFill.fillAmount = 0;
                UpgradeInfo.SetActive(true);
                UpgradeValue.text = "<color=\"yellow\">" + LocalizationManager.GetTranslation("Equipment/upgrade") + "</color> +" + armor.ArmorDefinition.GetStatUpgradeValue(UpgradeType);
                UpgradePrice.text = u.DiscountedPurchaseCost.ToString();
            } else {
                WaitFill.fillAmount = 0;
                MaxedOut.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateTimer() {
        // Fill is the share of the delay already elapsed: a 60000 ms delay with 15 s left gives
        // (60000 - 15000) / 60000 = 0.75.
        WaitFill.fillAmount = (float) (currentUpgradeDelay - secondsToDelivery * 1000.0d) / currentUpgradeDelay;
        if (secondsToDelivery < 0) {
            secondsToDelivery = 0;
        }
        // Only the two largest units are shown: 90061 seconds is 1 day, 1 hour, 1 minute, 1
        // second, so the text shows just 1 day and 1 hour.
        int days = Mathf.FloorToInt((float)secondsToDelivery / 86400f);
        int hours = Mathf.FloorToInt((float)secondsToDelivery / 3600f % 24f);
        int minutes = Mathf.FloorToInt((float)secondsToDelivery / 60f) % 60;
        int seconds = (int)(secondsToDelivery % 60);

        if (days > 0) {
            WaitTimer.text = days + " " + LocalizationManager.GetTranslation("Timer/days") + ". " + hours + " " +
                             LocalizationManager.GetTranslation("Timer/hours") + ".";
            return;
        }

        if (hours > 0) {
            WaitTimer.text = hours + " " + LocalizationManager.GetTranslation("Timer/hours") + ". " + minutes + " " +
                             LocalizationManager.GetTranslation("Timer/minutes") + ".";
            return;
        }

        WaitTimer.text = minutes + " " + LocalizationManager.GetTranslation("Timer/minutes") + ". " + seconds + " " +
                         LocalizationManager.GetTranslation("Timer/seconds") + ".";
    }

    private IEnumerator UpdateDeliveryTimer() {
        UpdateTimer();
        while (secondsToDelivery > 0) {
            yield return new WaitForSeconds(1);
            // Counts down from the value computed at start rather than re-reading the clock; the
            // loop ends after the update that reaches 0 or below.
            secondsToDelivery--;
            UpdateTimer();
        }
    }

    public void Purchase() {
        DetailedItemView.PurchaseUpgrade(UpgradeType);
    }
}
