/*
 * Holds the bridge settings read from settings.json; Urls and Environment are required by
 * validation, and the certificate fields are used only for https URLs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace OPIBridge
{
    public class Settings
    {
        [Required]
        public string Urls { get; set; } = "http://[::]:5042";

        public string CertificateFileName { get; set; }
        public string CertificatePassword { get; set; }

        [Required]
        public string Environment { get; set; } = "production";
    }
}
