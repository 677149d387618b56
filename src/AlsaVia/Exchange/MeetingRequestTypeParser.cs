/*
 * Maps a meeting request kind to MeetingRequestTypeType through one case-sensitive static switch.
 * The method keeps no state, so call order does not matter.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to MeetingRequestTypeType enums
    internal class MeetingRequestTypeParser
    {
        public MeetingRequestTypeParser() { }

        public static MeetingRequestTypeType ParseMeetingRequestType(string value)
        {
            switch (value)
            {
                // "None" is returned only for that exact word. Null or empty input throws instead
                // of becoming None.
                case "None":
                    return MeetingRequestTypeType.None;
                // Update kinds are whole labels: "FullUpdate", "InformationalUpdate" and
                // "SilentUpdate" each need their prefix, and "Update" alone throws.
                case "FullUpdate":
                    return MeetingRequestTypeType.FullUpdate;
                case "InformationalUpdate":
                    return MeetingRequestTypeType.InformationalUpdate;
                case "NewMeetingRequest":
                    return MeetingRequestTypeType.NewMeetingRequest;
                case "Outdated":
                    return MeetingRequestTypeType.Outdated;
                case "PrincipalWantsCopy":
                    return MeetingRequestTypeType.PrincipalWantsCopy;
                case "SilentUpdate":
                    return MeetingRequestTypeType.SilentUpdate;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MeetingRequestTypeType'.", value));
            }
        }
    }
}
