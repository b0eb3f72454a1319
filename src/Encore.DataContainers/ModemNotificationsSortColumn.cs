/*
 * Columns modem notifications can be sorted by; DateCreated is the default.
 */
namespace Encore.DataContainers
{
    public enum ModemNotificationsSortColumn
    {
        DateCreated,
        NotificationType,
        Data
    }
}
