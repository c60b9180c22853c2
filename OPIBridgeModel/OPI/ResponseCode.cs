/*
 * Defines a closed set of response codes, each a static instance with a short code, a display text
 * and a success flag. Every constructor call records the new instance in a shared dictionary keyed
 * by its code, and the explicit string cast searches that dictionary. A second table translates
 * codes reported by the terminal into these instances. Get combines that table with a success flag
 * and the terminal's own text to produce the code and text pair returned to callers.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    /// <summary>
    /// Acts like an enumeration that carries data. Equality is not overridden, so instances compare
    /// by reference, and two instances with the same text, such as the several NOT DEFINED entries,
    /// stay distinct.
    /// </summary>
    public sealed class ResponseCode
    {
        /// <summary>
        /// Static fields initialize in textual order, so this dictionary must stay above the
        /// instances below, because each constructor writes into it and it would still be null if
        /// it were declared later. For the same reason the mapping table comes after the instances
        /// it references; moved above them, its entries would be null.
        /// </summary>
        private static readonly Dictionary<string, ResponseCode> instance = new Dictionary<string, ResponseCode>();

        /// <summary>
        /// Codes 00 through 69 follow in sequence, then 75, 82, 90 to 99 and the P-prefixed codes.
        /// The success flag is true only for 00, 08, 10, 11 and 16.
        /// </summary>
        public static readonly ResponseCode RC00Approved = new ResponseCode("00", "TRANSACTION APPROVED", true);
        public static readonly ResponseCode RC01ReferToIssuer = new ResponseCode("01", "REFER TO ISSUER", false);
        public static readonly ResponseCode RC02ReferToIssuerSpecial = new ResponseCode("02", "REFER TO ISSUER", false);
        public static readonly ResponseCode RC03NoMerchant = new ResponseCode("03", "NO MERCHANT", false);
        public static readonly ResponseCode RC04PickUpCard = new ResponseCode("04", "PICK UP CARD", false);
        public static readonly ResponseCode RC05DoNotHonor = new ResponseCode("05", "DO NOT HONOR", false);
        public static readonly ResponseCode RC06Error = new ResponseCode("06", "ERROR", false);
        public static readonly ResponseCode RC07PickUpCard = new ResponseCode("07", "PICK UP CARD", false);
        public static readonly ResponseCode RC08HonerWithIdentification = new ResponseCode("08", "HONOR WITH IDENTIFICATION", true);
        public static readonly ResponseCode RC09RequestInProgress = new ResponseCode("09", "REQUEST IN PROGRESS", false);
        public static readonly ResponseCode RC10ApprovedForPartialAmount = new ResponseCode("10", "APPROVED FOR PARTIAL AMOUNT", true);
        public static readonly ResponseCode RC11ApprovedVIP = new ResponseCode("11", "APPROVED VIP", true);
        public static readonly ResponseCode RC12InvalidTransaction = new ResponseCode("12", "INVALID TRANSACTION", false);
        public static readonly ResponseCode RC13InvalidAmount = new ResponseCode("13", "INVALID AMOUNT", false);
        public static readonly ResponseCode RC14InvalidCardNumber = new ResponseCode("14", "INVALID CARD NUMBER", false);
        public static readonly ResponseCode RC15NoIssuer = new ResponseCode("15", "NO ISSUER", false);
        public static readonly ResponseCode RC16ApprovedUpdateTrack3 = new ResponseCode("16", "APPROVED UPDATE TRACK3", true);
        public static readonly ResponseCode RC17DeviceNotRegistered = new ResponseCode("17", "DEVICE NOT REGISTERED", false);
        public static readonly ResponseCode RC18UserNotFound = new ResponseCode("18", "USER NOT FOUND", false);
        public static readonly ResponseCode RC19ReenterLastTransaction = new ResponseCode("19", "RE ENTER LAST TRANSACTION", false);
        public static readonly ResponseCode RC20NotDefined = new ResponseCode("20", "NOT DEFINED", false);
        public static readonly ResponseCode RC21NoActionTaken = new ResponseCode("21", "NO ACTION TAKEN", false);
        public static readonly ResponseCode RC22SuspectedMalfunction = new ResponseCode("22", "SUSPECTED MALFUNCTION", false);
        public static readonly ResponseCode RC23UnacceptableTransactionFee = new ResponseCode("23", "UNACCEPTABLE TRANSACTION FEE", false);
        public static readonly ResponseCode RC24NoOPenCheckOnThisTable = new ResponseCode("24", "NO OPEN CHECK ON THIS TABLE", false);
        public static readonly ResponseCode RC25UnableToLocateRecordOnThisFile = new ResponseCode("25", "UNABLE TO LOCATE RECORD ON THIS FILE", false);
        public static readonly ResponseCode RC26CheckIsOpened = new ResponseCode("26", "CHECK IS OPENED", false);
        public static readonly ResponseCode RC27UserNotLoginYet = new ResponseCode("27", "USER NOT LOGIN YET", false);
        public static readonly ResponseCode RC28AlreadyPaid = new ResponseCode("28", "ALREADY PAID", false);
        public static readonly ResponseCode RC29NoPrivilegeToPerformRefund = new ResponseCode("29", "NO PRIVILEGE TO PERFORM REFUND", false);
        public static readonly ResponseCode RC30FormatError = new ResponseCode("30", "FORMAT ERROR", false);
        public static readonly ResponseCode RC31BankNotSupportedBySwitch = new ResponseCode("31", "BANK NOT SUPPORTED BY SWITCH", false);
        public static readonly ResponseCode RC32NotDefined = new ResponseCode("32", "NOT DEFINED", false);
        public static readonly ResponseCode RC33ExpiredCard = new ResponseCode("33", "EXPIRED CARD", false);
        public static readonly ResponseCode RC34SuspectedFraudRetainCard = new ResponseCode("34", "SUSPECTED FRAUD RETAIN CARD", false);
        public static readonly ResponseCode RC35ContactAcquirerRetainCard = new ResponseCode("35", "CONTACT ACQUIRER RETAIN CARD", false);
        public static readonly ResponseCode RC36RestrictedCardRetainCard = new ResponseCode("36", "RESTRICTED CARD RETAIN CARD", false);
        public static readonly ResponseCode RC37ContactAcquirerSecurityRetainCard = new ResponseCode("37", "CONTACT ACQUIRER SECURITY RETAIN CARD", false);
        public static readonly ResponseCode RC38PINTriesExceeded = new ResponseCode("38", "PIN TRIES EXCEEDED", false);
        public static readonly ResponseCode RC39NoCreditAccount = new ResponseCode("39", "NO CREDIT ACCOUNT", false);
        public static readonly ResponseCode RC40FunctionNotSupported = new ResponseCode("40", "FUNCTION NOT SUPPORTED", false);
        public static readonly ResponseCode RC41LostCard = new ResponseCode("41", "LOST CARD", false);
        public static readonly ResponseCode RC42NoUniversalAccount = new ResponseCode("42", "NO UNIVERSAL ACCOUNT", false);
        public static readonly ResponseCode RC43StolenCard = new ResponseCode("43", "STOLEN CARD", false);
        public static readonly ResponseCode RC44NoInvestmentAccount = new ResponseCode("44", "NO INVESTMENT ACCOUNT", false);
        public static readonly ResponseCode RC45PostingFailure = new ResponseCode("45", "POSTING FAILURE", false);
        public static readonly ResponseCode RC46NotDefined = new ResponseCode("46", "NOT DEFINED", false);
        public static readonly ResponseCode RC47NotDefined = new ResponseCode("47", "NOT DEFINED", false);
        public static readonly ResponseCode RC48NotDefined = new ResponseCode("48", "NOT DEFINED", false);
        public static readonly ResponseCode RC49NotDefined = new ResponseCode("49", "NOT DEFINED", false);
        public static readonly ResponseCode RC50NotDefined = new ResponseCode("50", "NOT DEFINED", false);
        public static readonly ResponseCode RC51InsufficientFunds = new ResponseCode("51", "INSUFFICIENT FUNDS", false);
        public static readonly ResponseCode RC52NoCheckAccount = new ResponseCode("52", "NO CHECK ACCOUNT", false);
        public static readonly ResponseCode RC53NoSavingAccount = new ResponseCode("53", "NO SAVINGS ACCOUNT", false);
        public static readonly ResponseCode RC54ExpiredCard = new ResponseCode("54", "EXPIRED CARD", false);
        public static readonly ResponseCode RC55IncorrectPIN = new ResponseCode("55", "INCORRECT PIN", false);
        public static readonly ResponseCode RC56NoCardRecord = new ResponseCode("56", "NO CARD RECORD", false);
        public static readonly ResponseCode RC57FuncNotPermittedToCardHolder = new ResponseCode("57", "FUNC NOT PERMITTED TO CARDHOLDER", false);
        public static readonly ResponseCode RC58FuncNotPermittedToTerminal = new ResponseCode("58", "FUNC NOT PERMITTED TO TERMINAL", false);
        public static readonly ResponseCode RC59SuspectedFraud = new ResponseCode("59", "SUSPECTED FRAUD", false);
        public static readonly ResponseCode RC60AcceptorContactAcquirer = new ResponseCode("60", "ACCEPTOR CONTACT ACQUIRER", false);
        public static readonly ResponseCode RC61ExceedsWithdrawelLimit = new ResponseCode("61", "EXCEEDS WITHDRAWEL LIMIT", false);
        public static readonly ResponseCode RC62RestrictedCard = new ResponseCode("62", "RESTRICTED CARD", false);
        public static readonly ResponseCode RC63SecurityViolation = new ResponseCode("63", "SECURITY VIOLATION", false);
        public static readonly ResponseCode RC64OriginalAmountIncorrect = new ResponseCode("64", "ORIGINAL AMOUNT INCORRECT", false);
        public static readonly ResponseCode RC65NotDefined = new ResponseCode("65", "NOT DEFINED", false);
        public static readonly ResponseCode RC66AcceptorContactAcquirerSecurity = new ResponseCode("66", "ACCEPTOR CONTACT ACQUIRER SECURITY", false);
        public static readonly ResponseCode RC67CaptureCard = new ResponseCode("67", "CAPTURE CARD", false);
        public static readonly ResponseCode RC68NotDefined = new ResponseCode("68", "NOT DEFINED", false);
        public static readonly ResponseCode RC69NotDefined = new ResponseCode("69", "NOT DEFINED", false);
        public static readonly ResponseCode RC75PINTriesExceeded = new ResponseCode("75", "PIN TRIES EXCEEDED", false);
        public static readonly ResponseCode RC82CVVValidationError = new ResponseCode("82", "CVV VALIDATION ERROR", false);
        public static readonly ResponseCode RC90CutoffInProgress = new ResponseCode("90", "CUTOFF IN PROGRESS", false);
        /// <summary>
        /// Two instances share code 91. The constructor uses the indexer rather than Add, so no
        /// exception is raised; the later HOST OR SWITCH UNAVAILABLE instance overwrites this
        /// entry, and a cast from "91" returns that one. This instance is reachable only through
        /// its field.
        /// </summary>
        public static readonly ResponseCode RC91CardIssuerUnavailable = new ResponseCode("91", "CARD ISSUER UNAVAILABLE", false);
        public static readonly ResponseCode RC91HostOrSwitchUnavailable = new ResponseCode("91", "HOST OR SWITCH UNAVAILABLE", false);
        public static readonly ResponseCode RC92UnableToRouteTransaction = new ResponseCode("92", "UNABLE TO ROUTE TRANSACTION", false);
        public static readonly ResponseCode RC93CannotComplete = new ResponseCode("93", "CANNOT COMPLETE", false);
        public static readonly ResponseCode RC94DuplicateTransaction = new ResponseCode("94", "DUPLICATE TRANSACTION", false);
        public static readonly ResponseCode RC95NotDefined = new ResponseCode("95", "NOT DEFINED", false);
        public static readonly ResponseCode RC96SystemError = new ResponseCode("96", "SYSTEM ERROR", false);
        public static readonly ResponseCode RC97NotDefined = new ResponseCode("97", "NOT DEFINED", false);
        public static readonly ResponseCode RC98NotDefined = new ResponseCode("98", "NOT DEFINED", false);
        public static readonly ResponseCode RC99NotDefined = new ResponseCode("99", "NOT DEFINED", false);
        public static readonly ResponseCode RCP2ReadCardError = new ResponseCode("P2", "READ CARD ERROR", false);
        public static readonly ResponseCode RCP3UserCancel = new ResponseCode("P3", "USER CANCEL", false);
        public static readonly ResponseCode RCP5UserResponseTimedOut = new ResponseCode("P5", "USER RESPONSE TIMED OUT", false);
        /// <summary>
        /// Get falls back to PT for each failed result whose terminal code is not in the mapping
        /// table, but it returns text built per call instead of this instance's text. The mapping
        /// table that follows is keyed by terminal codes: some, like "00" and "08", match declared
        /// codes, while others, like "S8" or the three-character "X0J", exist only there.
        /// </summary>
        public static readonly ResponseCode RCPTTerminalDefined = new ResponseCode("PT", "TERMINAL DEFINED RESPONSE CODE", false);
        
        // OPI Response Code mappings
        private static Dictionary<string, ResponseCode> responseMappings = new Dictionary<string, ResponseCode> {
            { "00", RC00Approved },
            { "08", RC00Approved },
            { "PF", RC17DeviceNotRegistered },
            { "BB", RC09RequestInProgress },
            { "BY", RC09RequestInProgress },
            { "PB", RC09RequestInProgress },
            { "XG", RC40FunctionNotSupported },
            { "XF", RC13InvalidAmount },
            { "X0J", RCP5UserResponseTimedOut },
            { "X2", RC96SystemError },
            { "S8", RC91HostOrSwitchUnavailable },
            { "TM", RCP3UserCancel },
            { "TI", RCP5UserResponseTimedOut },
            { "TX", RC92UnableToRouteTransaction },
            { "TY", RCP2ReadCardError },
            { "Z0", RC92UnableToRouteTransaction },
            { "Z5", RC22SuspectedMalfunction }
        };

        /// <summary>
        /// Set once by the constructor and exposed only through read-only properties, so an
        /// instance never changes after the type initializes.
        /// </summary>
        private readonly string text;
        private readonly string code;
        private readonly bool success;

        /// <summary>
        /// The constructor is private, so the static fields are the only instances. Registration is
        /// a side effect: creating an instance whose code already exists replaces the earlier
        /// dictionary entry.
        /// </summary>
        ResponseCode(string code, string text, bool success)
        {
            this.code = code;
            this.text = text;
            this.success = success;
            instance[code] = this;
        }

        /// <summary>
        /// Yields the display text, not the code. For example, RC05DoNotHonor prints as "DO NOT
        /// HONOR", so callers that need "05" must read Code.
        /// </summary>
        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Searches the registry of declared codes, not the terminal mapping table. So
        /// (ResponseCode)"05" returns RC05DoNotHonor, while "S8" throws InvalidCastException even
        /// though Get translates it. Matching is exact and case-sensitive, and a null string makes
        /// the dictionary lookup throw ArgumentNullException.
        /// </summary>
        public static explicit operator ResponseCode(string str)
        {
            if (instance.TryGetValue(str, out ResponseCode result))
                return result;
            else
                throw new InvalidCastException();
        }

        /// <summary>
        /// Returns (code, text). A true success flag always yields ("00", "TRANSACTION APPROVED")
        /// whatever responseCode holds. Otherwise the result is the mapped code if one exists, or
        /// PT with text taken from the terminal, led by the code when the text lacks it. For
        /// example, ("S8", ...) becomes ("91", "HOST OR SWITCH UNAVAILABLE").
        /// </summary>
        public static (string, string) Get(bool success, string responseCode, string responseText)
        {
            // The flag overrides everything, so on success both strings are ignored and may be
            // null. On failure responseCode must not be null, because ContainsKey throws on a null
            // key. Failure examples: ("TM", any text) gives ("P3", "USER CANCEL"); ("08", any
            // text) gives the approved pair because the table points it at RC00Approved; ("Q1",
            // "DECLINED") gives ("PT", "Q1 - DECLINED"); ("Q1", "Q1 DECLINED") keeps the text
            // unchanged; and an empty or null text is returned as is with PT.
            if (success)
                return (RC00Approved.Code, RC00Approved.Text);
            else if (responseMappings.ContainsKey(responseCode))
                return (responseMappings[responseCode].Code, responseMappings[responseCode].Text);
            else if (responseText?.Length > 0 && !responseText.Contains(responseCode))
                return (RCPTTerminalDefined.Code, responseCode + " - " + responseText);
            else
                return (RCPTTerminalDefined.Code, responseText);
        }

        /// <summary>
        /// Code, Text and Success are getters only, so callers cannot alter the shared static
        /// instances.
        /// </summary>
        public string Code
        {
            get => code;
        }
        public string Text
        {
            get => text;
        }
        /// <summary>
        /// Get does not read this flag from a mapped entry; it relies on its own boolean argument
        /// instead.
        /// </summary>
        public bool Success
        {
            get => success;
        }
    }
}
