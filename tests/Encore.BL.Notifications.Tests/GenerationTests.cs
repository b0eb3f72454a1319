/*
 * These tests drive Notifications.GenerateNotifications and GenerateNotificationsList against the
 * static store that StoreTest resets for each test. Each test seeds patient settings and therapy
 * days through the base helpers and then generates one or more events. It then checks which
 * notification types and data strings were inserted, read back through NotesOf and TypesOf or
 * straight from Store.Notifications. The tests cover compliance figures, CMS compliance and its
 * patient set, oximetry, modem and company events, combined event flags, and how errors are
 * handled.
 */
using System;
using System.IO;
using System.Linq;
using Encore.BL.Notifications.NotificationGeneration;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using EncoreDatabase;
using Xunit;

namespace Encore.BL.Notifications.Tests
{
    public class GenerationTests : StoreTest
    {
        /// <summary>
        /// Every call here uses TransportTypes.Modem. The companyId argument lets a test act for
        /// another company: CompanyId + 1 has no CMS feature, and 0 is used for the company-level
        /// modem event.
        /// </summary>
        private void Generate(int patientId, NotificationEvent reasons, string data = null, int companyId = CompanyId)
        {
            Notifications.GenerateNotifications(companyId, patientId, reasons, data, TransportTypes.Modem);
        }

        /// <summary>Days ending today, of which the first compliantDays have 4 hours of use (just compliant) and the rest 2.</summary>
        private static void Usage(int patientId, int days, int compliantDays)
        {
            // Days counts i from the oldest day, so the compliant days are the oldest ones. For
            // example, Usage(1, 30, 15) gives the 15 oldest days 4 hours each and the 15 most
            // recent days 2 hours each.
            Days(patientId, days, (day, i) => Usage(day, i < compliantDays ? 4 : 2));
        }

        [Fact]
        public void PoorUsageGivesNotEnoughDaysAndLowHoursOfUsageWithTheirFigures()
        {
            Settings(1, On(EntitySettingDefinitions.NotificationFlagCompliance));
            Usage(1, 30, 15);
            // Indices 15 to 24 are all 2-hour days, so 20 days remain: 15 at 4 hours and 5 at 2
            // hours.
            Store.TherapyDays[1].RemoveRange(15, 10); // missing days count as days without use

            Generate(1, NotificationEvent.TherapyDataDownload);

            var notes = NotesOf(1);
            // 15 compliant days over the full 30-day window gives 50 percent.
            Assert.Equal("50", notes.Single(note => note.Type == NotificationType.NotEnoughDaysOfUsage).Data);
            // 15 × 4 + 5 × 2 = 70 hours, divided over 30 days rather than the 20 stored ones,
            // gives 2.33, written as "2.3".
            Assert.Equal("2.3", notes.Single(note => note.Type == NotificationType.LowHoursOfUsage).Data);
        }

        [Fact]
        public void UsageComplianceIsJudgedOnlyWithItsFlagOnEnoughDaysAndFiguresUnderTheSettings()
        {
            // Each patient misses one condition: patient 1 has only 29 days, patient 2 has no
            // flag, patient 3 is fully compliant, and patient 4 clears its own lowered thresholds.
            Settings(1, On(EntitySettingDefinitions.NotificationFlagCompliance));
            Usage(1, 29, 0);
            Usage(2, 30, 0);
            Settings(3, On(EntitySettingDefinitions.NotificationFlagCompliance));
            Usage(3, 30, 30);
            // 20 of 30 days is 66.7 percent, which is over 60, and (20 × 4 + 10 × 2) / 30 = 3.33
            // hours, which is over 3, so patient 4 gets nothing.
            Settings(4, On(EntitySettingDefinitions.NotificationFlagCompliance), new EntitySetting(EntitySettingDefinitions.MinimumComplianceScore, 60), new EntitySetting(EntitySettingDefinitions.MinHoursPerDay, 3));
            Usage(4, 30, 20);

            foreach (var patientId in new[] { 1, 2, 3, 4 })
                Generate(patientId, NotificationEvent.TherapyDataDownload);

            Assert.Empty(Store.Notifications);
        }

