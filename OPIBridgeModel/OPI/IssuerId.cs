/*
 * Lists card issuers as shared instances, each pairing a name with a two-digit code, all
 * registered by code in a static table. The explicit cast turns a code string back into its
 * instance. The Get helper converts a numeric key, or failing that a name, into one of the codes,
 * defaulting to the Debit code "00".
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class IssuerId
    {
        private readonly String name;
        private readonly String value;

        /// <summary>
        /// Keep above the issuer fields: static initializers run in text order and each constructor
        /// writes into this table.
        /// </summary>
        private static readonly Dictionary<String, IssuerId> instance = new Dictionary<string, IssuerId>();

        public static readonly IssuerId Debit = new IssuerId("Debit", "00");
        public static readonly IssuerId VISA = new IssuerId("VISA", "01");
        public static readonly IssuerId MasterCard = new IssuerId("MasterCard", "02");
        public static readonly IssuerId AmericanExpress = new IssuerId("AmericanExpress", "03");
        public static readonly IssuerId DinersClub = new IssuerId("DinersClub", "04");
        public static readonly IssuerId JCB = new IssuerId("JCB", "05");
        public static readonly IssuerId ChinaUnionPayCredit = new IssuerId("ChinaUnionPayCredit", "06");
        public static readonly IssuerId PrivateLabelCard = new IssuerId("PrivateLabelCard", "07");
        public static readonly IssuerId Others = new IssuerId("Others", "08");
        public static readonly IssuerId ChinaUnionPayDebit = new IssuerId("ChinaUnionPayDebit", "09");
        public static readonly IssuerId DebitSMS = new IssuerId("DebitSMS", "10");
        public static readonly IssuerId BankCard = new IssuerId("BankCard", "11");
        public static readonly IssuerId Discover = new IssuerId("Discover", "12");
        public static readonly IssuerId PayPal = new IssuerId("PayPal", "13");
        public static readonly IssuerId NotUsed14 = new IssuerId("NotUsed14", "14");
        public static readonly IssuerId NotUsed15 = new IssuerId("NotUsed15", "15");
        public static readonly IssuerId UKDM = new IssuerId("UKDM", "16");
        public static readonly IssuerId VISAElectron = new IssuerId("VISAElectron", "17");
        public static readonly IssuerId VISADebit = new IssuerId("VISADebit", "18");
        public static readonly IssuerId Maestro = new IssuerId("Maestro", "19");
        public static readonly IssuerId VPay = new IssuerId("VPay", "20");
        public static readonly IssuerId Alliance = new IssuerId("Alliance", "21");
        public static readonly IssuerId ECChip = new IssuerId("ECChip", "22");
        public static readonly IssuerId GiroCard = new IssuerId("GiroCard", "23");
        public static readonly IssuerId MasterCardDebit = new IssuerId("MasterCardDebit", "24");
        public static readonly IssuerId WeChatPay = new IssuerId("WeChatPay", "25");
        public static readonly IssuerId AliPay = new IssuerId("AliPay", "26");

        private IssuerId(String name, String value)
        {
            this.value = value;
            this.name = name;
            // Registration is keyed by value, so a duplicate code would silently replace the
            // earlier entry.
            instance[value] = this;
        }

        /// <summary>
        /// Returns the name, e.g. "VISA", rather than "01".
        /// </summary>
        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// Lookup is by code: (IssuerId)"05" returns JCB, while "JCB" throws InvalidCastException.
        /// </summary>
        public static explicit operator IssuerId(String str)
        {
            if (instance.TryGetValue(str, out IssuerId result)) return result;
            else throw new InvalidCastException();
        }

        /// <summary>
        /// Numeric keys 1 to 9 and 11 are mapped directly, with 7, 9 and 11 all giving JCB's "05".
        /// The key numbers are not the issuer codes: key 3 gives MasterCard "02" and key 4 gives
        /// VISA "01". Key 10, zero, negatives and any other number fall to the name lookup.
        /// </summary>
        public static string Get(Int32 key, String name)
        {
            switch (key)
            {
                case 1:
                    return IssuerId.Debit.Value;
                case 2:
                    return IssuerId.BankCard.Value;
                case 3:
                    return IssuerId.MasterCard.Value;
                case 4:
                    return IssuerId.VISA.Value;
                case 5:
                    return IssuerId.AmericanExpress.Value;
                case 6:
                    return IssuerId.DinersClub.Value;
                case 8:
                    return IssuerId.PrivateLabelCard.Value;
                case 7:
                case 9:
                case 11:
                    return IssuerId.JCB.Value;
                default:
                    // The name has its spaces removed and is lowercased, then checked against the
                    // table's keys, which are the two-digit codes. For example, the name "1 3"
                    // becomes "13" and returns "13". Null or unmatched names return "00".
                    var found = name?.Replace(" ", "");
                    if (found != null && instance.ContainsKey(found.ToLower()))
                    {
                        return (instance[found.ToLower()]).Value;
                    }
                    else
                    {
                        return IssuerId.Debit.Value;
                    }
            }
        }

        public String Name => name;

        public String Value => value;
    }
}
