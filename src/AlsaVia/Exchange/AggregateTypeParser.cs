/*
 * Turns the exact text "Minimum" or "Maximum" into the matching AggregateType, and throws
 * InvalidOperationException for anything else, null included.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class AggregateTypeParser
    {
        public static AggregateType ParseAggregateType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Minimum")
                {
                    return AggregateType.Minimum;
                }
                if (text == "Maximum")
                {
                    return AggregateType.Maximum;
                }
            }
            // Null, empty or differently cased text such as "minimum" ends here; a null value
            // shows as '' in the message.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'AggregateType'.", value));
        }
    }
}
