/*
 * Declares no members; it only marks the types that implement it.
 */
namespace Encore.BL.Interface.Notification
{
    public interface INotifications
    {
    }
}
