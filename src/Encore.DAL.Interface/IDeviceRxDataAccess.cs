/*
 * Contract for reading a patient's current prescription.
 */
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface
{
    public interface IDeviceRxDataAccess
    {
        DeviceRxData GetCurrentPrescription(int patientId);
    }
}
