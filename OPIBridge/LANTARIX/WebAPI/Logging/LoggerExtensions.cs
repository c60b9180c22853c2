using Microsoft.Extensions.Logging;
using System;

namespace LANTARIX.WebAPI.Logging
{
    /// <summary>
    /// Logs an entry that the given action fills; the entry is only built when the level is on.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void InfoEx(this ILogger log, Action<LogEntry> fill) => Write(log, LogLevel.Information, fill);

        public static void DebugEx(this ILogger log, Action<LogEntry> fill) => Write(log, LogLevel.Debug, fill);

        public static void ErrorEx(this ILogger log, Action<LogEntry> fill) => Write(log, LogLevel.Error, fill);

        private static void Write(ILogger log, LogLevel level, Action<LogEntry> fill)
        {
            if (!log.IsEnabled(level))
                return;
            var entry = new LogEntry();
            fill(entry);
            log.Log(level, entry.EventId, entry.Message, entry.Args);
        }
    }
}
