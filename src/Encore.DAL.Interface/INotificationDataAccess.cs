/*
 * Reads and writes notifications. Patient notifications come wrapped in AccessLevelCarrier and are
 * found by patient or by user name within a category. The paged overloads take a page, a page size
 * and a sort column and direction, and return the page count through an out parameter. Company
 * modem notifications have their own search, filter and sort, and report the total record count.
 * The writes insert one notification or several for a company, acknowledge one by id for a user,
 * delete a list of ids and set a CMS-achieved flag for a patient.
 */
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.SqlServer.Contract;

namespace Encore.DAL.Interface
{
    public interface INotificationDataAccess
    {
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientId, NotificationCategory notificationCategory);
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByPatient(int patientId, NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationsByUser(string username, NotificationCategory notificationCategory, PatientSearchType sType);
        IList<PriorityItem> GetPriorityItemsByUser(string username, NotificationCategory notificationCategory, PatientSearchType patientGroup);
        IList<AccessLevelCarrier<PatientNotification>> GetNotificationCountsByUser(string username, PatientSearchType sType, NotificationCategory notificationCategory, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);
        IList<CompanyNotification> GetModemNotificationsForCompanyByUser(string username, int companyID, int pageNumber, int pageSize, ModemNotificationSearchType searchType, object searchValue, FilterFunction dateSearchOperator, SortOrder sortOrder, ModemNotificationsSortColumn sortColumn, out int totalNumberOfRecords);
        void InsertNotification(Notification notification);
        void InsertNotifications(IEnumerable<Notification> notifications, int companyID);
        void AcknowledgeNotification(string username, int companyId, int id);
        void DeleteNotifications(IList<int> ids);
        void SetCMSAchievedNotificationRequiredFlag(int patientId);
    }
}
