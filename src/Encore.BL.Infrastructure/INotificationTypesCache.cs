/*
 * Contract for looking up the notification types that one notification event generates.
 */
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.BL.Infrastructure
{
    public interface INotificationTypesCache
    {
        IEnumerable<NotificationType> GetNotificationTypesGeneratedByEvent(NotificationEvent notificationEvent);
    }
}
