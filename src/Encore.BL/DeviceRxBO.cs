/*
 * Loads a patient's current prescription into Data, resolving the data access from DIContext by
 * name on each call; Data stays at its default until then.
 */
using Encore.BL.Interface.Prescription;
using Encore.DAL.Interface;
using Encore.DataContainers.Prescription;
using Encore.DI;

namespace Encore.BL
{
    public class DeviceRxBO : BusinessLogicObject<DeviceRxData>, IDeviceRxBO
    {
        public void LoadByPatientID(int patientId)
        {
            var deviceRxDataAccess = (IDeviceRxDataAccess)DIContext.GetObject("DeviceRxDataAccess");
            Data = deviceRxDataAccess.GetCurrentPrescription(patientId);
        }
    }
}
