/*
 * Defines a base for notification generators that lets callers holding the non-generic
 * INotificationGenerator receive the typed notification through an explicit interface member.
 */
using Encore.DataContainers.Communications;
using Encore.Utilities;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public abstract class AbstractNotificationGenerator<TNotification> :
        INotificationGenerator<TNotification>
        where TNotification : Notification
    {
        public abstract TNotification GenerateNotification();

        /// <summary>
        /// Forwards to the typed abstract method, so subclasses implement only GenerateNotification
        /// returning TNotification.
        /// </summary>
        Notification INotificationGenerator.GenerateNotification()
        {
            return GenerateNotification();
        }
    }
}
