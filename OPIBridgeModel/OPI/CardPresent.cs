/*
 * Defines a closed set of card-presence kinds, each pairing a display name with a short code.
 * Every instance registers itself by code in a static table, so a code string can be cast back to
 * the one shared instance.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class CardPresent
    {
        private readonly String name;
        private readonly String value;

        /// <summary>
        /// Must stay above the instance fields: static initializers run in text order, and each
        /// constructor writes here.
        /// </summary>
        private static readonly Dictionary<String, CardPresent> instance = new Dictionary<string, CardPresent>();

        public static readonly CardPresent Present = new CardPresent("Present", "1");
        public static readonly CardPresent MOTO = new CardPresent("MOTO", "2");
        public static readonly CardPresent RecurringMOTO = new CardPresent("RecurringMOTO", "3");
        public static readonly CardPresent InstallmentMOTO = new CardPresent("InstallmentMOTO", "4");

        private CardPresent(String name, String value)
        {
            this.value = value;
            this.name = name;
            instance[value] = this;
        }

        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// Looks up by code, so (CardPresent)"2" gives MOTO; unknown codes throw.
        /// </summary>
        public static explicit operator CardPresent(String str)
        {
            if (instance.TryGetValue(str, out CardPresent result)) return result;
            else throw new InvalidCastException();
        }

        public String Name => name;

        public String Value => value;
    }
}
