using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// Carries an object with the access level the user has to it; compares as the carried object does.
    /// </summary>
    public class AccessLevelCarrier<T> : IComparable<AccessLevelCarrier<T>>
        where T : IComparable<T>
    {
        public AccessLevelCarrier(T carried, AccessLevelTypes accessLevel)
        {
            Carried = carried;
            AccessLevel = accessLevel;
        }

        public T Carried { get; private set; }
        public AccessLevelTypes AccessLevel { get; private set; }

        public int CompareTo(AccessLevelCarrier<T> other)
        {
            return Carried.CompareTo(other.Carried);
        }
    }
}
