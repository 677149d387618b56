/*
 * Converts a string to BodyTypeType by exact, case-sensitive match in one static switch, with no
 * stored state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to BodyTypeType enums
    internal class BodyTypeParser
    {
        public BodyTypeParser() { }

        public static BodyTypeType ParseBodyType(string value)
        {
            switch (value)
            {
                case "HTML":
                    return BodyTypeType.HTML;
                case "Text":
                    return BodyTypeType.Text;
                default:
                    // Unmatched input such as "html" or null throws here.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'BodyTypeType'.", value));
            }
        }
    }
}
