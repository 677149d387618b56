/*
 * Turns the strings "Everyone" and "SpecificUsers" into ClientExtensionProvidedToType members.
 * Nothing is cached or shared, so the static method needs no setup before a call.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ClientExtensionProvidedToType enums
    internal class ClientExtensionProvidedToParser
    {
        public ClientExtensionProvidedToParser() { }

        public static ClientExtensionProvidedToType ParseClientExtensionProvidedTo(string value)
        {
            switch (value)
            {
                case "Everyone":
                    return ClientExtensionProvidedToType.Everyone;
                case "SpecificUsers":
                    return ClientExtensionProvidedToType.SpecificUsers;
                default:
                    // Unmatched text such as "everyone" throws InvalidOperationException, so
                    // callers must catch that type rather than ArgumentException.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ClientExtensionProvidedToType'.", value));
            }
        }
    }
}
