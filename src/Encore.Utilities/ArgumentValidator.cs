/*
 * Throws ArgumentNullException naming the argument when it is null; a non-nullable value type
 * never fails.
 */
using System;

namespace Encore.Utilities
{
    public static class ArgumentValidator
    {
        public static void CheckForNullReference<T>(T argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }
    }
}
