/*
 * This base class gives each test an empty static store, empty HL7 settings and interactions, and
 * a principal for "clinician" of CompanyId. It also supplies helpers that seed patient settings
 * and therapy days and read a patient's notes back through Notifications. Every test class derives
 * from it, so the constructor's reset runs before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DI;
using EncoreDatabase;
using Obtedex.HL7.HL7Encore.DAL;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

// The database stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Encore.BL.Notifications.Tests
{
    /// <summary>
    /// Each test starts from an empty store and no HL7 data, as a clinician of CompanyId, through new Notifications().
    /// </summary>
    public abstract class StoreTest
    {
        protected const int CompanyId = 7;
        /// <summary>
        /// A fixed Today keeps every dated setting and assertion the same on every run.
        /// </summary>
        protected static readonly DateTime Today = new DateTime(2026, 11, 30);
        protected readonly Notifications Notifications;

        protected StoreTest()
        {
            Store.Clear();
            HL7.Settings.Clear();
            HL7.Interactions.Clear();
            // The principal is set on the test's own thread, which the user-scoped reads and
            // acknowledgements act as.
            Thread.CurrentPrincipal = new EncorePrincipal(new EncoreIdentity("clinician", CompanyId));
            Notifications = new Notifications();
        }

        protected static HL7DataAccess HL7
        {
            // DIContext hands back one instance per id, so the lists cleared in the constructor
            // belong to the same object that later gets return.
            get { return (HL7DataAccess)DIContext.GetObject("HL7DataAccess"); }
        }

        protected static PatientNotification Note(int patientId, NotificationType type, int daysAgo = 0)
        {
            // The patient carries only its Id, and DateCreated is counted back from Today.
            return new PatientNotification(new Patient(new Person { Id = patientId }), type, NotificationEvent.None) { DateCreated = Today.AddDays(-daysAgo) };
        }

        protected static AccessLevelCarrier<PatientNotification> Carry(PatientNotification note, AccessLevelTypes accessLevel)
        {
            return new AccessLevelCarrier<PatientNotification>(note, accessLevel);
        }

        /// <summary>Gives the patient <paramref name="count"/> therapy days ending today; fill sets day i.</summary>
        protected static void Days(int patientId, int count, Action<HealthStats, int> fill)
        {
            var days = new List<HealthStats>();
            for (int i = 0; i < count; i++)
            {
                // Day i falls on Today.AddDays(i - count + 1), so i = 0 is the oldest day and i =
                // count - 1 is Today. For example, a count of 7 covers Today-6 to Today.
                days.Add(new HealthStats(Today.AddDays(i - count + 1)));
                fill(days[i], i);
            }
            // Any days already set for the patient are replaced, not added to.
            Store.TherapyDays[patientId] = days;
        }

        protected static void Usage(HealthStats day, double hours)
        {
            // Hours are stored as seconds in a float, so 4 hours becomes 14400.
            day.Statistics[HealthNotificationStatistics.UsageAsSeconds] = (float)(hours * 3600);
        }

        protected static void Settings(int patientId, params EntitySetting[] settings)
        {
            // The patient's whole settings are replaced, so a later call drops earlier flags.
            Store.PatientSettings[patientId] = new EntitySettings(settings);
        }

        protected static EntitySetting On(SettingDefinition definition)
        {
            return new EntitySetting(definition, true);
        }

        protected IList<PatientNotification> NotesOf(int patientId)
        {
            // Only Patient-category notes are returned, taken out of their access-level carriers.
            return Notifications.GetNotificationsByPatient(patientId, NotificationCategory.Patient).Select(carrier => carrier.Carried).ToList();
        }

        protected IEnumerable<NotificationType> TypesOf(int patientId)
        {
            // Sorting by type lets tests compare against a fixed array whatever the order of
            // insertion.
            return NotesOf(patientId).Select(note => note.Type).OrderBy(type => type);
        }
    }
}
