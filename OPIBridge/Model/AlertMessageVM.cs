/*
 * View model for an alert banner: a message, an alert type, and a title that falls back to a
 * standard word for the type unless one was set explicitly.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class AlertMessageVM
    {
        /// <summary>
        /// Title of the Alert Message.
        /// </summary>
        public string Title
        {
            get
            {
                // An explicit title wins even when it is an empty string, and only null falls
                // through to the type default; for example, Type Danger with no title set gives
                // "Error!".
                if (_title != null)
                {
                    return _title;
                }
                switch (Type)
                {
                    case AlertMessageType.Success:
                        return "Success!";
                    case AlertMessageType.Warning:
                        return "Warning.";
                    case AlertMessageType.Info:
                        return "Info.";
                    case AlertMessageType.Danger:
                        return "Error!";
                    default:
                        // Any type value other than the four listed gives an empty title.
                        return "";
                }
            }
            set
            {
                _title = value;
            }
        }

        private string _title = null;
        public AlertMessageType Type { get; set; }
        public string Message { get; set; } = null;
    }
}
