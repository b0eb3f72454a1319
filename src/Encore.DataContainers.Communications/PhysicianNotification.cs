/*
 * A notification in the Physician category with no members of its own.
 */
namespace Encore.DataContainers.Communications
{
    public class PhysicianNotification : Notification
    {
        public PhysicianNotification()
            : base(NotificationCategory.Physician)
        { }
    }
}
