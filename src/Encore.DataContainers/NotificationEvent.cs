using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// The events that generate notifications; NotificationTypesCache knows which types each generates.
    /// </summary>
    [Flags]
    public enum NotificationEvent
    {
        None = 0,
        TherapyDataDownload = 1,
        ModemCall = 2,
        CheckDeactivationResult = 4,
        ModemAdministration = 8,
        CompanyCredits = 16,
        GenerateHealthNotifications = 32
    }
}
