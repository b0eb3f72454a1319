/*
 * Joins a patient notification generator with the need for patient entity settings, and adds no
 * members of its own.
 */
using Encore.DataContainers.Communications;

namespace Encore.BL.Notifications.NotificationGeneration
{
    public interface IPatientNotificationGenerator :
        INotificationGenerator<PatientNotification>,
        IRequiresPatientEntitySettings
    {
    }
}
