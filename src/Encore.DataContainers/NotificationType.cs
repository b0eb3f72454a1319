/*
 * Lists every kind of notification, grouped by the existing comments into device, usage,
 * messaging, health, modem, company-credit and system kinds. No member has an explicit number, so
 * each takes its position counted from zero: BaseStatistic is 0, NotAwakened 1, and so on down the
 * list. Reordering, removing or inserting a member therefore changes the value of every member
 * after it, which would misread any value already held as an integer.
 */
namespace Encore.DataContainers
{
    public enum NotificationType
    {
        /// <summary>
        /// Being 0, this is what a default or unassigned NotificationType holds.
        /// </summary>
        BaseStatistic,

        // device
        NotAwakened,
        Inactive,
        UseNotGreaterThanTolerance,
        Malfunction,
        LowMenMinuteVentilation,
        ReturnedUnit,
        UnusedEquipment,
        RMANotes,
        /// <summary>
        /// Counting from BaseStatistic, this member is 9 and InsufficientUsage, the first usage
        /// member, is 10.
        /// </summary>
        InsufficientUsage30Day,

        // usage
        InsufficientUsage,
        InsufficientUsageResolved,
        NotEnoughDaysOfUsage,
        LowHoursOfUsage,
        CMSComplianceAchieved,
        OximetryDataAvailable,

        // messages, prescriptions and questionnaires
        Message,
        PatientMessage,
        NewPrescription,
        OrderedPrescription,
        QuestionnaireScored1,
        QuestionnaireScored2,
        QuestionnaireScored3,
        QuestionnaireSupplemental1,

        // health
        IllogicalData,
        MiscellaneousData,
        UnusualMaskSeal,
        UnusualLeak,
        HighCheyneStokes,
        TherapyPressureAt95,
        PressureChange,
        HighHypopnea,
        HighAHI,
        LargeLeak,
        HighCentralApnea,
        HighObstructiveApnea,
        HighPeriodicBreathing,
        HighRespiratoryRate,
        LowTidalVolume,
        HighSnoring,
        MedianAHI,
        AHITrend,
        AverageLeak,
        AverageClearAirwayApneaIndex,
        ClearAirwayApneaIndexTrend,
        AveragePeriodicBreathingPct,
        PeriodicBreathingTrend,
        TriggeredBreathsThreshold,
        TriggeredBreathsTrend,
        ExcessivePressure,
        MedianRRThreshold,
        RRTrend,
        AverageTVThreshold,
        TVTrend,
        AverageMVThreshold,
        MVTrend,

        // modem
        BethelBatteryStateOfCharge,
        DailySummary,
        NeverConnectedModem,
        SetModemActiveStatus,
        SetPatientModemActive,
        StopMonitoringDevice,
        ResetFileTransferState,
        LostModemAuthentication,
        BethelBeaconStateOfCharge,
        CheckModemAdministration,

        // company credits
        CreditsLimitToCompanyNotification,
        PlanCanceledFromCompanyCreditsNotification,
        CreditsAlreadyReachedToCompanyNotification,

        // system
        NotConfiguredOximetryScoringThresholdSystemNotification
    }
}
