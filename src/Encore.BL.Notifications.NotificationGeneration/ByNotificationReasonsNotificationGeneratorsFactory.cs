/*
 * Expands a flag combination of notification events into notification generators. For each enum
 * member whose bits overlap the given reasons, it asks the notification types cache which types
 * that event produces. It then passes those types to a per-reason factory and streams the results.
 * The cache is set once at construction, either the shared instance or an injected one.
 */
using System;
using System.Collections.Generic;
using Encore.BL.Infrastructure;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class ByNotificationReasonsNotificationGeneratorsFactory : IByNotificationReasonsNotificationGeneratorsFactory
    {
        public ByNotificationReasonsNotificationGeneratorsFactory()
            : this(Encore.BL.Infrastructure.NotificationTypesCache.Instance) { }

        internal ByNotificationReasonsNotificationGeneratorsFactory(INotificationTypesCache notificationTypesCache)
        {
            // Rejects a null cache at construction, because Create depends on it when enumerated.
            ArgumentValidator.CheckForNullReference<INotificationTypesCache>(notificationTypesCache, "notificationTypesCache");

            NotificationTypesCache = notificationTypesCache;
        }

        public IEnumerable<INotificationGenerator> Create(NotificationEvent notificationReasons, Patient patient, ISource<IEntitySettings> patientSettingsSource, ISource<PatientCompliance> patientComplianceSource, ISource<bool> isFirstModemCallSource, int companyId, string data)
        {
            // Create is an iterator, so none of this runs until the caller enumerates it.
            // Enum.GetValues orders members by value, so generators come out grouped by reason in
            // ascending order. A member valued 0 never matches. Any member sharing at least one
            // bit with the reasons does match: with reasons 1|4, the members 1 and 4 match, and so
            // would a combined member 5.
            foreach (NotificationEvent notificationReason in Enum.GetValues(typeof(NotificationEvent)))
                if ((notificationReasons & notificationReason) != 0)
                {
                    var notificationTypes = NotificationTypesCache.GetNotificationTypesGeneratedByEvent(notificationReason);

                    // A new per-types factory is built for each matching reason. That factory
                    // holds no state.
                    IByNotificationTypesNotificationGeneratorsFactory factory = new ByNotificationTypesNotificationGeneratorsFactory();
                    var notificationGenerators = factory.Create(notificationReason, notificationTypes, patient, patientSettingsSource, patientComplianceSource, isFirstModemCallSource, companyId, data);
                    foreach (var notificationGenerator in notificationGenerators)
                        yield return notificationGenerator;
                }
        }

        #region Private Properties
        private INotificationTypesCache NotificationTypesCache { get; set; }
        #endregion
    }
}
