using System;

namespace ElriBex
{
    /// <summary>
    /// The library's log: each line is written to the console.
    /// </summary>
    public static class SquirrelsCommonLogger
    {
        public enum SquirrelsCommonLoggingLevel
        {
            Verbose,
            Production
        }

        public static void WriteLine(String message)
        {
            WriteLine(message, SquirrelsCommonLoggingLevel.Production);
        }

        public static void WriteLine(String message, SquirrelsCommonLoggingLevel level)
        {
            Console.WriteLine(message);
        }
    }
}
