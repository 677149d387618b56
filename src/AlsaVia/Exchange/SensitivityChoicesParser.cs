/*
 * Maps a sensitivity label to SensitivityChoicesType through a stateless static switch. Anything
 * not listed throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to SensitivityChoicesType enums
    internal class SensitivityChoicesParser
    {
        public SensitivityChoicesParser() { }

        public static SensitivityChoicesType ParseSensitivityChoices(string value)
        {
            switch (value)
            {
                // No default is applied for bad input: "normal" or null throws rather than
                // returning Normal.
                case "Normal":
                    return SensitivityChoicesType.Normal;
                case "Personal":
                    return SensitivityChoicesType.Personal;
                // "Private" and "Personal" are separate whole-string matches returning different
                // members.
                case "Private":
                    return SensitivityChoicesType.Private;
                case "Confidential":
                    return SensitivityChoicesType.Confidential;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SensitivityChoicesType'.", value));
            }
        }
    }
}
