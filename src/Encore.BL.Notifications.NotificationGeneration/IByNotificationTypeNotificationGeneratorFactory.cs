/*
 * Contract for building one notification generator for a single reason and notification type, from
 * the same patient, sources, company id and data as the by-reasons factory.
 */
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public interface IByNotificationTypeNotificationGeneratorFactory
    {
        INotificationGenerator Create(NotificationEvent notificationReason, NotificationType notificationType, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource, int companyId, string data);
    }
}
