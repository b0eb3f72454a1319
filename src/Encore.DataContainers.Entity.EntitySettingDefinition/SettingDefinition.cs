/*
 * Describes one setting: its id, its descriptor bits and a default value, all fixed at
 * construction.
 */
namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    public class SettingDefinition
    {
        public SettingDefinition(EntitySettingDefinitionId id, EntitySettingDescriptor descriptors, object defaultValue)
        {
            Id = id;
            Descriptors = descriptors;
            DefaultValue = defaultValue;
        }

        public EntitySettingDefinitionId Id { get; private set; }
        public EntitySettingDescriptor Descriptors { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// True only when every requested bit is set: a ThresholdFlag definition matches
        /// HealthNotifications, and a request for None always matches.
        /// </summary>
        public bool HasDescriptors(EntitySettingDescriptor descriptors)
        {
            return (Descriptors & descriptors) == descriptors;
        }
    }
}
