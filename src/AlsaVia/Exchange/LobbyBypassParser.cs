/*
 * Converts "Disabled" or "EnabledForGatewayParticipants" to LobbyBypassType. Every other string,
 * null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to LobbyBypassType enums
    internal class LobbyBypassParser
    {
        public LobbyBypassParser() { }

        public static LobbyBypassType ParseLobbyBypass(string value)
        {
            // Comparison is ordinal, with no trimming or case folding.
            switch (value)
            {
                case "Disabled":
                    return LobbyBypassType.Disabled;
                // Only the full label matches; "Enabled" alone is not accepted.
                case "EnabledForGatewayParticipants":
                    return LobbyBypassType.EnabledForGatewayParticipants;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'LobbyBypassType'.", value));
            }
        }
    }
}
