/*
 * Contract for a patient's compliance summary and whether oximetry data is available.
 */
using Encore.DataContainers;

namespace Encore.BL
{
    public interface IPatientTherapyDataFacade
    {
        PatientCompliance GetPatientCompliance(int patientId);
        bool IsOximetryDataAvailable(int patientId);
    }
}
