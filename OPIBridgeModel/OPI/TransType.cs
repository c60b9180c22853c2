/*
 * Maps transaction kinds to two-digit string codes as a fixed set of shared instances, each built
 * once when the class is first initialized. Every constructor call records its instance in a
 * static lookup keyed by its code. The explicit string cast uses that lookup to turn a received
 * code back into the same object. Value gives the code to send, and ToString gives the readable
 * name.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class TransType
    {
        /// <summary>
        /// This must stay declared above the instances, because static initializers run in textual
        /// order and the constructors would otherwise write into a null dictionary. It is keyed by
        /// code, not by name.
        /// </summary>
        private static readonly Dictionary<string, TransType> instance =
            new Dictionary<string, TransType>();

        /// <summary>
        /// Each of these initializers registers its instance in the lookup as a side effect of
        /// construction.
        /// </summary>
        public static readonly TransType PreAuthorization = new TransType("PreAuthorization", "05");
        public static readonly TransType ManualAuthorization = new TransType("ManualAuthorization", "37");
        public static readonly TransType TopupAuthorization = new TransType("TopupAuthorization", "06");
        public static readonly TransType AuthorizationRelease = new TransType("AuthorizationRelease", "16");
        public static readonly TransType Purchase = new TransType("Purchase", "01");
        public static readonly TransType SaleAndCash = new TransType("SaleAndCash", "02");
        public static readonly TransType SalesCompletion = new TransType("SalesCompletion", "07");
        public static readonly TransType SalesAdjustment = new TransType("SalesAdjustment", "12");
        public static readonly TransType Refund = new TransType("Refund", "03");
        public static readonly TransType Void = new TransType("Void", "08");
        public static readonly TransType VoidOfRefund = new TransType("VoidOfRefund", "39");
        public static readonly TransType Reversal = new TransType("Reversal", "04");
        public static readonly TransType TransactionInquiry = new TransType("TransactionInquiry", "20");
        public static readonly TransType BalanceInquiry = new TransType("BalanceInquiry", "27");
        public static readonly TransType Settlement = new TransType("Settlement", "10");
        public static readonly TransType UpdateTokenBulk = new TransType("UpdateTokenBulk", "42");
        public static readonly TransType IsOnline = new TransType("IsOnline", "41");
        public static readonly TransType QuickChipInit = new TransType("QuickChipInit", "44");
        /// <summary>
        /// QuickChipInit and QuickChipSale share code 44. QuickChipSale is constructed later, so it
        /// replaces the earlier entry and casting "44" returns QuickChipSale.
        /// </summary>
        public static readonly TransType QuickChipSale = new TransType("QuickChipSale", "44");
        public static readonly TransType QuickChipCancel = new TransType("QuickChipCancel", "46");
        public static readonly TransType GiftSVCActivateIssue = new TransType("GiftSVCActivateIssue", "29");
        public static readonly TransType GiftSVCRedeem = new TransType("GiftSVCRedeem", "30");
        public static readonly TransType GiftSVCVoid = new TransType("GiftSVCVoid", "31");
        public static readonly TransType GiftSVCReload = new TransType("GiftSVCReload", "28");
        public static readonly TransType GiftSVCCashOut = new TransType("GiftSVCCashOut", "32");
        public static readonly TransType LineItemAdvice = new TransType("LineItemAdvice", "43");
        public static readonly TransType CheckAuthorization = new TransType("CheckAuthorization", "51");
        public static readonly TransType VoidCheckAuthorization = new TransType("VoidCheckAuthorization", "52");
        public static readonly TransType GetToken = new TransType("GetToken", "23");
        public static readonly TransType GetTokenBulk = new TransType("GetTokenBulk", "25");
        public static readonly TransType GetPANBulk = new TransType("GetPANBulk", "26");

        public static readonly TransType SaleEnd = new TransType("SaleEnd", "45");
        public static readonly TransType ReadNonPCICard = new TransType("ReadNonPCICard", "50");

        public static readonly TransType CancelCurrent = new TransType("CancelCurrent", "53");

        // UI services
        public static readonly TransType GetCustomerVerification = new TransType("GetCustomerVerification", "60");
        public static readonly TransType GetSignature = new TransType("GetSignature", "61");
        public static readonly TransType GetNumericField = new TransType("GetNumericField", "62");
        public static readonly TransType GetAlphaNumericField = new TransType("GetAlphaNumericField", "63");
        public static readonly TransType GetDateField = new TransType("GetDateField", "64");
        public static readonly TransType GetButtonSelection = new TransType("GetButtonSelection", "65");
        public static readonly TransType GetRadioButton = new TransType("GetRadioButton", "66");
        public static readonly TransType DisplayMessage = new TransType("DisplayMessage", "67");
        public static readonly TransType DisplayQRCode = new TransType("DisplayQRCode", "68");
        public static readonly TransType CancelQRCode = new TransType("CancelQRCode", "69");


        // name and value.
        private readonly string name;
        private readonly string value;

        /// <summary>
        /// The constructor is private, so no instances exist beyond the static fields. The indexer
        /// assignment replaces any earlier instance with the same code instead of throwing as Add
        /// would.
        /// </summary>
        private TransType(string name, string value)
        {
            this.value = value;
            this.name = name;
            instance[value] = this;
        }

        /// <summary>
        /// This returns the readable name, not the code, so use Value where the code is needed.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The cast looks up by code: (TransType)"01" yields Purchase. An unlisted code such as
        /// "99" throws InvalidCastException, and a null string makes the dictionary lookup throw
        /// ArgumentNullException. Names such as "Purchase" are not accepted here.
        /// </summary>
        public static explicit operator TransType(string str)
        {
            if (instance.TryGetValue(str, out TransType ret))
                return ret;
            else
                throw new InvalidCastException();
        }

        public string Name => name;
        /// <summary>
        /// This is the code string, the same key the explicit cast accepts.
        /// </summary>
        public string Value => value;
    }
}
