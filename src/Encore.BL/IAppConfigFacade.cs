/*
 * Contract for a patient's settings in effect for a given list of setting definitions.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.BL
{
    public interface IAppConfigFacade
    {
        IEntitySettings GetEntitySettingsInEffectForPatient(IEnumerable<SettingDefinition> requiredSettings, int patientId);
    }
}
