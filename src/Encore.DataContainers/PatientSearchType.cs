/*
 * Scope of a patient search, all patients or MyPatients; AllPatients is the default.
 */
namespace Encore.DataContainers
{
    public enum PatientSearchType
    {
        AllPatients,
        MyPatients
    }
}
