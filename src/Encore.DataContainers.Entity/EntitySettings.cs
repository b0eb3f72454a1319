/*
 * A list of entity settings searchable by setting definition, matching on the definition's Id
 * rather than object identity, or filterable to the settings whose definition carries any of the
 * given descriptor flags. Lookup by definition gives null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    public class EntitySettings : List<EntitySetting>, IEntitySettings
    {
        public EntitySettings()
        { }

        public EntitySettings(IEnumerable<EntitySetting> settings)
            : base(settings)
        { }

        public EntitySetting GetSettingByDefinition(SettingDefinition definition)
        {
            return GetSettingsByDefinition(definition).FirstOrDefault();
        }

        public IEnumerable<EntitySetting> GetSettingsByDefinition(SettingDefinition definition)
        {
            return this.Where(setting => setting.Definition.Id == definition.Id);
        }

        public EntitySettings GetSettingsWithAnyOfTheseDescriptors(EntitySettingDescriptor descriptors)
        {
            // A setting is kept when its descriptors share at least one bit with the argument, so
            // passing None gives an empty collection.
            return new EntitySettings(this.Where(setting => (setting.Definition.Descriptors & descriptors) != 0));
        }
    }
}
