/*
 * Models a fixed list of currencies, each holding a display name, an alphabetic code, a numeric
 * code and a minor-unit count. Construction registers every entry in a shared table keyed by the
 * alphabetic code. The explicit string cast reads that table to return the one shared instance, so
 * currencies can be compared by reference.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class CurrencyCode
    {
        private readonly String name;
        private readonly String value;
        private readonly Int32 numericValue;
        private readonly Int32 minorUnit;

        /// <summary>
        /// Declared before the currency fields: static initializers run top to bottom, and each
        /// constructor below stores into this table, so it must already exist.
        /// </summary>
        private static readonly Dictionary<String, CurrencyCode> instance = new Dictionary<string, CurrencyCode>();

        public static readonly CurrencyCode AustralianDollar = new CurrencyCode("AustralianDollar", "AUD", 36, 2);
        public static readonly CurrencyCode ChineseYuan = new CurrencyCode("ChineseYuan", "CNY", 156, 2);
        public static readonly CurrencyCode CanadianDollar = new CurrencyCode("CanadianDollar", "CAD", 124, 2);
        public static readonly CurrencyCode DeutscheMark = new CurrencyCode("DeutscheMark", "DEM", 276, 2);
        public static readonly CurrencyCode Euro = new CurrencyCode("Euro", "EUR", 978, 2);
        public static readonly CurrencyCode FrenchFranc = new CurrencyCode("FrenchFranc", "FRF", 250, 2);
        public static readonly CurrencyCode HongKongDollar = new CurrencyCode("HongKongDollar", "HKD", 344, 2);
        public static readonly CurrencyCode JapaneseYen = new CurrencyCode("JapaneseYen", "JPY", 392, 2);
        public static readonly CurrencyCode KoreaWon = new CurrencyCode("KoreaWon", "KRW", 410, 2);
        public static readonly CurrencyCode MacauPataca = new CurrencyCode("MacauPataca", "MOP", 446, 2);
        public static readonly CurrencyCode NewTaiwanDollar = new CurrencyCode("NewTaiwanDollar", "TWD", 901, 2);
        public static readonly CurrencyCode NewZealandDollar = new CurrencyCode("NewZealandDollar", "NZD", 554, 2);
        public static readonly CurrencyCode PhilippinePeso = new CurrencyCode("PhilippinePeso", "PHP", 608, 2);
        public static readonly CurrencyCode SingaporeDollar = new CurrencyCode("SingaporeDollar", "SGD", 702, 2);
        public static readonly CurrencyCode ThailandBaht = new CurrencyCode("ThailandBaht", "THB", 764, 2);
        public static readonly CurrencyCode UKPoundSterling = new CurrencyCode("UKPoundSterling", "GBP", 826, 2);
        public static readonly CurrencyCode USDollar = new CurrencyCode("USDollar", "USD", 840, 2);
        public static readonly CurrencyCode MexicanPeso = new CurrencyCode("MexicanPeso", "MXN", 484, 2);

        /// <summary>
        /// A later registration with the same code replaces the earlier one silently, because the
        /// indexer overwrites rather than throws.
        /// </summary>
        private CurrencyCode(String name, String value, Int32 numericValue, Int32 minorUnit)
        {
            this.value = value;
            this.name = name;
            this.numericValue = numericValue;
            this.minorUnit = minorUnit;
            instance[value] = this;
        }

        /// <summary>
        /// Returns the name, e.g. "USDollar" rather than "USD"; read Value where the code is
        /// needed.
        /// </summary>
        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// Keys are the alphabetic codes and case must match: (CurrencyCode)"EUR" returns Euro,
        /// while "eur" or "978" throw InvalidCastException, and a null string makes the dictionary
        /// throw ArgumentNullException.
        /// </summary>
        public static explicit operator CurrencyCode(String str)
        {
            if (instance.TryGetValue(str, out CurrencyCode result)) return result;
            else throw new InvalidCastException();
        }

        public String Name => name;

        public String Value => value;

        public Int32 NumericValue => numericValue;

        public Int32 MinorUnit => minorUnit;
    }
}
