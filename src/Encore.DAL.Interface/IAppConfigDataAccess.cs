using Encore.DataContainers.Entity;

namespace Encore.DAL.Interface
{
    public interface IAppConfigDataAccess
    {
        /// <summary>The settings stored for the patient.</summary>
        IEntitySettings GetPatientSettings(int patientId);
        bool IsFeatureEnabled(string featureName, int companyId);
    }
}
