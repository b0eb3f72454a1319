/*
 * Pairs a text payload with the NotificationEvent flags recorded as its reasons.
 */
namespace Encore.DataContainers
{
    public class NotificationData
    {
        public NotificationEvent NotificationReasons { get; set; }
        public string Data { get; set; }
    }
}
