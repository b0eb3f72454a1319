/*
 * An entry in a priority list, naming its patient.
 */
using Encore.DataContainers.People;

namespace Encore.DataContainers
{
    public class PriorityItem
    {
        public Patient Patient { get; set; }
    }
}
