/*
 * Schedules and cancels the game's local notifications through the UTNotifications manager and
 * forwards the push registration ID to the game server. Awake stores the singleton, subscribes to
 * the registration event and starts the manager, and OnDestroy unsubscribes. Each reminder first
 * cancels its fixed ID, then schedules again only if the matching flag is set in the
 * "Notifications" player preference. Upgrade notifications use the item ID as an offset on a base
 * ID, so the cancel path must compute the same value.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using String = System.String;
using UnityEngine;
using UTNotifications;
using System;

public class AppNotifications : MonoBehaviour
{
    public static int NOTIFICATION_ID_ENERGY_RECHARGED = 0;
    public static int NOTIFICATION_ID_WEAPON_UPGRADE_DELIVERED = 1;
    public static int NOTIFICATION_ID_ARMOR_UPGRADE_DELIVERED = 12;
    public static int NOTIFICATION_ID_DAILY_MISSIONS = 101;
    public static int NOTIFICATION_ID_DAILY_REWARDS = 102;

    /// <summary>
    /// Set by Awake; the getter falls back to a scene search when Awake has not run yet.
    /// </summary>
    static AppNotifications _instance;

    public static AppNotifications Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<AppNotifications>();

            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        // Subscribing before Initialize lets a registration ID reported during initialization
        // reach the handler.
        Manager.Instance.OnSendRegistrationId += SendRegistrationId;
        Manager.Instance.Initialize(true, 0, false);
    }

    void OnDestroy()
    {
        Manager.Instance.OnSendRegistrationId -= SendRegistrationId;
    }

    protected void SendRegistrationId(String providerName, String registrationId)
    {
        ISFSObject sfsData = new SFSObject();

        sfsData.PutUtfString("provider", providerName);
        sfsData.PutUtfString("id", registrationId);

        // Sends the provider and ID to the server under the "registerPush" command; no reply is
        // handled.
        MainMenuServerConnector.Instance.SendCommandWithoutCallback("registerPush", sfsData);

        Debug.Log("Push notification: provider is " + providerName + ", id is " + registrationId);
    }

    public void ScheduleEnergyRechargeNotification(int timerSeconds)
    {
        Manager.Instance.CancelNotification(NOTIFICATION_ID_ENERGY_RECHARGED);
        Manager.Instance.ScheduleNotification(timerSeconds, "World of Snipers", LocalizationManager.GetTranslation("App Notifications/energy_recharged"), NOTIFICATION_ID_ENERGY_RECHARGED);
        Debug.Log("Notification scheduled in " + timerSeconds + " seconds!");
    }

    public void ScheduleUpgradeDeliveredNotification(int timerSeconds, int itemId, bool isWeapon)
    {
        string itemName = "";

        if (isWeapon)
            itemName = LocalizationManager.GetTranslation("Items/Weapons/" + SmartFoxConnection.ServerData.Weapons[itemId].Name);
        else
            itemName = LocalizationManager.GetTranslation("Items/Armor/" + SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][itemId].Name);

        // The ID is the base plus the item ID: weapon item 3 gives 4, armor item 3 gives 15.
        Manager.Instance.ScheduleNotification(timerSeconds, "World of Snipers", LocalizationManager.GetTranslation("App Notifications/upgrade_delivered").Replace("%1", itemName), isWeapon ? NOTIFICATION_ID_WEAPON_UPGRADE_DELIVERED + itemId : NOTIFICATION_ID_ARMOR_UPGRADE_DELIVERED + itemId);
        Debug.Log("Notification scheduled in " + timerSeconds + " seconds!");
    }

    public void ScheduleDailyRewardsReminder()
    {
        CancelNotification(NOTIFICATION_ID_DAILY_REWARDS);

        // The preference is a bitmask that defaults to 0, so the reminder stays off until the flag
        // bit is set.
        if ((PlayerPrefs.GetInt("Notifications", 0) & Constants.NOTIFICATION_DAILY_REWARD) > 0)
        {
            // Midnight today plus 37 hours is 13:00 tomorrow, whatever time of day this runs.
            DateTime scheduleTime = DateTime.Today.AddHours(37);
            Manager.Instance.ScheduleNotification(scheduleTime, "World of Snipers", LocalizationManager.GetTranslation("App Notifications/daily_rewards_reminder"), NOTIFICATION_ID_DAILY_REWARDS);
            Debug.Log("Daily rewards notification scheduled at time: " + scheduleTime);
        }
    }

    public void ScheduleDailyMissionsReminder()
    {
        CancelNotification(NOTIFICATION_ID_DAILY_MISSIONS);

        if ((PlayerPrefs.GetInt("Notifications", 0) & Constants.NOTIFICATION_DAILY_MISSIONS) > 0)
        {
            // After 18:00 nothing new is scheduled, but the earlier cancel still removes any
            // pending reminder.
            if (DateTime.Now.Hour < 18)
            {
                DateTime scheduleTime = DateTime.Today.AddHours(18);

                if (!SmartFoxConnection.LoggedInUser.AllDailyMissionsComplete)
                {
                    Manager.Instance.ScheduleNotification(scheduleTime, "World of Snipers", LocalizationManager.GetTranslation("App Notifications/daily_missions_reminder"), NOTIFICATION_ID_DAILY_MISSIONS);
                    Debug.Log("Notification scheduled at time: " + scheduleTime);
                }
            }
        }
    }

    public void CancelUpgradeDeliveredNotification(int itemId, bool isWeapon)
    {
        // Must match the ID arithmetic in ScheduleUpgradeDeliveredNotification to cancel the same
        // notification.
        Manager.Instance.CancelNotification((isWeapon ? NOTIFICATION_ID_WEAPON_UPGRADE_DELIVERED + itemId : NOTIFICATION_ID_ARMOR_UPGRADE_DELIVERED + itemId));
    }

    public void CancelNotification(int id)
    {
        Manager.Instance.CancelNotification(id);
    }
}
