// Stand-in for the maker's Zentevik.Obtedex therapy summarization library (can't be had): the CMS compliance
// range check that the CMS compliance generator calls.
using System;

namespace Zentevik.Obtedex.TherapySummarization.Main
{
    public static class SummarizedTherapyDataMerger
    {
        /// <summary>
        /// The CMS compliance range (90 days from its start) is complete once the period reaches its last day.
        /// </summary>
        public static bool IsCMSComplianceRangeComplete(DateTime? cmsComplianceStart, DateTime? periodEnd)
        {
            return cmsComplianceStart.HasValue && periodEnd.HasValue
                && periodEnd.Value.Date >= cmsComplianceStart.Value.Date.AddDays(89);
        }
    }
}
