// Stand-in for the SQL Server database behind Encore, which can't be had here: its tables as plain public
// collections, which callers fill as the database's other writers would.
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Prescription;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

namespace EncoreDatabase
{
    public record Acknowledgement(string Username, int CompanyId, int NotificationId);

    public record PatientAccess(string Username, int PatientId, AccessLevelTypes AccessLevel, bool IsMyPatient);

    public record Best30DayPeriod(DateTime Start, DateTime End, float PeriodAggregateScore);

    public static class Store
    {
        public static readonly List<Notification> Notifications = new List<Notification>();
        public static readonly List<Acknowledgement> Acknowledgements = new List<Acknowledgement>();
        public static readonly List<PatientAccess> PatientAccess = new List<PatientAccess>();
        public static readonly Dictionary<int, List<HealthStats>> TherapyDays = new Dictionary<int, List<HealthStats>>();
        public static readonly HashSet<int> PatientsWithOximetryData = new HashSet<int>();
        public static readonly HashSet<int> PatientsNeedingCMSTest = new HashSet<int>();
        public static readonly Dictionary<int, Best30DayPeriod> Best30DayPeriods = new Dictionary<int, Best30DayPeriod>();
        public static readonly Dictionary<int, EntitySettings> PatientSettings = new Dictionary<int, EntitySettings>();
        public static readonly HashSet<(int CompanyId, string FeatureName)> EnabledFeatures = new HashSet<(int, string)>();
        public static readonly Dictionary<int, DeviceRxData> Prescriptions = new Dictionary<int, DeviceRxData>();

        /// <summary>
        /// Clear does not reset this counter, so ids keep rising across Clear calls within one
        /// process.
        /// </summary>
        private static int lastNotificationId;

        internal static int NextNotificationId()
        {
            return ++lastNotificationId;
        }

        public static void Clear()
        {
            Notifications.Clear();
            Acknowledgements.Clear();
            PatientAccess.Clear();
            TherapyDays.Clear();
            PatientsWithOximetryData.Clear();
            PatientsNeedingCMSTest.Clear();
            Best30DayPeriods.Clear();
            PatientSettings.Clear();
            EnabledFeatures.Clear();
            Prescriptions.Clear();
        }
    }
}
