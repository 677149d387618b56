/*
 * Converts a string to ClientExtensionTypeType with an exact, case-sensitive switch inside a
 * stateless static method.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ClientExtensionTypeType enums
    internal class ClientExtensionTypeParser
    {
        public ClientExtensionTypeParser() { }

        public static ClientExtensionTypeType ParseClientExtensionType(string value)
        {
            switch (value)
            {
                case "Default":
                    return ClientExtensionTypeType.Default;
                case "Private":
                    return ClientExtensionTypeType.Private;
                // The label keeps the capital P, so "Marketplace" does not match and throws.
                case "MarketPlace":
                    return ClientExtensionTypeType.MarketPlace;
                default:
                    // Both null and unlisted names end here, with the value quoted in the message.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ClientExtensionTypeType'.", value));
            }
        }
    }
}
