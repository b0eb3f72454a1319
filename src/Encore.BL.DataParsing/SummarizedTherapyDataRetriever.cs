/*
 * Reads a patient's summarized therapy days and derives compliance periods from them. Each public
 * method fetches the days again through GetTherapyDays, which resolves the data access from
 * DIContext on every call, so the methods share no state and can be called in any order. The
 * methods rely on the days arriving in date order, one per date, as the data access interface
 * states, and take the first and last days from their position in the list. HasUsage and
 * IsCompliant are the day tests, and PatientTherapyDataFacade uses them too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DI;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

namespace Encore.BL.DataParsing
{
    /// <summary>
    /// Result of FindBest30in90DaysCompliance: whether its best window reached the number of
    /// compliant days needed.
    /// </summary>
    public enum Best30in90ReturnCode
    {
        PatientComplianceCMS,
        PatientNonComplianceCMS
    }

    /// <summary>
    /// Reads a patient's summarized therapy days and finds the compliance periods in them.
    /// A day is compliant with at least 4 hours of use.
    /// </summary>
    public static class SummarizedTherapyDataRetriever
    {
        /// <summary>
        /// 21 days out of a 30-day window is 70 %.
        /// </summary>
        private const int CMSCompliantDaysNeeded = 21;

        public static SortedList<DateTime, HealthStats> GetHealthStatsForDownload(int patientId, DateTime downloadStart, DateTime downloadEnd, int daysBefore)
        {
            // Example: daysBefore 7 with a start on day 10 gives a first day of day 3, and the end
            // day is included; the time of day is dropped from both ends. SortedList.Add throws if
            // two days share a date.
            var firstDay = downloadStart.Date.AddDays(-daysBefore);
            var healthStats = new SortedList<DateTime, HealthStats>();

            foreach (var day in GetTherapyDays(patientId))
                if (day.Date >= firstDay && day.Date <= downloadEnd.Date)
                    healthStats.Add(day.Date, day);

            return healthStats;
        }

        /// <summary>
        /// The CMS compliance period runs 90 days from the first day with usage; its test can be made once the data reach 30 days.
        /// </summary>
        public static bool FindCMSCompliancePeriod(int patientId, out DateTime? cmsComplianceStartDate, out DateTime? cmsComplianceEndDate, out bool cmsTestCompleted)
        {
            var days = GetTherapyDays(patientId);
            var firstDayOfUsage = days.FirstOrDefault(HasUsage);

            cmsComplianceStartDate = null;
            cmsComplianceEndDate = null;
            cmsTestCompleted = false;
            if (firstDayOfUsage == null)
                return false;

            cmsComplianceStartDate = firstDayOfUsage.Date;
            // AddDays(89) makes the period 90 days long, counting both ends.
            cmsComplianceEndDate = firstDayOfUsage.Date.AddDays(89);
            // True once the last day of data is 29 days after the first day of usage, which is 30
            // days counting both ends; days is not empty here because a day with usage was found.
            cmsTestCompleted = days.Last().Date >= firstDayOfUsage.Date.AddDays(29);
            return true;
        }

        /// <summary>
        /// Finds the 30-day window inside start..end, and inside the data, with the most compliant days.
        /// </summary>
        public static Best30in90ReturnCode FindBest30in90DaysCompliance(int patientId, DateTime start, DateTime end, out DateTime? best30DayStart, out DateTime? best30DayEnd, out float periodAggregateScore)
        {
            var days = GetTherapyDays(patientId);
            var compliantDates = days.Where(IsCompliant).Select(day => day.Date).ToList();
            // The earlier of the last data day and end; with no days at all, end.
            var lastDay = days.Count > 0 && days.Last().Date < end.Date ? days.Last().Date : end.Date;
            int bestCompliantDays = 0;

            best30DayStart = null;
            best30DayEnd = null;
            periodAggregateScore = 0;
            // Slides a 30-day window one day at a time from start until its last day would pass
            // lastDay; if fewer than 30 days fit, no window runs and the outputs stay null and 0
            // with non-compliance.
            for (var windowStart = start.Date; windowStart.AddDays(29) <= lastDay; windowStart = windowStart.AddDays(1))
            {
                var windowEnd = windowStart.AddDays(29);
                int compliantDays = compliantDates.Count(date => date >= windowStart && date <= windowEnd);
                // The strict > keeps the earliest window among ties, and the null test makes the
                // first window win even with 0 compliant days.
                if (best30DayStart == null || compliantDays > bestCompliantDays)
                {
                    bestCompliantDays = compliantDays;
                    best30DayStart = windowStart;
                    best30DayEnd = windowEnd;
                }
            }

            // Example: 21 compliant days give 21 × 100 / 30 = 70.
            periodAggregateScore = bestCompliantDays * 100f / 30;
            return bestCompliantDays >= CMSCompliantDaysNeeded ? Best30in90ReturnCode.PatientComplianceCMS : Best30in90ReturnCode.PatientNonComplianceCMS;
        }

        /// <summary>
        /// Finds the first and last day with usage and whether 70 % of the 14 days ending at the last are compliant.
        /// </summary>
        public static void FindCompliancePeriod(int patientId, out DateTime? firstDayOfUsage, out DateTime? lastDayOfUsage, out DateTime? compliancePeriodStart14Days, out DateTime? compliancePeriodEnd14Days, out bool compliant)
        {
            var daysWithUsage = GetTherapyDays(patientId).Where(HasUsage).ToList();

            firstDayOfUsage = null;
            lastDayOfUsage = null;
            compliancePeriodStart14Days = null;
            compliancePeriodEnd14Days = null;
            compliant = false;
            if (daysWithUsage.Count == 0)
                return;

            firstDayOfUsage = daysWithUsage.First().Date;
            lastDayOfUsage = daysWithUsage.Last().Date;
            // AddDays(-13) makes a 14-day window that ends on the last day with usage.
            compliancePeriodStart14Days = lastDayOfUsage.Value.AddDays(-13);
            compliancePeriodEnd14Days = lastDayOfUsage;
            var periodStart = compliancePeriodStart14Days.Value;
            // Integer form of 70 % of 14: count × 100 must reach 980, so 10 compliant days pass
            // and 9 fail; days missing from the data count against it.
            compliant = daysWithUsage.Count(day => day.Date >= periodStart && IsCompliant(day)) * 100 >= 70 * 14;
        }

        internal static bool HasUsage(HealthStats day)
        {
            return day.GetStatistic(HealthNotificationStatistics.UsageAsSeconds) > 0;
        }

        internal static bool IsCompliant(HealthStats day)
        {
            return day.GetStatistic(HealthNotificationStatistics.UsageAsSeconds) >= 4 * 3600;
        }

        private static IList<HealthStats> GetTherapyDays(int patientId)
        {
            var patientTherapyDataDataAccess = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
            return patientTherapyDataDataAccess.GetHealthStats(patientId);
        }
    }
}
