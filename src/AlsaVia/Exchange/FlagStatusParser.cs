/*
 * Converts "NotFlagged", "Flagged" or "Complete" to FlagStatusType. The comparison is exact, so
 * "Completed" or "flagged" throws rather than picking the nearest member.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to FlagStatusType enums
    internal class FlagStatusParser
    {
        public FlagStatusParser() { }

        public static FlagStatusType ParseFlagStatus(string value)
        {
            switch (value)
            {
                // "NotFlagged" and "Flagged" are whole-string matches, so neither can be mistaken
                // for the other.
                case "NotFlagged":
                    return FlagStatusType.NotFlagged;
                case "Flagged":
                    return FlagStatusType.Flagged;
                case "Complete":
                    return FlagStatusType.Complete;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FlagStatusType'.", value));
            }
        }
    }
}
