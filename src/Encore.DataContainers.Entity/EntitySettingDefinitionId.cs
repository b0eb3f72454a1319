/*
 * Identifiers of the patient settings the notifications read, in four groups: compliance, CMS,
 * oximetry and modem values; health notification flags; health windows in days; and health
 * thresholds. Each id has exactly one definition in EntitySettingDefinitions. The underlying
 * numbers follow declaration order from 0, so inserting or moving a member renumbers every member
 * after it.
 */
namespace Encore.DataContainers.Entity
{
    public enum EntitySettingDefinitionId
    {
        // usage compliance, CMS compliance, oximetry and modem notifications
        NotificationFlagCompliance,
        /// <summary>
        /// BaseDaysCompliance, MinHoursPerDay and MinimumComplianceScore default to 30, 4 and 70.
        /// </summary>
        BaseDaysCompliance,
        MinHoursPerDay,
        MinimumComplianceScore,
        NotificationFlagCMSCompliance,
        NotificationFlagOximetry,
        NotificationFlagPendingModemDeactivation,

        // health notification flags
        NotificationFlagAHIThreshold,
        NotificationFlagAHITrend,
        NotificationFlagLeakThreshold,
        NotificationFlagCAAIThreshold,
        NotificationFlagCAAITrend,
        NotificationFlagPBThreshold,
        NotificationFlagPBTrend,
        NotificationFlagTriggeredBreathsThreshold,
        NotificationFlagTriggeredBreathsTrend,
        NotificationFlagExcessivePressureThreshold,
        NotificationFlagRRThreshold,
        NotificationFlagRRTrend,
        NotificationFlagTVThreshold,
        NotificationFlagTVTrend,
        NotificationFlagMVThreshold,
        NotificationFlagMVTrend,
        /// <summary>
        /// Listed with the health flags, but its definition has no descriptors and a leak-unit
        /// default instead of a bool.
        /// </summary>
        NotificationFlagLeakUnits,

        // health notification windows, in days
        BaseDaysAHI,
        /// <summary>
        /// The ChangeIn windows default to 14 days and the others to 7.
        /// </summary>
        BaseDaysChangeInAHI,
        BaseDaysLeak,
        BaseDaysClearAirwayApneaIndex,
        BaseDaysChangeInClearAirwayApnea,
        BaseDaysPeriodicBreathing,
        BaseDaysChangeInPeriodicBreathing,
        BaseDaysTriggeredBreaths,
        BaseDaysChangeInTriggeredBreaths,
        BaseDaysExcessivePressure,
        BaseDaysRespiratoryRate,
        BaseDaysChangeInRespiratoryRate,
        BaseDaysTidalVolume,
        BaseDaysChangeInTidalVolume,
        BaseDaysMinuteVent,
        BaseDaysChangeInMinuteVent,

        // health notification thresholds
        AverageAHIPerHour,
        ChangeInAHI,
        AverageLeak,
        AverageClearAirwayApneaIndex,
        ChangeInClearAirwayApneaIndex,
        AveragePeriodicBreathingPct,
        ChangeInPeriodicBreathing,
        TriggeredBreaths,
        ChangeInTriggeredBreaths,
        PercentOfExcessivePressure,
        MinimumRespiratoryRate,
        MaximumRespiratoryRate,
        ChangeInRespiratoryRate,
        TidalVolume,
        ChangeInTidalVolume,
        MinimumMinuteVent,
        MaximumMinuteVent,
        ChangeInMinuteVent
    }
}
