/*
 * Maps "None", "Business", "Home" or "Other" to PhysicalAddressIndexType by exact match in a
 * stateless static switch.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PhysicalAddressIndexType enums
    internal class PhysicalAddressIndexParser
    {
        public PhysicalAddressIndexParser() { }

        public static PhysicalAddressIndexType ParsePhysicalAddressIndex(string value)
        {
            switch (value)
            {
                // "None" is accepted here but not by PhysicalAddressKeyParser, which only knows
                // "Business", "Home" and "Other", so the two methods are not interchangeable.
                case "None":
                    return PhysicalAddressIndexType.None;
                case "Business":
                    return PhysicalAddressIndexType.Business;
                case "Home":
                    return PhysicalAddressIndexType.Home;
                case "Other":
                    return PhysicalAddressIndexType.Other;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PhysicalAddressIndexType'.", value));
            }
        }
    }
}
