/*
 * Converts "Low", "Normal" or "High" to ImportanceChoicesType through a stateless static switch.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ImportanceChoicesType enums
    internal class ImportanceChoicesParser
    {
        public ImportanceChoicesParser() { }

        public static ImportanceChoicesType ParseImportanceChoices(string value)
        {
            // No default importance is returned for unknown input: "Medium", "high" and null all
            // reach the throwing branch, so callers wanting a fallback must catch
            // InvalidOperationException.
            switch (value)
            {
                case "Low":
                    return ImportanceChoicesType.Low;
                case "Normal":
                    return ImportanceChoicesType.Normal;
                case "High":
                    return ImportanceChoicesType.High;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ImportanceChoicesType'.", value));
            }
        }
    }
}
