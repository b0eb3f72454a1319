using System;
using System.Globalization;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class ByNotificationTypeNotificationGeneratorFactory : IByNotificationTypeNotificationGeneratorFactory
    {
        /// <summary>
        /// Maps a single notification type to the generator that decides whether to emit it. Only
        /// the CMS generator receives companyId, which it uses for its feature check. Company-level
        /// modem types get companyId instead of a patient. Types that notify directly get the raw
        /// data string. The oximetry scoring type gets a generator that always yields null. Any
        /// type not listed throws NotSupportedException.
        /// </summary>
        public INotificationGenerator Create(NotificationEvent notificationReason, NotificationType notificationType, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource, int companyId, string data)
        {
            switch (notificationType)
            {
                case NotificationType.CMSComplianceAchieved:
                    return new CMSComplianceAchievedPatientNotificationGenerator(notificationReason, companyId, patient, patientSettingsSource);

                case NotificationType.OximetryDataAvailable:
                    return new OximetryDataAvailablePatientNotificationGenerator(notificationReason, patient, patientSettingsSource);

                case NotificationType.NotEnoughDaysOfUsage:
                    return new NotEnoughDaysOfUsagePatientNotificationGenerator(notificationReason, patient, patientSettingsSource, patientComplianceSource, isFirstModemCallSource);

                case NotificationType.LowHoursOfUsage:
                    return new LowHoursOfUsagePatientNotificationGenerator(notificationReason, patient, patientSettingsSource, patientComplianceSource, isFirstModemCallSource);

                case NotificationType.BethelBatteryStateOfCharge:
                case NotificationType.DailySummary:
                case NotificationType.NeverConnectedModem:
                case NotificationType.SetModemActiveStatus:
                case NotificationType.SetPatientModemActive:
                case NotificationType.StopMonitoringDevice:
                case NotificationType.ResetFileTransferState:
                    // These modem patient types share one generator, which stores the type and
                    // data verbatim. It consults a setting only for the CheckDeactivationResult
                    // reason.
                    return new ModemPatientNotificationGenerator(notificationReason, notificationType, patient, data, patientSettingsSource);

                case NotificationType.LostModemAuthentication:
                case NotificationType.BethelBeaconStateOfCharge:
                case NotificationType.CheckModemAdministration:
                    // Company-level notifications: no patient is passed, and a non-positive
                    // companyId produces no notification.
                    return new ModemCompanyNotificationGenerator(notificationReason, notificationType, companyId, data);

                case NotificationType.CreditsLimitToCompanyNotification:
                case NotificationType.PlanCanceledFromCompanyCreditsNotification:
                case NotificationType.CreditsAlreadyReachedToCompanyNotification:
                    // No settings source is passed because this generator checks only that the
                    // patient is present.
                    return new PcmPatientNotificationGenerator(notificationReason, notificationType, patient, data);

                case NotificationType.NotConfiguredOximetryScoringThresholdSystemNotification:
                    return new NullNotificationGenerator<SystemNotification>();

                default:
                    // Because callers enumerate lazily, this exception surfaces during
                    // enumeration. Generators yielded earlier in the same pass have already been
                    // handed out.
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Cannot create INotificationGenerator for NotificationType {0}", notificationType));
            }
        }
    }
}
