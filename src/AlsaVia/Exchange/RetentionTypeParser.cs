/*
 * Parses "Delete" or "Archive" into RetentionType by exact, case-sensitive equality, and throws
 * InvalidOperationException for any other string or null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class RetentionTypeParser
    {
        public static RetentionType ParseRetentionType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Delete")
                {
                    return RetentionType.Delete;
                }
                if (text == "Archive")
                {
                    return RetentionType.Archive;
                }
            }
            // Example: "Archived" throws here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'RetentionType'.", value));
        }
    }
}
