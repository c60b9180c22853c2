/*
 * Enumerates card entry methods as shared instances that pair a name with a two-digit code,
 * registered by code in a static table for the explicit string cast. A separate Get helper turns a
 * one-letter source code into one of these codes, returning the code string rather than an
 * instance.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class EntryMode
    {
        private readonly String name;
        private readonly String value;

        /// <summary>
        /// Must precede the instance fields, since static initializers run in text order and every
        /// constructor adds itself here.
        /// </summary>
        private static readonly Dictionary<String, EntryMode> instance = new Dictionary<string, EntryMode>();

        public static readonly EntryMode EMVFallback = new EntryMode("EMVFallback", "10");
        public static readonly EntryMode ProximityMagneticStripeSignVerify = new EntryMode("ProximityMagneticStripeSignVerify", "11");
        public static readonly EntryMode ProximityMagneticStripeNoCVM = new EntryMode("ProximityMagneticStripeNoCVM", "12");
        public static readonly EntryMode ProximityICCSignVerify = new EntryMode("ProximityICCSignVerify", "13");
        public static readonly EntryMode ProximityICCPINVerify = new EntryMode("ProximityICCPINVerify", "14");
        public static readonly EntryMode ProximityICCCustDeviceVerify = new EntryMode("ProximityICCCustDeviceVerify", "15");
        public static readonly EntryMode ProximityICCNoCVM = new EntryMode("ProximityICCNoCVM", "16");
        public static readonly EntryMode SwipeNoPINSignVerify = new EntryMode("SwipeNoPINSignVerify", "17");
        public static readonly EntryMode SwipeWithPIN = new EntryMode("SwipeWithPIN", "18");
        public static readonly EntryMode SwipeNoCVM = new EntryMode("SwipeNoCVM", "19");
        public static readonly EntryMode ManualEntrySignVerify = new EntryMode("ManualEntrySignVerify", "20");
        public static readonly EntryMode ManualEntryNoCVM = new EntryMode("ManualEntryNoCVM", "21");
        public static readonly EntryMode EMVSignVerify = new EntryMode("EMVSignVerify", "22");
        public static readonly EntryMode EMVPINVerify = new EntryMode("EMVPINVerify", "23");
        public static readonly EntryMode EMVPINSignVerify = new EntryMode("EMVPINSignVerify", "24");
        public static readonly EntryMode ICCNoCVM = new EntryMode("ICCNoCVM", "25");
        public static readonly EntryMode EWalletPayment = new EntryMode("EWalletPayment", "26");

        private EntryMode(String name, String value)
        {
            this.value = value;
            this.name = name;
            // A repeated code would overwrite the earlier entry without error.
            instance[value] = this;
        }

        /// <summary>
        /// Gives the name, not the two-digit code; callers that send the code read Value.
        /// </summary>
        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// Matches codes only, with case as given: (EntryMode)"18" yields SwipeWithPIN, while the
        /// name "SwipeWithPIN" throws InvalidCastException.
        /// </summary>
        public static explicit operator EntryMode(String str)
        {
            if (instance.TryGetValue(str, out EntryMode result)) return result;
            else throw new InvalidCastException();
        }

        /// <summary>
        /// Maps 'S' to "17", 'K' to "20" and 'C' to "25". 'E', '0' and every other character,
        /// lowercase letters included, give "10", so this never throws and never returns null.
        /// </summary>
        public static string Get(char key)
        {
            switch (key)
            {
                case 'S': return EntryMode.SwipeNoPINSignVerify.Value;
                case 'K': return EntryMode.ManualEntrySignVerify.Value;
                case 'E': return EntryMode.EMVFallback.Value;
                case 'C': return EntryMode.ICCNoCVM.Value;
                case '0': return EntryMode.EMVFallback.Value;
                default:
                    return EntryMode.EMVFallback.Value;
            }
        }

        public String Name => name;

        public String Value => value;
    }
}
