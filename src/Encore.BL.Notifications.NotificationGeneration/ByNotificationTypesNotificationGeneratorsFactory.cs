/*
 * Turns a list of notification types raised by one event into one generator per type. It does this
 * lazily through the single-type factory, preserving the order of the input types.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class ByNotificationTypesNotificationGeneratorsFactory : IByNotificationTypesNotificationGeneratorsFactory
    {
        public IEnumerable<INotificationGenerator> Create(NotificationEvent notificationReason, IEnumerable<NotificationType> notificationTypes, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource, int companyId, string data)
        {
            foreach (var notificationType in notificationTypes)
            {
                IByNotificationTypeNotificationGeneratorFactory factory = new ByNotificationTypeNotificationGeneratorFactory();
                // The mapping happens as each item is enumerated. An unsupported type throws at
                // that point, not when Create is called.
                yield return factory.Create(notificationReason, notificationType, patient, patientSettingsSource, patientComplianceSource, isFirstModemCallSource, companyId, data);
            }
        }
    }
}
