using Microsoft.Extensions.Logging;

namespace LANTARIX.WebAPI.Logging
{
    /// <summary>
    /// One log entry: its event id, message template and the template's arguments.
    /// </summary>
    public class LogEntry
    {
        public EventId EventId { get; private set; }
        public string Message { get; private set; }
        public object[] Args { get; private set; }

        public void Set(string message, params object[] args)
        {
            Message = message;
            Args = args;
        }

        public void Set(int eventId, string message, params object[] args)
        {
            EventId = new EventId(eventId);
            Set(message, args);
        }
    }
}
