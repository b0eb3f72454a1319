/*
 * Specializes the generator base for PatientNotification results and requires each subclass to
 * declare, via RequiredSettings, the setting definitions its generation logic reads.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public abstract class AbstractPatientNotificationGenerator :
        AbstractNotificationGenerator<PatientNotification>,
        IPatientNotificationGenerator
    {
        protected AbstractPatientNotificationGenerator()
            : base()
        { }

        /// <summary>
        /// Subclasses return the definitions they look up through the patient settings source in
        /// GenerateNotification.
        /// </summary>
        public abstract IEnumerable<SettingDefinition> RequiredSettings { get; }
    }
}
