using System.Linq;
using Encore.BL.DataParsing;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DI;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Encore.BL
{
    public class PatientTherapyDataFacade : IPatientTherapyDataFacade
    {
        public static IPatientTherapyDataFacade Factory()
        {
            return new PatientTherapyDataFacade((IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess"));
        }

        public PatientTherapyDataFacade(IPatientTherapyDataDataAccess patientTherapyDataDataAccess)
        {
            PatientTherapyDataDataAccess = patientTherapyDataDataAccess;
        }

        /// <summary>
        /// Compliance over the patient's days from the first day with usage to the last day of data; a day missing
        /// from the data counts as a day without usage. Null when the patient has no usage.
        /// </summary>
        public PatientCompliance GetPatientCompliance(int patientId)
        {
            var days = PatientTherapyDataDataAccess.GetHealthStats(patientId);
            var firstDayOfUsage = days.FirstOrDefault(SummarizedTherapyDataRetriever.HasUsage);
            if (firstDayOfUsage == null)
                return null;

            int dateRangeInclusive = (days.Last().Date - firstDayOfUsage.Date).Days + 1;

            return new PatientCompliance
            {
                DateRangeInclusive = dateRangeInclusive,
                CompliancePercentage = days.Count(SummarizedTherapyDataRetriever.IsCompliant) * 100 / dateRangeInclusive,
                AverageHoursUsed = days.Where(SummarizedTherapyDataRetriever.HasUsage).Sum(day => day.GetStatistic(HealthNotificationStatistics.UsageAsSeconds) / 3600) / dateRangeInclusive
            };
        }

        public bool IsOximetryDataAvailable(int patientId)
        {
            return PatientTherapyDataDataAccess.IsOximetryDataAvailable(patientId);
        }

        #region Private Properties
        private IPatientTherapyDataDataAccess PatientTherapyDataDataAccess { get; set; }
        #endregion
    }
}
