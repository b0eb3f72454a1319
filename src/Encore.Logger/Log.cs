using System;

namespace Encore.Logger
{
    public static class Log
    {
        /// <summary>
        /// Writes the error as one line to standard error.
        /// </summary>
        public static void LogError(string message, System.Exception exception, Type type)
        {
            Console.Error.WriteLine("ERROR {0}: {1}: {2}: {3}", type, message, exception.GetType().Name, exception.Message);
        }
    }
}
