/*
 * Maps "ImAddress1" to "ImAddress3" onto ImAddressKeyType members by exact, case-sensitive match
 * in a static method that holds no state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ImAddressKeyType enums
    internal class ImAddressKeyParser
    {
        public ImAddressKeyParser() { }

        public static ImAddressKeyType ParseImAddressKey(string value)
        {
            switch (value)
            {
                // The capitalisation must be "Im", so "IMAddress1" misses and throws. The same
                // holds for a missing or out-of-range digit.
                case "ImAddress1":
                    return ImAddressKeyType.ImAddress1;
                case "ImAddress2":
                    return ImAddressKeyType.ImAddress2;
                case "ImAddress3":
                    return ImAddressKeyType.ImAddress3;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ImAddressKeyType'.", value));
            }
        }
    }
}
