/*
 * Rejects a null or empty string with an ArgumentException naming the parameter; whitespace-only
 * strings pass.
 */
using System;

namespace Encore.Validation
{
    public static class ArgumentValidation
    {
        public static void CheckForEmptyString(string argument, string argumentName)
        {
            if (string.IsNullOrEmpty(argument))
                throw new ArgumentException("The argument must not be null or empty", argumentName);
        }
    }
}
