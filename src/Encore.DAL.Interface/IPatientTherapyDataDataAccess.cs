using System;
using System.Collections.Generic;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

namespace Encore.DAL.Interface
{
    public interface IPatientTherapyDataDataAccess
    {
        /// <summary>The patient's summarized therapy days, one for each date, in date order.</summary>
        IList<HealthStats> GetHealthStats(int patientId);
        bool IsOximetryDataAvailable(int patientId);
        bool IsCMSComplianceTestRequired(int patientId);
        void UpdateBest30DayPeriod(int patientId, DateTime best30DayStart, DateTime best30DayEnd, float periodAggregateScore);
    }
}
