/*
 * Fields a modem-notification search can match on; None is the default.
 */
namespace Encore.DataContainers
{
    public enum ModemNotificationSearchType
    {
        None,
        NotificationType,
        Data,
        DateCreated
    }
}
