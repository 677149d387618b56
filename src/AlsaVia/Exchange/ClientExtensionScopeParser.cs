/*
 * Maps a string onto one of the ClientExtensionScopeType members by exact label. "None" and
 * "Default" are ordinary labels here and are not used as fallbacks for unknown input.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ClientExtensionScopeType enums
    internal class ClientExtensionScopeParser
    {
        public ClientExtensionScopeParser() { }

        public static ClientExtensionScopeType ParseClientExtensionScope(string value)
        {
            // Example: "Organization" returns Organization, while "organization" or an empty
            // string skips every case and throws.
            switch (value)
            {
                case "None":
                    return ClientExtensionScopeType.None;
                case "User":
                    return ClientExtensionScopeType.User;
                case "Organization":
                    return ClientExtensionScopeType.Organization;
                case "Default":
                    return ClientExtensionScopeType.Default;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ClientExtensionScopeType'.", value));
            }
        }
    }
}
