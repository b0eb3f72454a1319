/*
 * Decides whether a patient has reached CMS compliance and, if so, emits a CMSComplianceAchieved
 * notification. Generation returns null unless the patient is present and the CMSCompliance
 * feature is enabled for the company. The private method first asks the therapy data access,
 * resolved from the DI container, whether a CMS test is still required. It then uses the
 * summarized therapy retriever to find the CMS period and the best 30-in-90-day window, and stores
 * that window. Whether or not a notification is built, it may clear the patient's
 * CMS-achieved-required flag, which stops repeat notifications on later calls.
 */
using System.Collections.Generic;
using Encore.BL.DataParsing;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.Features;
using Encore.DAL.Interface;
using Encore.DataContainers.Communications;
using System;
using Encore.Utilities;
using Encore.DI;
using System.Diagnostics.CodeAnalysis;
using Zentevik.Obtedex.TherapySummarization.Main;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class CMSComplianceAchievedPatientNotificationGenerator : AbstractPatientNotificationGenerator
    {
        /// <summary>
        /// Resolves the notification data access by name from the DI container and builds the
        /// therapy facade through its factory. The other constructor accepts both directly.
        /// </summary>
        public CMSComplianceAchievedPatientNotificationGenerator(NotificationEvent notificationReason, int companyId, Patient patient, ISource<IEntitySettings> patientSettingsSource)
            : this(notificationReason, companyId, patient, patientSettingsSource, (INotificationDataAccess)DIContext.GetObject("NotificationDataAccess"), Encore.BL.PatientTherapyDataFacade.Factory())
        { }

        public CMSComplianceAchievedPatientNotificationGenerator(NotificationEvent notificationReason, int companyId, Patient patient, ISource<IEntitySettings> patientSettingsSource, INotificationDataAccess notificationDataAccess, IPatientTherapyDataFacade patientTherapyDataFacade)
        {
            NotificationReason = notificationReason;
            CompanyId = companyId;
            Patient = patient;
            PatientSettingsSource = patientSettingsSource;
            NotificationDataAccess = notificationDataAccess;
            PatientTherapyDataFacade = patientTherapyDataFacade;
        }

        public override IEnumerable<SettingDefinition> RequiredSettings
        {
            get
            {
                yield return EntitySettingDefinitions.NotificationFlagCMSCompliance;
            }
        }

        public override PatientNotification GenerateNotification()
        {
            // When this check fails, the settings source is never loaded.
            if ((Patient != null) && Feature.IsEnabled("CMSCompliance", CompanyId))
            {
                var patientSettings = PatientSettingsSource.Load();
                // The setting only decides whether a notification is built. The best-period update
                // and the flag clearing still run when it is false.
                var cmsNotificationFlag = patientSettings.GetSettingByDefinition(EntitySettingDefinitions.NotificationFlagCMSCompliance).GetValue<bool>();

                return FireCMSComplianceAchieved(Patient, cmsNotificationFlag);
            }
            else
                return null;
        }

        #region Private Methods
        /// <summary>
        /// Called to determine if the notification should be fired for CMS compliance achieved and also calculates the best  30 day range in last 90 days window.
        /// </summary>
        /// <param name="patientDetail">PatientDetail</param>
        /// <param name="cmsNotificationFlag">Notification flag to decide whether to fire or not.</param>
        private PatientNotification FireCMSComplianceAchieved(Patient patientDetail, bool cmsNotificationFlag)
        {
            var patientId = patientDetail.PatientID;
            PatientNotification notification = null;
            var doNotFireCMSCompliantNotification = false;
            // This dependency is looked up from the DI container on every call rather than held as
            // a property.
            var patientTherapyDataDataAccess = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
            // When no CMS test is required, nothing is computed or persisted, and null is
            // returned.
            if (patientTherapyDataDataAccess.IsCMSComplianceTestRequired(patientId))
            {
                DateTime? cmsComplianceStartDate = null;
                DateTime? cmsComplianceEndDate = null;
                bool cmsTestCompleted = false;
                // The out dates stay null and cmsTestCompleted stays false whenever this returns
                // false. In that case the code falls through to the 14-day range check below with
                // a null start date.
                if (SummarizedTherapyDataRetriever.FindCMSCompliancePeriod(patientId, out cmsComplianceStartDate, out cmsComplianceEndDate, out cmsTestCompleted))
                {
                    DateTime? best30DayStart;
                    DateTime? best30DayEnd;
                    float periodAggregateScore;
                    if (cmsTestCompleted)
                    {
                        var returnCode = SummarizedTherapyDataRetriever.FindBest30in90DaysCompliance(patientId, cmsComplianceStartDate.Value, cmsComplianceEndDate.Value, out best30DayStart, out best30DayEnd, out periodAggregateScore);
                        // The best window is persisted only when both ends have values and neither
                        // is earlier than Utility.MinSqlDateTime. A missing or earlier date skips
                        // the update but still lets the return code be evaluated.
                        if (best30DayStart.HasValue && best30DayStart >= Utility.MinSqlDateTime
                            && best30DayEnd.HasValue && best30DayEnd >= Utility.MinSqlDateTime)
                        {
                            patientTherapyDataDataAccess.UpdateBest30DayPeriod(patientId, best30DayStart.Value, best30DayEnd.Value, periodAggregateScore);
                        }

                        // Only this return code counts as achieved. If it matches but the setting
                        // is off, no notification is built and the else branch below runs.
                        if (returnCode == Best30in90ReturnCode.PatientComplianceCMS)
                        {
                            if (cmsNotificationFlag)
                            {
                                notification = new PatientNotification(patientDetail, NotificationType.CMSComplianceAchieved, NotificationReason);
                                // Despite its name, this is true exactly when a notification was
                                // built, and it triggers clearing the required flag.
                                doNotFireCMSCompliantNotification = true;
                            }
                        }
                    }
                }

                if (doNotFireCMSCompliantNotification)
                {
                    //Setting this value to false to make sure that we do not fire compliant a notification constantly.
                    NotificationDataAccess.SetCMSAchievedNotificationRequiredFlag(patientId);
                }
                else
                {
                    // When nothing was built, the flag is still cleared if the CMS range is
                    // already complete. The merger takes the CMS start date and the end of the
                    // 14-day compliance period; both may be null.
                    DateTime? firstDayOfUsage = null;
                    DateTime? lastDayOfUsage = null;
                    DateTime? compliancePeriodStart14days;
                    DateTime? compliancePeriodEnd14Days;
                    bool compliant;
                    SummarizedTherapyDataRetriever.FindCompliancePeriod(patientId, out firstDayOfUsage, out lastDayOfUsage, out compliancePeriodStart14days, out compliancePeriodEnd14Days, out compliant);
                    if (SummarizedTherapyDataMerger.IsCMSComplianceRangeComplete(cmsComplianceStartDate, compliancePeriodEnd14Days))
                    {
                        //Setting this value to false to make sure that we do not fire compliant a notification constantly.
                        NotificationDataAccess.SetCMSAchievedNotificationRequiredFlag(patientId);
                    }
                }
            }
            // This is null in every path except the one where the achieved code and the enabled
            // setting both hold.
            return notification;
        }
        #endregion Private Methods

        #region Private Properties
        private NotificationEvent NotificationReason { get; set; }
        private int CompanyId { get; set; }
        private Patient Patient { get; set; }
        private ISource<IEntitySettings> PatientSettingsSource { get; set; }
        private INotificationDataAccess NotificationDataAccess { get; set; }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private IPatientTherapyDataFacade PatientTherapyDataFacade { get; set; }
        #endregion
    }
}
