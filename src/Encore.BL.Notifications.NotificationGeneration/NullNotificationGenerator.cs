/*
 * Generates nothing: GenerateNotification always returns null for the given notification type.
 */
using Encore.DataContainers.Communications;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public class NullNotificationGenerator<TNotification> :
        AbstractNotificationGenerator<TNotification>
            where TNotification : Notification
    {
        public override TNotification GenerateNotification()
        {
            return null;
        }
    }
}
