/*
 * Builds a company-level notification that passes through the given type, reason and data
 * unchanged. It produces one only when the company id is positive.
 */
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class ModemCompanyNotificationGenerator : 
        AbstractNotificationGenerator<CompanyNotification>
    {
        public ModemCompanyNotificationGenerator(NotificationEvent notificationReason, NotificationType notificationType, int companyId, string data)
        {
            NotificationReason = notificationReason;
            NotificationType = notificationType;
            CompanyId = companyId;
            Data = data;
        }

        public override CompanyNotification GenerateNotification()
        {
            // A companyId of 0 or a negative value yields null rather than a notification.
            if (CompanyId > 0)
                return new CompanyNotification(CompanyId, NotificationType, NotificationReason) { Data = Data };
            
            return null;
        }

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private NotificationType NotificationType { get; set; }
        private int CompanyId { get; set; }
        private string Data { get; set; }
        #endregion
    }
}
