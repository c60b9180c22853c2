/*
 * Extends the EFT client with a lock-time display text, which is empty unless the client is locked
 * and the time is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class EFTClientVM : EFTClient
    {
        [Display(Name = "Locked Time")]
        public string LockedDateTimeDisplay
        {
            get
            {
                return (LockedDateTime != DateTime.MinValue) && Locked ? LockedDateTime.ToString("yyyy-MM-dd hh:mm tt") ?? "" : "";
            }
        }
    }
}
