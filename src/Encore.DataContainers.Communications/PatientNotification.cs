/*
 * A notification in the Patient category about one patient, with an optional effective date range
 * and eight display flags that are all false until set.
 */
using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A notification about a patient; the flags tell the patient search results page which icons to show.
    /// Compares by DateCreated.
    /// </summary>
    public class PatientNotification : Notification, IComparable<PatientNotification>
    {
        public PatientNotification()
            : base(NotificationCategory.Patient)
        { }

        /// <summary>
        /// Chains to the parameterless constructor so that the category is set to Patient first.
        /// </summary>
        public PatientNotification(Patient patient, NotificationType type, NotificationEvent reason)
            : this()
        {
            Patient = patient;
            Type = type;
            Reason = reason;
        }

        public Patient Patient { get; set; }
        public DateTime? EffectiveDateRangeStart { get; set; }
        public DateTime? EffectiveDateRangeEnd { get; set; }

        public bool DeviceFlag { get; set; }
        public bool UsageFlag { get; set; }
        public bool MessageFlag { get; set; }
        public bool HealthFlag { get; set; }
        public bool PrescriptionFlag { get; set; }
        public bool QuestionnaireFlag { get; set; }
        public bool CMSComplianceAchievedFlag { get; set; }
        public bool OximetryDataAvailableFlag { get; set; }

        /// <summary>
        /// Orders by DateCreated alone, so sorting puts the oldest first and two notifications
        /// created at the same instant compare equal; a null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(PatientNotification other)
        {
            return DateCreated.CompareTo(other.DateCreated);
        }
    }
}
