/*
 * Builds the settings in effect for a patient: for each required definition, the stored setting,
 * or else a new one holding the definition's default. The data access is passed to the
 * constructor, and Factory resolves it from DIContext by name.
 */
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DI;

namespace Encore.BL
{
    public class AppConfigFacade : IAppConfigFacade
    {
        public static IAppConfigFacade Factory()
        {
            return new AppConfigFacade((IAppConfigDataAccess)DIContext.GetObject("AppConfigDataAccess"));
        }

        public AppConfigFacade(IAppConfigDataAccess appConfigDataAccess)
        {
            AppConfigDataAccess = appConfigDataAccess;
        }

        /// <summary>
        /// For each required definition, the setting stored for the patient, else one holding the definition's default.
        /// </summary>
        public IEntitySettings GetEntitySettingsInEffectForPatient(IEnumerable<SettingDefinition> requiredSettings, int patientId)
        {
            var storedSettings = AppConfigDataAccess.GetPatientSettings(patientId);
            var settingsInEffect = new EntitySettings();

            // Adds one entry per required definition, in their order: a stored
            // NotificationFlagOximetry of true is kept, while an unstored MinHoursPerDay gives its
            // default of 4.
            foreach (var definition in requiredSettings)
                settingsInEffect.Add(storedSettings.GetSettingByDefinition(definition) ?? new EntitySetting(definition, definition.DefaultValue));

            return settingsInEffect;
        }

        #region Private Properties
        private IAppConfigDataAccess AppConfigDataAccess { get; set; }
        #endregion
    }
}
