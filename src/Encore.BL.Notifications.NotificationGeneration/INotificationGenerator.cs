/*
 * Two contracts for producing a single notification; the generic one narrows the result to a
 * specific Notification subtype.
 */
using Encore.DataContainers.Communications;

namespace Encore.BL.Notifications.NotificationGeneration
{
	public interface INotificationGenerator
	{
		Notification GenerateNotification();
	}

	public interface INotificationGenerator<TNotification> : INotificationGenerator
		where TNotification : Notification
	{
		/// <summary>
		/// This hides the base method, so an implementer must also satisfy the untyped
		/// GenerateNotification, possibly explicitly.
		/// </summary>
		new TNotification GenerateNotification();
	}
}
