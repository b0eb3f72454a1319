/*
 * Builds a patient notification that passes through the given type, reason and data, with no
 * settings checks. It returns null only when the patient is absent.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class PcmPatientNotificationGenerator :
        AbstractPatientNotificationGenerator
    {
        public PcmPatientNotificationGenerator(NotificationEvent notificationReason, NotificationType notificationType, Patient patient, string data)
        {
            NotificationReason = notificationReason;
            NotificationType = notificationType;
            Patient = patient;
            Data = data;
        }
        public override IEnumerable<SettingDefinition> RequiredSettings
        {
            get
            {
                // Returns an empty sequence because generation reads no patient settings.
                yield break;
            }
        }

        public override PatientNotification GenerateNotification()
        {
            // Data is passed through unchanged, and null data is allowed.
            if (Patient != null)
                return new PatientNotification(Patient, NotificationType, NotificationReason) { Data = Data };

            return null;
        }

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private NotificationType NotificationType { get; set; }
        private Patient Patient { get; set; }
        private string Data { get; set; }
        #endregion
    }
}
