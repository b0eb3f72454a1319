/*
 * A notification in the System category with no members of its own.
 */
namespace Encore.DataContainers.Communications
{
    public class SystemNotification : Notification
    {
        public SystemNotification()
            : base(NotificationCategory.System)
        { }
    }
}
