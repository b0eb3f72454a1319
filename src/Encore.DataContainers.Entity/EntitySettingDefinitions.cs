/*
 * Defines every setting the notifications read as a SettingDefinition with its id, descriptor bits
 * and default value, and records each one in AllSettingDefinitions as it is created. Static field
 * initializers run in textual order, so the list exists before the first Define call, and it holds
 * all 58 definitions, in declaration order, by the time any member is read. AppConfigFacade falls
 * back to these defaults for any required setting a patient has not stored. The descriptor bits
 * let callers pick out groups through SettingDefinition.HasDescriptors: the sixteen health flags
 * carry Alert, while the windows and thresholds carry HealthNotifications alone.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The definitions of the settings the notifications read, each with its descriptors and default value.
    /// </summary>
    public static class EntitySettingDefinitions
    {
        /// <summary>
        /// Descriptor set for the on/off threshold flags: the health notification, alert and
        /// threshold bits together. It is a const, so it is fixed at compile time and does not
        /// depend on initialization order.
        /// </summary>
        private const EntitySettingDescriptor ThresholdFlag = EntitySettingDescriptor.HealthNotifications | EntitySettingDescriptor.Alert | EntitySettingDescriptor.HealthNotificationThreshold;
        /// <summary>
        /// Same as ThresholdFlag but with the trending bit in place of the threshold bit, so
        /// HasDescriptors can tell trend flags apart from threshold flags.
        /// </summary>
        private const EntitySettingDescriptor TrendFlag = EntitySettingDescriptor.HealthNotifications | EntitySettingDescriptor.Alert | EntitySettingDescriptor.HealthNotificationTrending;

        /// <summary>
        /// Must stay above the public fields: initializers run from top to bottom, and a Define
        /// call made before this list exists would call Add on null and fail the type's
        /// initialization.
        /// </summary>
        private static readonly List<SettingDefinition> AllSettingDefinitions = new List<SettingDefinition>();

        // usage compliance, CMS compliance, oximetry, modem and leak units
        public static readonly SettingDefinition NotificationFlagCompliance = Define(EntitySettingDefinitionId.NotificationFlagCompliance, EntitySettingDescriptor.None, false);
        /// <summary>
        /// Default of 30 days, the same length as the window in FindBest30in90DaysCompliance; this
        /// default and the next two are boxed as int.
        /// </summary>
        public static readonly SettingDefinition BaseDaysCompliance = Define(EntitySettingDefinitionId.BaseDaysCompliance, EntitySettingDescriptor.None, 30);
        /// <summary>
        /// Default of 4, the same number of hours as the fixed test in
        /// SummarizedTherapyDataRetriever.IsCompliant.
        /// </summary>
        public static readonly SettingDefinition MinHoursPerDay = Define(EntitySettingDefinitionId.MinHoursPerDay, EntitySettingDescriptor.None, 4);
        /// <summary>
        /// Default of 70, the same percentage that FindCompliancePeriod applies to its 14-day
        /// window.
        /// </summary>
        public static readonly SettingDefinition MinimumComplianceScore = Define(EntitySettingDefinitionId.MinimumComplianceScore, EntitySettingDescriptor.None, 70);
        /// <summary>
        /// The on/off flags in this group default to false, so a patient with no stored value gets
        /// them switched off through AppConfigFacade.
        /// </summary>
        public static readonly SettingDefinition NotificationFlagCMSCompliance = Define(EntitySettingDefinitionId.NotificationFlagCMSCompliance, EntitySettingDescriptor.None, false);
        public static readonly SettingDefinition NotificationFlagOximetry = Define(EntitySettingDefinitionId.NotificationFlagOximetry, EntitySettingDescriptor.None, false);
        /// <summary>
        /// With a None descriptor, this definition and the others in its group match only a
        /// HasDescriptors request for None, which every definition passes.
        /// </summary>
        public static readonly SettingDefinition NotificationFlagPendingModemDeactivation = Define(EntitySettingDefinitionId.NotificationFlagPendingModemDeactivation, EntitySettingDescriptor.None, false);
        /// <summary>
        /// The default is the short value of LargeLeakNotificationUnits.Percent, so
        /// GetValue&lt;short&gt; reads it back as that number.
        /// </summary>
        public static readonly SettingDefinition NotificationFlagLeakUnits = Define(EntitySettingDefinitionId.NotificationFlagLeakUnits, EntitySettingDescriptor.None, (short)LargeLeakNotificationUnits.Percent);

        // health notification flags
        public static readonly SettingDefinition NotificationFlagAHIThreshold = Define(EntitySettingDefinitionId.NotificationFlagAHIThreshold, ThresholdFlag, false);
        /// <summary>
        /// All sixteen health flags default to false; each threshold flag uses ThresholdFlag and
        /// each trend flag uses TrendFlag.
        /// </summary>
        public static readonly SettingDefinition NotificationFlagAHITrend = Define(EntitySettingDefinitionId.NotificationFlagAHITrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagLeakThreshold = Define(EntitySettingDefinitionId.NotificationFlagLeakThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagCAAIThreshold = Define(EntitySettingDefinitionId.NotificationFlagCAAIThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagCAAITrend = Define(EntitySettingDefinitionId.NotificationFlagCAAITrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagPBThreshold = Define(EntitySettingDefinitionId.NotificationFlagPBThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagPBTrend = Define(EntitySettingDefinitionId.NotificationFlagPBTrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagTriggeredBreathsThreshold = Define(EntitySettingDefinitionId.NotificationFlagTriggeredBreathsThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagTriggeredBreathsTrend = Define(EntitySettingDefinitionId.NotificationFlagTriggeredBreathsTrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagExcessivePressureThreshold = Define(EntitySettingDefinitionId.NotificationFlagExcessivePressureThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagRRThreshold = Define(EntitySettingDefinitionId.NotificationFlagRRThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagRRTrend = Define(EntitySettingDefinitionId.NotificationFlagRRTrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagTVThreshold = Define(EntitySettingDefinitionId.NotificationFlagTVThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagTVTrend = Define(EntitySettingDefinitionId.NotificationFlagTVTrend, TrendFlag, false);
        public static readonly SettingDefinition NotificationFlagMVThreshold = Define(EntitySettingDefinitionId.NotificationFlagMVThreshold, ThresholdFlag, false);
        public static readonly SettingDefinition NotificationFlagMVTrend = Define(EntitySettingDefinitionId.NotificationFlagMVTrend, TrendFlag, false);

        // health notification windows, in days
        public static readonly SettingDefinition BaseDaysAHI = Define(EntitySettingDefinitionId.BaseDaysAHI, EntitySettingDescriptor.HealthNotifications, 7);
        /// <summary>
        /// The windows carry only HealthNotifications, so a HasDescriptors request for Alert leaves
        /// them out while one for HealthNotifications takes them in. Each ChangeIn window defaults
        /// to 14 days, twice the 7 of the matching average window.
        /// </summary>
        public static readonly SettingDefinition BaseDaysChangeInAHI = Define(EntitySettingDefinitionId.BaseDaysChangeInAHI, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysLeak = Define(EntitySettingDefinitionId.BaseDaysLeak, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysClearAirwayApneaIndex = Define(EntitySettingDefinitionId.BaseDaysClearAirwayApneaIndex, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInClearAirwayApnea = Define(EntitySettingDefinitionId.BaseDaysChangeInClearAirwayApnea, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysPeriodicBreathing = Define(EntitySettingDefinitionId.BaseDaysPeriodicBreathing, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInPeriodicBreathing = Define(EntitySettingDefinitionId.BaseDaysChangeInPeriodicBreathing, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysTriggeredBreaths = Define(EntitySettingDefinitionId.BaseDaysTriggeredBreaths, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInTriggeredBreaths = Define(EntitySettingDefinitionId.BaseDaysChangeInTriggeredBreaths, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysExcessivePressure = Define(EntitySettingDefinitionId.BaseDaysExcessivePressure, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysRespiratoryRate = Define(EntitySettingDefinitionId.BaseDaysRespiratoryRate, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInRespiratoryRate = Define(EntitySettingDefinitionId.BaseDaysChangeInRespiratoryRate, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysTidalVolume = Define(EntitySettingDefinitionId.BaseDaysTidalVolume, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInTidalVolume = Define(EntitySettingDefinitionId.BaseDaysChangeInTidalVolume, EntitySettingDescriptor.HealthNotifications, 14);
        public static readonly SettingDefinition BaseDaysMinuteVent = Define(EntitySettingDefinitionId.BaseDaysMinuteVent, EntitySettingDescriptor.HealthNotifications, 7);
        public static readonly SettingDefinition BaseDaysChangeInMinuteVent = Define(EntitySettingDefinitionId.BaseDaysChangeInMinuteVent, EntitySettingDescriptor.HealthNotifications, 14);

        // health notification thresholds
        public static readonly SettingDefinition AverageAHIPerHour = Define(EntitySettingDefinitionId.AverageAHIPerHour, EntitySettingDescriptor.HealthNotifications, (byte)10);
        /// <summary>
        /// The thresholds are boxed as byte or short, and GetValue converts on read, so the boxed
        /// type only bounds what the default itself can hold. The change thresholds sit next to
        /// their averages: an AHI change of 5 against an average of 10.
        /// </summary>
        public static readonly SettingDefinition ChangeInAHI = Define(EntitySettingDefinitionId.ChangeInAHI, EntitySettingDescriptor.HealthNotifications, (byte)5);
        public static readonly SettingDefinition AverageLeak = Define(EntitySettingDefinitionId.AverageLeak, EntitySettingDescriptor.HealthNotifications, (short)24);
        public static readonly SettingDefinition AverageClearAirwayApneaIndex = Define(EntitySettingDefinitionId.AverageClearAirwayApneaIndex, EntitySettingDescriptor.HealthNotifications, (byte)5);
        public static readonly SettingDefinition ChangeInClearAirwayApneaIndex = Define(EntitySettingDefinitionId.ChangeInClearAirwayApneaIndex, EntitySettingDescriptor.HealthNotifications, (byte)5);
        public static readonly SettingDefinition AveragePeriodicBreathingPct = Define(EntitySettingDefinitionId.AveragePeriodicBreathingPct, EntitySettingDescriptor.HealthNotifications, (byte)10);
        public static readonly SettingDefinition ChangeInPeriodicBreathing = Define(EntitySettingDefinitionId.ChangeInPeriodicBreathing, EntitySettingDescriptor.HealthNotifications, (byte)5);
        /// <summary>
        /// TriggeredBreaths defaults to 50 and its change threshold to 10; both fit in a byte.
        /// </summary>
        public static readonly SettingDefinition TriggeredBreaths = Define(EntitySettingDefinitionId.TriggeredBreaths, EntitySettingDescriptor.HealthNotifications, (byte)50);
        public static readonly SettingDefinition ChangeInTriggeredBreaths = Define(EntitySettingDefinitionId.ChangeInTriggeredBreaths, EntitySettingDescriptor.HealthNotifications, (byte)10);
        public static readonly SettingDefinition PercentOfExcessivePressure = Define(EntitySettingDefinitionId.PercentOfExcessivePressure, EntitySettingDescriptor.HealthNotifications, (byte)10);
        /// <summary>
        /// Respiratory rate has a lower and an upper threshold, 8 and 30, plus a change threshold
        /// of 5.
        /// </summary>
        public static readonly SettingDefinition MinimumRespiratoryRate = Define(EntitySettingDefinitionId.MinimumRespiratoryRate, EntitySettingDescriptor.HealthNotifications, (byte)8);
        public static readonly SettingDefinition MaximumRespiratoryRate = Define(EntitySettingDefinitionId.MaximumRespiratoryRate, EntitySettingDescriptor.HealthNotifications, (byte)30);
        public static readonly SettingDefinition ChangeInRespiratoryRate = Define(EntitySettingDefinitionId.ChangeInRespiratoryRate, EntitySettingDescriptor.HealthNotifications, (byte)5);
        /// <summary>
        /// 300 exceeds the byte maximum of 255, so this default is boxed as short;
        /// ChangeInTidalVolume uses the same type.
        /// </summary>
        public static readonly SettingDefinition TidalVolume = Define(EntitySettingDefinitionId.TidalVolume, EntitySettingDescriptor.HealthNotifications, (short)300);
        public static readonly SettingDefinition ChangeInTidalVolume = Define(EntitySettingDefinitionId.ChangeInTidalVolume, EntitySettingDescriptor.HealthNotifications, (short)50);
        /// <summary>
        /// Minute ventilation likewise has bounds of 3 and 15 and a change threshold of 3.
        /// </summary>
        public static readonly SettingDefinition MinimumMinuteVent = Define(EntitySettingDefinitionId.MinimumMinuteVent, EntitySettingDescriptor.HealthNotifications, (byte)3);
        public static readonly SettingDefinition MaximumMinuteVent = Define(EntitySettingDefinitionId.MaximumMinuteVent, EntitySettingDescriptor.HealthNotifications, (byte)15);
        public static readonly SettingDefinition ChangeInMinuteVent = Define(EntitySettingDefinitionId.ChangeInMinuteVent, EntitySettingDescriptor.HealthNotifications, (byte)3);

        /// <summary>
        /// Returns the list object itself, not a copy, with the definitions in field declaration
        /// order.
        /// </summary>
        public static IEnumerable<SettingDefinition> GetAllSettingDefinitions()
        {
            return AllSettingDefinitions;
        }

        /// <summary>
        /// Every public field is created here, which keeps the list and the fields in step; a
        /// definition built directly with new SettingDefinition would be missing from
        /// GetAllSettingDefinitions.
        /// </summary>
        private static SettingDefinition Define(EntitySettingDefinitionId id, EntitySettingDescriptor descriptors, object defaultValue)
        {
            var definition = new SettingDefinition(id, descriptors, defaultValue);
            AllSettingDefinitions.Add(definition);
            return definition;
        }
    }
}
