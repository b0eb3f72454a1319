/*
 * Gives one setting by its definition, or the settings that have any of the given descriptor
 * flags.
 */
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    public interface IEntitySettings
    {
        EntitySetting GetSettingByDefinition(SettingDefinition definition);
        EntitySettings GetSettingsWithAnyOfTheseDescriptors(EntitySettingDescriptor descriptors);
    }
}
