using System;

namespace Encore.Utilities
{
    /// <summary>
    /// Use in place of DateTime.MinValue, year 1, which that column type cannot store.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The smallest date SQL Server's datetime holds.
        /// </summary>
        public static readonly DateTime MinSqlDateTime = new DateTime(1753, 1, 1);
    }
}
