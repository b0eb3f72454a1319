/*
 * Contract for building every notification generator for a set of notification reasons and one
 * patient; settings, compliance and first-modem-call state arrive as ISource values.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public interface IByNotificationReasonsNotificationGeneratorsFactory
    {
        IEnumerable<INotificationGenerator> Create(NotificationEvent notificationReasons, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource, int companyId, string data);
    }
}