        [Theory]
        [InlineData(21, true)]
        [InlineData(20, false)]
        public void CMSComplianceIsAchievedWith21CompliantDaysIn30(int compliantDays, bool achieved)
        {
            // The CMS test runs only for a company with this named feature and for a patient in
            // PatientsNeedingCMSTest.
            Store.EnabledFeatures.Add((CompanyId, "CMSCompliance"));
            Store.PatientsNeedingCMSTest.Add(1);
            Settings(1, On(EntitySettingDefinitions.NotificationFlagCMSCompliance));
            Usage(1, 30, compliantDays);

            Generate(1, NotificationEvent.TherapyDataDownload);

            Assert.Equal(achieved, TypesOf(1).Contains(NotificationType.CMSComplianceAchieved));
            // The best period is the whole 30-day window and its score is the percentage of
            // compliant days, so 21 days gives 70.
            Assert.Equal(new Best30DayPeriod(Today.AddDays(-29), Today, compliantDays * 100f / 30), Store.Best30DayPeriods[1]);
            // The patient stays in the set, to be tested again, only when compliance was not
            // achieved.
            Assert.Equal(!achieved, Store.PatientsNeedingCMSTest.Contains(1));
        }

        [Fact]
        public void CMSComplianceIsTestedOnlyWithTheFeatureAndUntilNinetyDaysHavePassed()
        {
            Store.EnabledFeatures.Add((CompanyId, "CMSCompliance"));
            Store.PatientsNeedingCMSTest.UnionWith(new[] { 1, 2, 3 });
            // Patient 1 has 90 days of data and leaves the set without any notification, while
            // patient 2 with 89 days stays. Patient 3 is compliant but is generated under a
            // company without the feature, so it also stays.
            Usage(1, 90, 0);
            Usage(2, 89, 0);
            Usage(3, 30, 30);
            Settings(3, On(EntitySettingDefinitions.NotificationFlagCMSCompliance));

            Generate(1, NotificationEvent.TherapyDataDownload);
            Generate(2, NotificationEvent.TherapyDataDownload);
            Generate(3, NotificationEvent.TherapyDataDownload, companyId: CompanyId + 1);

            Assert.Equal(new[] { 2, 3 }, Store.PatientsNeedingCMSTest.OrderBy(id => id));
            Assert.Empty(Store.Notifications);
        }

        [Fact]
        public void OximetryDataAvailableNeedsItsFlagAndTheData()
        {
            Settings(1, On(EntitySettingDefinitions.NotificationFlagOximetry));
            Settings(2, On(EntitySettingDefinitions.NotificationFlagOximetry));
            // Patient 1 has both the flag and the data, patient 2 has only the flag, and patient 3
            // has only the data, so exactly one notification results.
            Store.PatientsWithOximetryData.UnionWith(new[] { 1, 3 });

            foreach (var patientId in new[] { 1, 2, 3 })
                Generate(patientId, NotificationEvent.TherapyDataDownload);

            Assert.Equal(NotificationType.OximetryDataAvailable, Assert.Single(Store.Notifications).Type);
            Assert.Single(NotesOf(1));
        }

        [Fact]
        public void ModemCallsGiveDailySummariesAndDeactivationChecksStopMonitoringOnlyWithTheirFlag()
        {
            // Only the deactivation flag is set, yet the modem call still yields a DailySummary.
            // The flag gates only the StopMonitoringDevice note, which patient 2 lacks.
            Settings(1, On(EntitySettingDefinitions.NotificationFlagPendingModemDeactivation));

            Generate(1, NotificationEvent.ModemCall, "battery 80%");
            Generate(1, NotificationEvent.CheckDeactivationResult, "no calls for 30 days");
            Generate(2, NotificationEvent.CheckDeactivationResult, "no calls for 30 days");

            Assert.Equal(new[] { "battery 80%", "no calls for 30 days" }, NotesOf(1).OrderBy(note => note.Type).Select(note => note.Data));
            Assert.Equal(new[] { NotificationType.DailySummary, NotificationType.StopMonitoringDevice }, TypesOf(1));
            Assert.Empty(NotesOf(2));
        }

