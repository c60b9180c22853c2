/*
 * Converts Serilog levels to and from two string forms: a digit index from "0" (Verbose) to "5"
 * (Fatal), and the level name. Also holds the shared level switch whose minimum level the About
 * page reports.
 */
using Serilog.Core;
using Serilog.Events;

namespace OPIBridge.Util
{
    public static class Logging
    {
        /// <summary>
        /// A static field shared by the whole process; it is null until assigned elsewhere, and
        /// reading its MinimumLevel before then throws.
        /// </summary>
        public static LoggingLevelSwitch LoggingLevelSwitch;

        /// <summary>
        /// A value outside the six named levels yields null.
        /// </summary>
        public static string GetLevelIndex(LogEventLevel level)
        {
            string v = null;
            switch (level)
            {
                case LogEventLevel.Verbose:
                    v = "0";
                    break;
                case LogEventLevel.Debug:
                    v = "1";
                    break;
                case LogEventLevel.Information:
                    v = "2";
                    break;
                case LogEventLevel.Warning:
                    v = "3";
                    break;
                case LogEventLevel.Error:
                    v = "4";
                    break;
                case LogEventLevel.Fatal:
                    v = "5";
                    break;
                default:
                    break;
            }
            return v;
        }

        /// <summary>
        /// Inverse of the method above. Any other string, including "0", null or "9", gives
        /// Verbose, so an unknown index never throws.
        /// </summary>
        public static LogEventLevel GetLevelIndex(string index)
        {
            LogEventLevel v = LogEventLevel.Verbose;
            switch (index)
            {
                case "1":
                    v = LogEventLevel.Debug;
                    break;
                case "2":
                    v = LogEventLevel.Information;
                    break;
                case "3":
                    v = LogEventLevel.Warning;
                    break;
                case "4":
                    v = LogEventLevel.Error;
                    break;
                case "5":
                    v = LogEventLevel.Fatal;
                    break;
                default:
                    break;
            }
            return v;
        }

        /// <summary>
        /// Matches names exactly and case-sensitively: "Warning" gives Warning, but "warning" or an
        /// unknown name falls to Verbose.
        /// </summary>
        public static LogEventLevel GetLevel(string level)
        {
            LogEventLevel v = LogEventLevel.Verbose;
            switch (level)
            {
                case "Debug":
                    v = LogEventLevel.Debug;
                    break;
                case "Information":
                    v = LogEventLevel.Information;
                    break;
                case "Warning":
                    v = LogEventLevel.Warning;
                    break;
                case "Error":
                    v = LogEventLevel.Error;
                    break;
                case "Fatal":
                    v = LogEventLevel.Fatal;
                    break;
                default:
                    break;
            }
            return v;
        }

        /// <summary>
        /// Produces the names GetLevel(string) accepts, so the two round-trip for all six levels;
        /// an undefined enum value yields null.
        /// </summary>
        public static string GetLevel(LogEventLevel level)
        {
            string v = null;
            switch (level)
            {
                case LogEventLevel.Verbose:
                    v = "Verbose";
                    break;
                case LogEventLevel.Debug:
                    v = "Debug";
                    break;
                case LogEventLevel.Information:
                    v = "Information";
                    break;
                case LogEventLevel.Warning:
                    v = "Warning";
                    break;
                case LogEventLevel.Error:
                    v = "Error";
                    break;
                case LogEventLevel.Fatal:
                    v = "Fatal";
                    break;
                default:
                    break;
            }
            return v;
        }
    }
}
