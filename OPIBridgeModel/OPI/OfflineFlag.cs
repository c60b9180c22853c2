/*
 * Represents a yes/no offline indicator as two shared instances coded "Y" and "N", looked up by
 * code through the explicit string cast.
 */
using System;
using System.Collections.Generic;

namespace OPIBridge.Model.OPI
{
    public sealed class OfflineFlag
    {
        private readonly String name;
        private readonly String value;

        /// <summary>
        /// Must come before Yes and No, as static initializers run in order and both constructors
        /// add to it.
        /// </summary>
        private static readonly Dictionary<String, OfflineFlag> instance = new Dictionary<string, OfflineFlag>();

        public static readonly OfflineFlag Yes = new OfflineFlag("Yes", "Y");
        public static readonly OfflineFlag No = new OfflineFlag("No", "N");

        private OfflineFlag(String name, String value)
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
        /// The lookup is case-sensitive, so "y" throws InvalidCastException.
        /// </summary>
        public static explicit operator OfflineFlag(String str)
        {
            if (instance.TryGetValue(str, out OfflineFlag result)) return result;
            else throw new InvalidCastException();
        }

        public String Name => name;

        public String Value => value;
    }
}
