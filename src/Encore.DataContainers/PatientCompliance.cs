/*
 * Compliance over an inclusive day range: a whole percent of compliant days, and average daily
 * hours.
 */
namespace Encore.DataContainers
{
    public class PatientCompliance
    {
        public int DateRangeInclusive { get; set; }
        public int CompliancePercentage { get; set; }
        public float AverageHoursUsed { get; set; }
    }
}
