/*
 * A notification in the Company category for one company id; the constructor fixes the category
 * and sets the type and reason.
 */
namespace Encore.DataContainers.Communications
{
    public class CompanyNotification : Notification
    {
        public CompanyNotification(int companyId, NotificationType type, NotificationEvent reason)
            : base(NotificationCategory.Company)
        {
            CompanyId = companyId;
            Type = type;
            Reason = reason;
        }

        public int CompanyId { get; set; }
    }
}
