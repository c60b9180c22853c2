using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Serilog.Events;

using OPIBridge.Util;
using OPIBridge.Model;

namespace OPIBridge.Pages.About
{
    /// <summary>
    /// Razor page for changing the logging level of the running service; the new level applies at
    /// once through Logging.LoggingLevelSwitch and is not written to appsettings.json.
    /// </summary>
    public class EditModel : PageModel
    {
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage { get => AlertMessage != null; }

        /// <summary>
        /// The level name as Logging.GetLevel gives it ("Verbose" to "Fatal").
        /// </summary>
        [BindProperty]
        [Required]
        [Display(Name = "Logging Level")]
        public string LoggingLevel { get; set; }
        public List<SelectListItem> ValueLoggingLevels { get; set; }

        public void OnGet()
        {
            LoggingLevel = Logging.GetLevel(Logging.LoggingLevelSwitch.MinimumLevel);
            SetLoggingLevels();
        }

        public IActionResult OnPost()
        {
            if (!ModelState.IsValid)
            {
                AlertMessage = new AlertMessageVM
                {
                    Type = AlertMessageType.Warning,
                    Message = "Please choose a logging level"
                };
                SetLoggingLevels();
                return Page();
            }

            Logging.LoggingLevelSwitch.MinimumLevel = Logging.GetLevel(LoggingLevel);
            return RedirectToPage("/About");
        }

        #region Private methods

        /// <summary>
        /// One option per Serilog level, text and value both the level name.
        /// </summary>
        private void SetLoggingLevels()
        {
            ValueLoggingLevels = new List<SelectListItem>();
            foreach (LogEventLevel level in Enum.GetValues(typeof(LogEventLevel)))
            {
                var name = Logging.GetLevel(level);
                ValueLoggingLevels.Add(new SelectListItem { Text = name, Value = name });
            }
        }
        #endregion
    }
}
