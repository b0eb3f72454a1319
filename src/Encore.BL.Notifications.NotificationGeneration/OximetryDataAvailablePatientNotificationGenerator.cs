/*
 * Emits an OximetryDataAvailable notification when the patient's oximetry setting is on and the
 * therapy data facade reports oximetry data for the patient's id. A null patient or a disabled
 * setting yields null. The short constructor builds the facade through its factory; the long one
 * accepts it directly.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.Features;
using Encore.DataContainers.Communications;
using Encore.DAL.Interface;
using Encore.Utilities;
using Encore.DI;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class OximetryDataAvailablePatientNotificationGenerator : AbstractPatientNotificationGenerator
    {
        public OximetryDataAvailablePatientNotificationGenerator(NotificationEvent notificationReason, Patient patient, ISource<IEntitySettings> patientSettingsSource)
            : this(notificationReason, patient, patientSettingsSource, Encore.BL.PatientTherapyDataFacade.Factory())
        { }

        public OximetryDataAvailablePatientNotificationGenerator(NotificationEvent notificationReason, Patient patient, ISource<IEntitySettings> patientSettingsSource, IPatientTherapyDataFacade patientTherapyDataFacade)
        {
            NotificationReason = notificationReason;
            Patient = patient;
            PatientSettingsSource = patientSettingsSource;
            PatientTherapyDataFacade = patientTherapyDataFacade;
        }

        public override IEnumerable<SettingDefinition> RequiredSettings
        {
            get
            {
                // This is the only setting read, and it gates the data lookup below.
                yield return EntitySettingDefinitions.NotificationFlagOximetry;
            }
        }

        public override PatientNotification GenerateNotification()
        {
            if (Patient != null)
            {
                var patientSettings = PatientSettingsSource.Load();
                var notificationsFlag = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.NotificationFlagOximetry).GetValue<bool>();
                // The && short-circuits, so the facade is not queried when the setting is off.
                if (notificationsFlag && PatientTherapyDataFacade.IsOximetryDataAvailable(Patient.PatientID))
                    return new PatientNotification(Patient, NotificationType.OximetryDataAvailable, NotificationReason);
            }
            return null;
        }

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private Patient Patient { get; set; }
        private ISource<IEntitySettings> PatientSettingsSource { get; set; }
        private IPatientTherapyDataFacade PatientTherapyDataFacade { get; set; }
        #endregion
    }
}
