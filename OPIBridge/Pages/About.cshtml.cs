/*
 * Gathers read-only diagnostics for the About page on GET: the entry assembly's informational
 * version, the hosting environment's name and root paths, the configured database and log
 * locations, and the current minimum logging level. Its only post handler redirects to the logging
 * edit page.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

using OPIBridge.Util;
using OPIBridge.Model;
using Microsoft.Extensions.Options;

namespace OPIBridge.Pages
{
    public class AboutModel : PageModel
    {
        private readonly AppSettings settings;
        private readonly IWebHostEnvironment hostingEnvironment;
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage { get => AlertMessage != null; }
        public AboutModel(IOptions<AppSettings> settings, IWebHostEnvironment hostingEnvironment)
        {
            this.settings = settings.Value;
            this.hostingEnvironment = hostingEnvironment;
        }

        public void OnGet()
        {
            Title = "About";
            InformationalVersion = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            EnvironmentName = hostingEnvironment.EnvironmentName;
            ContentRootPath = hostingEnvironment.ContentRootPath;
            WebRootPath = hostingEnvironment.WebRootPath;
            DatabaseFilePath = settings.DatabaseFilePath;
            // The string is concatenated with no separator added, so AppDataPath has to end with
            // one for the result to name a folder inside it.
            LogFilePath = settings.AppDataPath + "Logs";
            // Reads the shared switch in Logging, which must already be assigned, and turns its
            // level into a name such as "Information".
            LoggingLevel = Logging.GetLevel(Logging.LoggingLevelSwitch.MinimumLevel);
        }

        public RedirectToPageResult OnPostLoggingEditAsync()
        {
            return RedirectToPage("/About/Edit");
        }

        public string Title { get; set; }

        public string InformationalVersion { get; set; }

        public string EnvironmentName { get; set; }

        public string ContentRootPath { get; set; }

        public string WebRootPath { get; set; }

        public int STAN { get; set; }

        public List<EFTClient> EFTClients { get; set; }

        public string DatabaseFilePath { get; set; }

        public string CardsFilePath { get; set; }

        public string LoggingLevel { get; set; }

        public string LogFilePath { get; set; }

        public string LogFilePathUri { get => new Uri(LogFilePath).AbsoluteUri; }
    }
}
