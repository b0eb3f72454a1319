/*
 * Base of every notification: each subclass fixes its category, one of the four in
 * NotificationCategory, through the protected constructor, while the type, reason, data and
 * creation time stay settable.
 */
using System;

namespace Encore.DataContainers.Communications
{
    public enum NotificationCategory
    {
        Patient,
        Company,
        Physician,
        System
    }

    public abstract class Notification
    {
        protected Notification(NotificationCategory category)
        {
            Category = category;
        }

        public int ID { get; set; }
        public NotificationType Type { get; set; }
        public NotificationCategory Category { get; set; }
        public NotificationEvent Reason { get; set; }
        public string Data { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
