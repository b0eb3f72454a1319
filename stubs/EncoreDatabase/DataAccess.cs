// Stand-in for the SQL Server data access of therapy data, application configuration, prescriptions and
// transactions: each class answers from the in-memory Store.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Prescription;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

namespace EncoreDatabase
{
    public class PatientTherapyDataDataAccess : IPatientTherapyDataDataAccess
    {
        public IList<HealthStats> GetHealthStats(int patientId)
        {
            List<HealthStats> days;
            return Store.TherapyDays.TryGetValue(patientId, out days) ? days.OrderBy(day => day.Date).ToList() : new List<HealthStats>();
        }

        public bool IsOximetryDataAvailable(int patientId)
        {
            return Store.PatientsWithOximetryData.Contains(patientId);
        }

        public bool IsCMSComplianceTestRequired(int patientId)
        {
            return Store.PatientsNeedingCMSTest.Contains(patientId);
        }

        public void UpdateBest30DayPeriod(int patientId, DateTime best30DayStart, DateTime best30DayEnd, float periodAggregateScore)
        {
            Store.Best30DayPeriods[patientId] = new Best30DayPeriod(best30DayStart, best30DayEnd, periodAggregateScore);
        }
    }

    public class AppConfigDataAccess : IAppConfigDataAccess
    {
        public IEntitySettings GetPatientSettings(int patientId)
        {
            EntitySettings settings;
            return Store.PatientSettings.TryGetValue(patientId, out settings) ? settings : new EntitySettings();
        }

        public bool IsFeatureEnabled(string featureName, int companyId)
        {
            return Store.EnabledFeatures.Contains((companyId, featureName));
        }
    }

    public class DeviceRxDataAccess : IDeviceRxDataAccess
    {
        /// <summary>The patient's current prescription; an empty one (no interaction) when there is none.</summary>
        public DeviceRxData GetCurrentPrescription(int patientId)
        {
            DeviceRxData prescription;
            return Store.Prescriptions.TryGetValue(patientId, out prescription) ? prescription : new DeviceRxData();
        }
    }

    /// <summary>
    /// Copies the tables the data access writes on Begin and puts the copies back on Rollback.
    /// </summary>
    public class DALTransaction : IDALTransaction
    {
        private List<Notification> notifications;
        private List<Acknowledgement> acknowledgements;
        private List<int> patientsNeedingCMSTest;
        private List<KeyValuePair<int, Best30DayPeriod>> best30DayPeriods;

        public void BeginTransaction()
        {
            notifications = Store.Notifications.ToList();
            acknowledgements = Store.Acknowledgements.ToList();
            patientsNeedingCMSTest = Store.PatientsNeedingCMSTest.ToList();
            best30DayPeriods = Store.Best30DayPeriods.ToList();
        }

        /// <summary>
        /// Commit does nothing here, because the Store changes made since BeginTransaction are
        /// already in place; a SQL Server transaction makes its changes lasting only when it
        /// commits.
        /// </summary>
        public void CommitTransaction()
        {
        }

        /// <summary>
        /// Only these four tables go back to their copies, and changes to any other Store table
        /// stay; a SQL Server rollback undoes every write made in the transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            Restore(Store.Notifications, notifications);
            Restore(Store.Acknowledgements, acknowledgements);
            Restore(Store.PatientsNeedingCMSTest, patientsNeedingCMSTest);
            Restore(Store.Best30DayPeriods, best30DayPeriods);
        }

        private static void Restore<T>(ICollection<T> table, IEnumerable<T> copy)
        {
            table.Clear();
            foreach (var row in copy)
                table.Add(row);
        }
    }
}
