/*
 * Lets a component expose the setting definitions it needs, as an enumerable sequence.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.BL.Notifications.NotificationGeneration
{
	public interface IRequiresPatientEntitySettings
	{
		IEnumerable<SettingDefinition> RequiredSettings { get; }
	}
}
