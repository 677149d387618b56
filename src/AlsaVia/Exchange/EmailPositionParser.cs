/*
 * Converts a string to EmailPositionType with a case-sensitive switch. Unknown values throw
 * instead of mapping to "Other".
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to EmailPositionType enums
    internal class EmailPositionParser
    {
        public EmailPositionParser() { }

        public static EmailPositionType ParseEmailPosition(string value)
        {
            switch (value)
            {
                case "LatestReply":
                    return EmailPositionType.LatestReply;
                // "Other" is matched only when the input is exactly that word. It is not a
                // catch-all, so unexpected strings are never silently accepted as Other.
                case "Other":
                    return EmailPositionType.Other;
                case "Subject":
                    return EmailPositionType.Subject;
                case "Signature":
                    return EmailPositionType.Signature;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'EmailPositionType'.", value));
            }
        }
    }
}
