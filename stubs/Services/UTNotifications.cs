// Stand-in for the UTNotifications plug-in (local and push notifications): records what is scheduled and cancelled, and logs it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    /// <summary>A local notification the game scheduled; exactly one of TriggerInSeconds and TriggerTime is set.</summary>
    public class ScheduledNotification
    {
        public int Id;
        public string Title;
        public string Text;
        public int? TriggerInSeconds;
        public DateTime? TriggerTime;
    }

    public class Manager
    {
        /// <summary>
        /// The push registration id the push service gives (set by the host or a test): Initialize reports it through
        /// OnSendRegistrationId with PushProvider. Null: no push service, nothing is reported. Cleared on Engine.Resetting.
        /// </summary>
        public static string StandInRegistrationId;
        public static string StandInPushProvider = "FCM";

        private static Manager instance;

        static Manager()
        {
            Engine.Resetting += () =>
            {
                StandInRegistrationId = null;
                StandInPushProvider = "FCM";
                instance = null;
            };
        }

        public static Manager Instance
        {
            get { return instance ?? (instance = new Manager()); }
        }

        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public bool Initialized { get; private set; }

        /// <summary>The notifications pending: scheduling an id again replaces it, cancelling removes it.</summary>
        public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        /// <summary>Every id the game asked to cancel, in order.</summary>
        public readonly List<int> Cancelled = new List<int>();

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            Initialized = true;
            Debug.Log("Notifications: initialized");
            if (StandInRegistrationId != null && OnSendRegistrationId != null)
                OnSendRegistrationId(StandInPushProvider, StandInRegistrationId);
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            Schedule(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerInSeconds = triggerInSeconds });
            Debug.Log("Notifications: #" + id + " \"" + text + "\" in " + triggerInSeconds + " s");
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            Schedule(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerTime = triggerDateTime });
            Debug.Log("Notifications: #" + id + " \"" + text + "\" at " + triggerDateTime);
        }

        public void CancelNotification(int id)
        {
            Cancelled.Add(id);
            Scheduled.RemoveAll(n => n.Id == id);
            Debug.Log("Notifications: #" + id + " cancelled");
        }

        private void Schedule(ScheduledNotification notification)
        {
            Scheduled.RemoveAll(n => n.Id == notification.Id);
            Scheduled.Add(notification);
        }
    }
}
