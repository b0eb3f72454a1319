/*
 * Contract for loading an object's data by patient id.
 */
namespace Encore.BL.Interface.Prescription
{
    public interface IDeviceRxBO
    {
        void LoadByPatientID(int patientId);
    }
}
