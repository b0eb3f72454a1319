// Stand-in for the maker's Zentevik.Obtedex therapy data containers (can't be had): one day of a patient's
// summarized therapy data, holding the statistics that health notifications read.
using System;
using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD
{
    public enum HealthNotificationStatistics
    {
        UsageAsSeconds,
        BaseDaysLeak,
        BaseDaysClearAirwayApneaIndexCount,
        BaseDaysPeriodicBreathingCount,
        BaseDaysNumberOfTriggeredBreaths,
        ExcessivePressure,
        BaseDaysMedianRR,
        BaseDaysAverageTV,
        BaseDaysAverageMV
    }
}

namespace Zentevik.Obtedex.TherapyDataContainers.PSTD.V3
{
    public class HealthStats
    {
        public HealthStats(DateTime date)
        {
            Date = date.Date;
        }

        public DateTime Date { get; private set; }

        public float AHI { get; set; } = -1;

        public Dictionary<HealthNotificationStatistics, float> Statistics { get; } = new Dictionary<HealthNotificationStatistics, float>();

        public float GetStatistic(HealthNotificationStatistics statistic)
        {
            float value;
            return Statistics.TryGetValue(statistic, out value) ? value : -1;
        }

        public float getAHI()
        {
            return AHI;
        }
    }
}
