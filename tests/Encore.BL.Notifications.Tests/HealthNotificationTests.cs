/*
 * These tests generate health notifications for a card download that covers a window of days
 * ending today, then check the type, data text and effective date range of what was inserted. Each
 * test gives two or more patients the same flag with therapy days that differ in one respect, and
 * asserts that only the expected patient gets a note. Days and Usage from StoreTest fill each
 * day's HealthStats, and the tests also set AHI or leak statistics on them.
 */
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using EncoreDatabase;
using Xunit;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Encore.BL.Notifications.Tests
{
    public class HealthNotificationTests : StoreTest
    {
        /// <summary>Generates the health notifications of a download of the last <paramref name="days"/> days.</summary>
        private void Generate(int patientId, int days)
        {
            // The start is Today.AddDays(1 - days), so 7 days runs from Today-6 to Today, which is
            // the range asserted for the MedianAHI note.
            Notifications.GenerateNotifications(CompanyId, patientId, NotificationEvent.GenerateHealthNotifications, null, Today.AddDays(1 - days), Today, TransportTypes.Card);
        }

        [Fact]
        public void AnAHIOverTheThresholdInTheWindowGivesOneMedianAHINotification()
        {
            Settings(1, On(EntitySettingDefinitions.NotificationFlagAHIThreshold));
            Settings(2, On(EntitySettingDefinitions.NotificationFlagAHIThreshold));
            // Both patients share the same nightly AHI values (8 on even days, 13 on odd days) and
            // differ only in which nights are long. So the single note for patient 2 depends on
            // hours of use.
            Days(1, 7, (day, i) => { Usage(day, i % 2 == 0 ? 8 : 4); day.AHI = i % 2 == 0 ? 8 : 13; });
            Days(2, 7, (day, i) => { Usage(day, i % 2 == 0 ? 4 : 8); day.AHI = i % 2 == 0 ? 8 : 13; });

            Generate(1, 7);
            Generate(2, 7);

            var note = Assert.Single(Store.Notifications.OfType<PatientNotification>());
            Assert.Equal(new object[] { 2, NotificationType.MedianAHI, "11.0", Today.AddDays(-6), Today },
                new object[] { note.Patient.PatientID, note.Type, note.Data, note.EffectiveDateRangeStart, note.EffectiveDateRangeEnd });
        }

        [Fact]
        public void RisingAHIOverTheWindowGivesOneAHITrendNotification()
        {
            Settings(1, On(EntitySettingDefinitions.NotificationFlagAHITrend));
            Settings(2, On(EntitySettingDefinitions.NotificationFlagAHITrend));
            // Patient 1's AHI climbs by 1 a day from 2 to 15, and patient 2's climbs by 0.3 a day
            // to 5.9. The asserted "13.0" equals patient 1's rise from the first day to the last.
            Days(1, 14, (day, i) => { Usage(day, 6); day.AHI = 2 + i; });
            Days(2, 14, (day, i) => { Usage(day, 6); day.AHI = 2 + i * 0.3f; });

            Generate(1, 14);
            Generate(2, 14);

            Assert.Equal("13.0", Assert.Single(NotesOf(1), note => note.Type == NotificationType.AHITrend).Data);
            Assert.Empty(NotesOf(2));
        }

        [Theory]
        [InlineData(LargeLeakNotificationUnits.Percent, "180.0 - 50")]
        [InlineData(LargeLeakNotificationUnits.AsLeakRateInLPerMin, "180 - 50.0")]
        public void TheLeakNotificationGivesItsValueInTheLeakUnits(LargeLeakNotificationUnits leakUnits, string data)
        {
            // The units setting is stored as a short holding the enum value.
            Settings(1, On(EntitySettingDefinitions.NotificationFlagLeakThreshold), new EntitySetting(EntitySettingDefinitions.NotificationFlagLeakUnits, (short)leakUnits));
            // Each day has 10800 seconds of leak against 21600 seconds of use. The data pairs 180,
            // which is 10800 / 60, with 50, which is 3 of 6 hours as a percent, and only the
            // figure in the chosen units gets a decimal place.
            Days(1, 7, (day, i) => { Usage(day, 6); day.Statistics[HealthNotificationStatistics.BaseDaysLeak] = 3 * 3600; });

            Generate(1, 7);

            var note = Assert.Single(NotesOf(1));
            Assert.Equal(new object[] { NotificationType.AverageLeak, data }, new object[] { note.Type, note.Data });
        }

        [Fact]
        public void ShortNightsDoNotCountAndThinWindowsNoFlagOrNoDownloadWindowGiveNone()
        {
            foreach (var patientId in new[] { 1, 2, 4 })
                Settings(patientId, On(EntitySettingDefinitions.NotificationFlagAHIThreshold));
            // Without its three 1.9-hour nights, patient 1 keeps only AHI 8 nights. The AHI 50 on
            // those short nights gives no note, which shows they are left out.
            Days(1, 7, (day, i) => { Usage(day, i < 4 ? 6 : 1.9); day.AHI = i < 4 ? 8 : 50; });
            // Patient 2 has only three 6-hour nights left in the window, too few to judge.
            Days(2, 7, (day, i) => { Usage(day, i < 3 ? 6 : 1); day.AHI = 12; });
            // Patient 3 has no AHI flag, so data that would otherwise qualify gives nothing.
            Days(3, 7, (day, i) => { Usage(day, 6); day.AHI = 12; });
            Days(4, 7, (day, i) => { Usage(day, 6); day.AHI = 12; });

            foreach (var patientId in new[] { 1, 2, 3 })
                Generate(patientId, 7);
            // Patient 4 qualifies in every way, but this overload passes no start and end dates,
            // so no health notification is made.
            Notifications.GenerateNotifications(CompanyId, 4, NotificationEvent.GenerateHealthNotifications, null, TransportTypes.Card);

            Assert.Empty(Store.Notifications);
        }
    }
}
