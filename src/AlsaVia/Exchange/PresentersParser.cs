/*
 * Converts "Disabled", "Internal" or "Everyone" to PresentersType by exact, case-sensitive match
 * in a stateless static method.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PresentersType enums
    internal class PresentersParser
    {
        public PresentersParser() { }

        public static PresentersType ParsePresenters(string value)
        {
            switch (value)
            {
                // Example: "Disabled" returns Disabled, but "disabled" or "Off" falls through to
                // the throwing default branch.
                case "Disabled":
                    return PresentersType.Disabled;
                case "Internal":
                    return PresentersType.Internal;
                case "Everyone":
                    return PresentersType.Everyone;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PresentersType'.", value));
            }
        }
    }
}
