/*
 * Answers, from a fixed static table, which notification types an event generates; the private
 * constructor leaves Instance as the only object. The lookup is by exact key, so an event missing
 * from the table, or a value that combines several events, yields an empty sequence instead of
 * failing.
 */
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;

namespace Encore.BL.Infrastructure
{
    /// <summary>
    /// Knows which notification types each notification event generates.
    /// GenerateHealthNotifications generates none here: Notifications handles it itself.
    /// </summary>
    public class NotificationTypesCache : INotificationTypesCache
    {
        /// <summary>
        /// The shared single instance; the table is static, so every call reads the same data.
        /// </summary>
        public static readonly NotificationTypesCache Instance = new NotificationTypesCache();

        private static readonly Dictionary<NotificationEvent, NotificationType[]> NotificationTypesByEvent = new Dictionary<NotificationEvent, NotificationType[]>
        {
            { NotificationEvent.TherapyDataDownload, new[] { NotificationType.CMSComplianceAchieved, NotificationType.OximetryDataAvailable, NotificationType.NotEnoughDaysOfUsage, NotificationType.LowHoursOfUsage } },
            { NotificationEvent.ModemCall, new[] { NotificationType.DailySummary } },
            { NotificationEvent.CheckDeactivationResult, new[] { NotificationType.StopMonitoringDevice } },
            { NotificationEvent.ModemAdministration, new[] { NotificationType.CheckModemAdministration } },
            { NotificationEvent.CompanyCredits, new[] { NotificationType.CreditsLimitToCompanyNotification } }
        };

        private NotificationTypesCache()
        { }

        public IEnumerable<NotificationType> GetNotificationTypesGeneratedByEvent(NotificationEvent notificationEvent)
        {
            NotificationType[] notificationTypes;
            // Returns the stored array itself; for TherapyDataDownload that is four types.
            return NotificationTypesByEvent.TryGetValue(notificationEvent, out notificationTypes) ? notificationTypes : Enumerable.Empty<NotificationType>();
        }
    }
}
