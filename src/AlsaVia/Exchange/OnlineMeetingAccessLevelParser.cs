/*
 * Maps an access level string to OnlineMeetingAccessLevelType via an exact, case-sensitive switch
 * in a static method with no stored state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to OnlineMeetingAccessLevelType enums
    internal class OnlineMeetingAccessLevelParser
    {
        public OnlineMeetingAccessLevelParser() { }

        public static OnlineMeetingAccessLevelType ParseOnlineMeetingAccessLevel(string value)
        {
            // Example: "Internal" returns Internal, while "internal", "Everybody" or null reach
            // the default branch and throw InvalidOperationException.
            switch (value)
            {
                case "Locked":
                    return OnlineMeetingAccessLevelType.Locked;
                case "Invited":
                    return OnlineMeetingAccessLevelType.Invited;
                case "Internal":
                    return OnlineMeetingAccessLevelType.Internal;
                case "Everyone":
                    return OnlineMeetingAccessLevelType.Everyone;
                default:
                    // No default level is chosen for bad input.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'OnlineMeetingAccessLevelType'.", value));
            }
        }
    }
}
