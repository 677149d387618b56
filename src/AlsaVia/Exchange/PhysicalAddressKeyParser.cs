/*
 * Converts "Business", "Home" or "Other" to PhysicalAddressKeyType with a case-sensitive,
 * stateless static switch.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PhysicalAddressKeyType enums
    internal class PhysicalAddressKeyParser
    {
        public PhysicalAddressKeyParser() { }

        public static PhysicalAddressKeyType ParsePhysicalAddressKey(string value)
        {
            // There is no "None" label here, so "None", an empty string or null throws, whereas
            // PhysicalAddressIndexParser accepts "None".
            switch (value)
            {
                case "Business":
                    return PhysicalAddressKeyType.Business;
                case "Home":
                    return PhysicalAddressKeyType.Home;
                case "Other":
                    return PhysicalAddressKeyType.Other;
                default:
                    // The message names the target enum.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PhysicalAddressKeyType'.", value));
            }
        }
    }
}
