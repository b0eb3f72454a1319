/*
 * Pairs a definition with a private value that can only be read through GetValue, which converts
 * it with Convert.ChangeType in the invariant culture: a stored byte 10 read as int gives 10, and
 * a value that can't be converted throws.
 */
using System;
using System.Globalization;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    public class EntitySetting
    {
        public EntitySetting(SettingDefinition definition, object value)
        {
            Definition = definition;
            Value = value;
        }

        public SettingDefinition Definition { get; private set; }
        private object Value { get; set; }

        public T GetValue<T>()
        {
            return (T)Convert.ChangeType(Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
