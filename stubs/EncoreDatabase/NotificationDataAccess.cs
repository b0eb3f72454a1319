// Stand-in for the SQL Server notification data access: the notification queries over the in-memory Store.
// Readers get copies of the stored notifications, as they would get fresh rows from the database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.SqlServer.Contract;

namespace EncoreDatabase
{
    public class NotificationDataAccess : INotificationDataAccess
    {
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The patient's notifications, each carried with the current principal's access level for the patient.</summary>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientId, NotificationCategory notificationCategory)
        {
            var username = Thread.CurrentPrincipal == null ? null : Thread.CurrentPrincipal.Identity.Name;
            var access = Store.PatientAccess.FirstOrDefault(row => row.Username == username && row.PatientId == patientId);

            return PatientNotifications(notificationCategory)
                .Where(notification => notification.Patient.PatientID == patientId)
                .Select(notification => Carry(notification, access == null ? AccessLevelTypes.None : access.AccessLevel))
                .ToList();
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientId, NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            return Page(GetNotificationsByPatient(patientId, notificationCategory), page, resultsPerPage, orderBy, sortOrder, out pageCount);
        }

        /// <summary>The notifications of the patients the user has access rows for (MyPatients: only those marked so).</summary>
        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByUser(string username, NotificationCategory notificationCategory, PatientSearchType sType)
        {
            var rows = Store.PatientAccess.Where(row => row.Username == username && (sType == PatientSearchType.AllPatients || row.IsMyPatient)).ToList();

            return (from notification in PatientNotifications(notificationCategory)
                    join row in rows on notification.Patient.PatientID equals row.PatientId
                    select Carry(notification, row.AccessLevel)).ToList();
        }

        /// <summary>One item for each of the user's patients with notifications, newest first.</summary>
        public IList<PriorityItem> GetPriorityItemsByUser(string username, NotificationCategory notificationCategory, PatientSearchType patientGroup)
        {
            return GetNotificationsByUser(username, notificationCategory, patientGroup)
                .GroupBy(carrier => carrier.Carried.Patient.PatientID)
                .OrderByDescending(patientNotes => patientNotes.Max(carrier => carrier.Carried.DateCreated))
                .Select(patientNotes => new PriorityItem { Patient = patientNotes.First().Carried.Patient })
                .ToList();
        }

        public IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsByUser(string username, PatientSearchType sType, NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            return Page(GetNotificationsByUser(username, notificationCategory, sType), page, resultsPerPage, orderBy, sortOrder, out pageCount);
        }

        /// <summary>The company's notifications that the user has not acknowledged, searched, sorted and paged (from 1).</summary>
        public IList<CompanyNotification> GetModemNotificationsForCompanyByUser(string username, int companyID, int pageNumber, int pageSize, ModemNotificationSearchType searchType, object searchValue, FilterFunction dateSearchOperator, SortOrder sortOrder, ModemNotificationsSortColumn sortColumn, out int totalNumberOfRecords)
        {
            var found = Store.Notifications.OfType<CompanyNotification>()
                .Where(notification => notification.CompanyId == companyID)
                .Where(notification => !Store.Acknowledgements.Any(row => row.Username == username && row.NotificationId == notification.ID))
                .Where(notification => Matches(notification, searchType, searchValue, dateSearchOperator))
                .ToList();
            totalNumberOfRecords = found.Count;

            Func<CompanyNotification, object> key = notification => notification.DateCreated;
            if (sortColumn == ModemNotificationsSortColumn.NotificationType)
                key = notification => notification.Type;
            else if (sortColumn == ModemNotificationsSortColumn.Data)
                key = notification => notification.Data;

            // OrderBy and OrderByDescending are stable, so notifications with equal keys keep
            // their Store order, which is insertion order; SQL Server promises no order among rows
            // that tie on the sort column.
            var sorted = sortOrder == SortOrder.Descending ? found.OrderByDescending(key) : found.OrderBy(key);
            return sorted.Skip((pageNumber - 1) * pageSize).Take(pageSize).Select(Copy).ToList();
        }

        /// <summary>Stores a copy of the notification under the next id, dated now where it has no date.</summary>
        public void InsertNotification(Notification notification)
        {
            notification.ID = Store.NextNotificationId();
            if (notification.DateCreated == default(DateTime))
                notification.DateCreated = DateTime.Now;

            Store.Notifications.Add(Copy(notification));
        }

        public void InsertNotifications(IEnumerable<Notification> notifications, int companyID)
        {
            foreach (var notification in notifications)
                InsertNotification(notification);
        }

        public void AcknowledgeNotification(string username, int companyId, int id)
        {
            Store.Acknowledgements.Add(new Acknowledgement(username, companyId, id));
        }

        public void DeleteNotifications(IList<int> ids)
        {
            Store.Notifications.RemoveAll(notification => ids.Contains(notification.ID));
        }

        public void SetCMSAchievedNotificationRequiredFlag(int patientId)
        {
            Store.PatientsNeedingCMSTest.Remove(patientId);
        }

        private static IEnumerable<PatientNotification> PatientNotifications(NotificationCategory notificationCategory)
        {
            return Store.Notifications.OfType<PatientNotification>().Where(notification => notification.Category == notificationCategory);
        }

        private static AccessLevelCarrier<PatientNotification> Carry(PatientNotification notification, AccessLevelTypes accessLevel)
        {
            return new AccessLevelCarrier<PatientNotification>(Copy(notification), accessLevel);
        }

        private static T Copy<T>(T notification) where T : Notification
        {
            // MemberwiseClone copies only the notification's own fields, so any object a field
            // refers to is shared between the Store and the copy handed out; rows read from a
            // database give fresh objects each time.
            return (T)CloneMethod.Invoke(notification, null);
        }

        /// <summary>Orders by orderBy ("Type", else DateCreated) in sortOrder ("DESC", else ascending) and takes the page (from 1).</summary>
        private static IList<AccessLevelCarrier<PatientNotification>> Page(IList<AccessLevelCarrier<PatientNotification>> notes, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            pageCount = (notes.Count + resultsPerPage - 1) / resultsPerPage;

            Func<AccessLevelCarrier<PatientNotification>, object> key = carrier => carrier.Carried.DateCreated;
            if (orderBy == "Type")
                key = carrier => carrier.Carried.Type;

            // Ties keep their Store order here, as in the search above; for example, two notes of
            // the same Type stay in insertion order under "Type" ascending, which SQL Server would
            // not promise.
            var sorted = sortOrder == "DESC" ? notes.OrderByDescending(key) : notes.OrderBy(key);
            return sorted.Skip((page - 1) * resultsPerPage).Take(resultsPerPage).ToList();
        }

        private static bool Matches(CompanyNotification notification, ModemNotificationSearchType searchType, object searchValue, FilterFunction dateSearchOperator)
        {
            switch (searchType)
            {
                case ModemNotificationSearchType.NotificationType:
                    return notification.Type.ToString() == searchValue.ToString();

                case ModemNotificationSearchType.Data:
                    return notification.Data != null && notification.Data.Contains(searchValue.ToString());

                case ModemNotificationSearchType.DateCreated:
                    int comparison = notification.DateCreated.Date.CompareTo(Convert.ToDateTime(searchValue, CultureInfo.InvariantCulture).Date);
                    return dateSearchOperator == FilterFunction.Equal ? comparison == 0
                        : dateSearchOperator == FilterFunction.LessThan ? comparison < 0 : comparison > 0;

                default:
                    return true;
            }
        }
    }
}
