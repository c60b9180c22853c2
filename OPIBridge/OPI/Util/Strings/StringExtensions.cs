using System;

namespace OPIBridge.OPI.Util.Strings
{
    // Contains(string, Ignore) didn't work properly, StackExchange has a solution
    // https://stackexchange.github.io/StackExchange.Precompilation/articles/patterns/stringcontains.html
    public static class StringExtensions
    {
        /// <summary>
        /// Overload that compares using the given StringComparison, through IndexOf.
        /// </summary>
        public static bool Contains(this string source, string key, StringComparison option)
        {
            // A null source returns false because null >= 0 is false; a null key makes IndexOf
            // throw.
            return source?.IndexOf(key, option) >= 0;
        }
    }
}
