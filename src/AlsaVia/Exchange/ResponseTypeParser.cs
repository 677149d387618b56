/*
 * Maps a response label to ResponseTypeType through a static switch matched exactly and
 * case-sensitively, with no state kept between calls.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ResponseTypeType enums
    internal class ResponseTypeParser
    {
        public ResponseTypeParser() { }

        public static ResponseTypeType ParseResponseType(string value)
        {
            switch (value)
            {
                // "Unknown" is returned only for that literal word. Unrecognised strings throw
                // instead of mapping to Unknown.
                case "Unknown":
                    return ResponseTypeType.Unknown;
                case "Organizer":
                    return ResponseTypeType.Organizer;
                case "Tentative":
                    return ResponseTypeType.Tentative;
                // The labels are "Accept" and "Decline", so "Accepted" or "Declined" does not
                // match.
                case "Accept":
                    return ResponseTypeType.Accept;
                case "Decline":
                    return ResponseTypeType.Decline;
                case "NoResponseReceived":
                    return ResponseTypeType.NoResponseReceived;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ResponseTypeType'.", value));
            }
        }
    }
}
