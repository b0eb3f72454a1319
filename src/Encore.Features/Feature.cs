/*
 * Asks the app-config data access, fetched from the DI container on each call, whether a feature
 * is enabled for a company.
 */
using Encore.DAL.Interface;
using Encore.DI;

namespace Encore.Features
{
    public static class Feature
    {
        public static bool IsEnabled(string featureName, int companyId)
        {
            var appConfigDataAccess = (IAppConfigDataAccess)DIContext.GetObject("AppConfigDataAccess");
            return appConfigDataAccess.IsFeatureEnabled(featureName, companyId);
        }
    }
}
