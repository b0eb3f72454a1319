using System;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// What a setting is for; a setting definition has any number of these.
    /// </summary>
    [Flags]
    public enum EntitySettingDescriptor
    {
        None = 0,
        HealthNotifications = 1,
        Alert = 2,
        HealthNotificationThreshold = 4,
        HealthNotificationTrending = 8
    }
}
