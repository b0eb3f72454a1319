/*
 * Access levels held for objects and patients; None, value 0, is the default.
 */
namespace Encore.DataContainers
{
    public enum AccessLevelTypes
    {
        None,
        DefaultAccess,
        PrescriptionAccess,
        FullMgmtAccess,
        PrescriptionFull
    }
}
