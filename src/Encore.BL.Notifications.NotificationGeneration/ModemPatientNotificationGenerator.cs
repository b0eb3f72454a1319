/*
 * Builds a patient notification for the modem-related types, carrying the given type, reason and
 * data as is. A null patient yields nothing. For the CheckDeactivationResult reason, the
 * notification is also gated on the patient's pending-deactivation setting. Every other reason
 * emits unconditionally.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class ModemPatientNotificationGenerator : 
        AbstractPatientNotificationGenerator
    {
        public ModemPatientNotificationGenerator(NotificationEvent notificationReason, NotificationType notificationType, Patient patient, string data, ISource<IEntitySettings> patientSettingsSource)
        {
            NotificationReason = notificationReason;
            NotificationType = notificationType;
            Patient = patient;
            Data = data;
            PatientSettingsSource = patientSettingsSource;
        }

        public override IEnumerable<SettingDefinition> RequiredSettings
        {
            get
            {
                // Listed for every modem type, although only the CheckDeactivationResult path
                // reads it.
                yield return EntitySettingDefinitions.NotificationFlagPendingModemDeactivation;
            }
        }

        public override PatientNotification GenerateNotification()
        {
            if (Patient != null)
            {
                // The settings source is loaded only on this path. Other reasons never touch it.
                if (NotificationReason == NotificationEvent.CheckDeactivationResult)
                {
                    var patientSettings = PatientSettingsSource.Load();
                    
                    var notificationFlag = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.NotificationFlagPendingModemDeactivation).GetValue<bool>();
                    if (notificationFlag)
                        return new PatientNotification(Patient, NotificationType, NotificationReason) { Data = Data };
                    else
                        return null;
                }
                else
                    return new PatientNotification(Patient, NotificationType, NotificationReason) { Data = Data };
            }
            
            // This is reached only when the patient is null.
            return null;
        }

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private NotificationType NotificationType { get; set; }
        private ISource<IEntitySettings> PatientSettingsSource { get; set; }
        private Patient Patient { get; set; }
        private string Data { get; set; }
        #endregion
    }
}
