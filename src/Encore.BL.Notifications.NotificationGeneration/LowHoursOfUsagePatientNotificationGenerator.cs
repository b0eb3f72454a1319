/*
 * Emits a LowHoursOfUsage notification when a patient's average daily use falls below the
 * configured minimum. Checks run in a fixed order, and each source is loaded only after the
 * previous check passes: patient present, compliance notifications enabled, not the first modem
 * call, enough days in the compliance range. Only then are the average hours compared. The
 * notification's Data carries the average formatted with one decimal place.
 */
using System.Collections.Generic;
using System.Globalization;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class LowHoursOfUsagePatientNotificationGenerator :
        AbstractPatientNotificationGenerator
    {
        public LowHoursOfUsagePatientNotificationGenerator(NotificationEvent notificationReason, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource)
        {
            NotificationReason = notificationReason;
            Patient = patient;
            PatientSettingsSource = patientSettingsSource;
            PatientComplianceSource = patientComplianceSource;
            IsFirstModemCallSource = isFirstModemCallSource;
        }

        public override IEnumerable<SettingDefinition> RequiredSettings
        {
            get
            {
                // These are the three settings read below, listed in the order they are consulted.
                yield return EntitySettingDefinitions.NotificationFlagCompliance;
                yield return EntitySettingDefinitions.BaseDaysCompliance;
                yield return EntitySettingDefinitions.MinHoursPerDay;
            }
        }

        public override PatientNotification GenerateNotification()
        {
            if (Patient != null)
            {
                var patientSettings = PatientSettingsSource.Load();

                var notificationsFlag = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.NotificationFlagCompliance).GetValue<bool>();
                if (notificationsFlag)
                {
                    // Skipping the first modem call means compliance is not judged on that call.
                    // The compliance source is not even loaded then.
                    var isFirstModemCall = IsFirstModemCallSource.Load();
                    if (!isFirstModemCall)
                    {
                        var patientCompliance = PatientComplianceSource.Load();
                        var complianceBaseDays = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.BaseDaysCompliance).GetValue<int>();
                        // The check requires at least the configured number of days. With
                        // BaseDaysCompliance 30, a range of 29 days yields null and a range of 30
                        // proceeds.
                        if (patientCompliance.DateRangeInclusive >= complianceBaseDays)
                        {
                            var hoursPerDay = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.MinHoursPerDay).GetValue<int>();
                            // The comparison is strict. With MinHoursPerDay 4, an average of
                            // exactly 4 yields null and 3.46 fires.
                            if (patientCompliance.AverageHoursUsed < hoursPerDay)
                            {
                                // "F1" with the invariant culture rounds to one decimal with a
                                // period separator, so 3.46 becomes "3.5".
                                return new PatientNotification(Patient, NotificationType.LowHoursOfUsage, NotificationReason) { Data = patientCompliance.AverageHoursUsed.ToString("F1", CultureInfo.InvariantCulture) };
                            }
                        }
                    }
                }
            }
            return null;
        }

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private Patient Patient { get; set; }
        private ISource<IEntitySettings> PatientSettingsSource { get; set; }
        private ISource<PatientCompliance> PatientComplianceSource { get; set; }
        private ISource<bool> IsFirstModemCallSource { get; set; }
        #endregion
    }
}