        [Fact]
        public void ModemAdministrationNotifiesTheCompanyAndCompanyCreditsThePatient()
        {
            // Under company 0 no company notification is made. The one asserted below comes from
            // the second call, for CompanyId.
            Generate(0, NotificationEvent.ModemAdministration, "modem 17 lost", 0);
            Generate(0, NotificationEvent.ModemAdministration, "modem 17 lost");
            // The credits event is recorded as a patient notification for the patient passed, not
            // as a company one.
            Generate(1, NotificationEvent.CompanyCredits, "5 credits left");

            var companyNote = Assert.Single(Store.Notifications.OfType<CompanyNotification>());
            Assert.Equal(new object[] { CompanyId, NotificationType.CheckModemAdministration, "modem 17 lost" }, new object[] { companyNote.CompanyId, companyNote.Type, companyNote.Data });
            Assert.Equal(NotificationType.CreditsLimitToCompanyNotification, Assert.Single(NotesOf(1)).Type);
        }

        [Fact]
        public void SeveralEventsAtOnceAndListsOfThemAreEachInsertedOnce()
        {
            // One call with three flags gives patient 1 a DailySummary and a credits note, plus
            // one company notification. The list call adds three notes for patient 2, giving the
            // six checked below.
            Generate(1, NotificationEvent.ModemCall | NotificationEvent.CompanyCredits | NotificationEvent.ModemAdministration, "x");
            Notifications.GenerateNotificationsList(CompanyId, 2, new[]
            {
                new NotificationData { NotificationReasons = NotificationEvent.ModemCall, Data = "first call" },
                new NotificationData { NotificationReasons = NotificationEvent.ModemCall | NotificationEvent.CompanyCredits, Data = "second call" }
            }.ToList());

            Assert.Equal(new[] { NotificationType.DailySummary, NotificationType.CreditsLimitToCompanyNotification }, TypesOf(1));
            Assert.Equal(new[] { "first call", "second call", "second call" }, NotesOf(2).Select(note => note.Data).OrderBy(data => data));
            Assert.Equal(6, Store.Notifications.Count);
            // Distinct IDs show that each inserted notification got its own ID.
            Assert.Equal(6, Store.Notifications.Select(note => note.ID).Distinct().Count());
        }

        [Fact]
        public void AnUnknownTypeIsNotSupportedAndAnErrorWhileGeneratingIsLoggedNotThrown()
        {
            // The factory has no generator for the Message type.
            Assert.Throws<NotSupportedException>(() => new ByNotificationTypeNotificationGeneratorFactory().Create(NotificationEvent.None, NotificationType.Message, null, null, null, null, CompanyId, null));

            // A setting value that is not a boolean makes generation fail part way through.
            Settings(1, new EntitySetting(EntitySettingDefinitions.NotificationFlagPendingModemDeactivation, "not a flag"));
            var error = new StringWriter();
            var standardError = Console.Error;
            // Console.Error is swapped in order to capture the logged message, and the finally
            // restores it so that later tests still write to the real stream.
            Console.SetError(error);
            try
            {
                Generate(1, NotificationEvent.ModemCall | NotificationEvent.CheckDeactivationResult);
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Contains("Notifications::GenerateNotifications - Exception Caught", error.ToString());
            // The failure leaves no notifications at all, not even the DailySummary from the
            // ModemCall flag given in the same call.
            Assert.Empty(Store.Notifications);
        }
    }
}
