namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// Backed by short, so values are stored as 16-bit numbers; only 0 and 1 are defined.
    /// </summary>
    public enum LargeLeakNotificationUnits : short
    {
        // A05: average leak in L/min
        Percent = 0,

        // A09: large leak as a percent of therapy time
        AsLeakRateInLPerMin = 1
    }
}
