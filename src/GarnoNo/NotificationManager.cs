using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Stands in for the phone's local notification service: keeps what is scheduled and prints one
    /// line per schedule or clear.
    /// </summary>
    public static class NotificationManager
    {
        private static readonly List<string> scheduled = new List<string>();

        public static void ScheduleNotification(string message, DateTime fireTimeUtc)
        {
            string entry = fireTimeUtc.ToString("yyyy-MM-dd HH:mm") + " UTC: " + message;
            scheduled.Add(entry);
            Debug.Log("Notification scheduled for " + entry);
        }

        public static void ClearAllNotifications()
        {
            Debug.Log("Notifications cleared: " + scheduled.Count);
            scheduled.Clear();
        }
    }
}
