/*
 * Parses "Excellent", "Good", "Fair" or "Poor" into SuggestionQuality by ordinal equality; any
 * other input, null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SuggestionQualityParser
    {
        public static SuggestionQuality ParseSuggestionQuality(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Excellent")
                {
                    return SuggestionQuality.Excellent;
                }
                // Trace for "Fair": it fails the "Good" test, enters this block and returns from
                // the else of the "Fair" test; "Poor" is tried last.
                if (!(text == "Good"))
                {
                    if (!(text == "Fair"))
                    {
                        if (text == "Poor")
                        {
                            return SuggestionQuality.Poor;
                        }
                    }
                    else
                    {
                        return SuggestionQuality.Fair;
                    }
                }
                else
                {
                    return SuggestionQuality.Good;
                }
            }
            // Example: "Bad" or "good" ends here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SuggestionQuality'.", value));
        }
    }
}
