/*
 * Converts "None", "Known" or "All" into ExternalAudience by ordinal comparison, and throws
 * InvalidOperationException for any other value.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ExternalAudienceParser
    {
        public static ExternalAudience ParseExternalAudience(string value)
        {
            string text;
            // Null fails this check and goes directly to the throw; an empty string passes it but
            // matches no name.
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return ExternalAudience.None;
                }
                // "Known" returns from the else branch; anything else gets one more test against
                // "All".
                if (!(text == "Known"))
                {
                    if (text == "All")
                    {
                        return ExternalAudience.All;
                    }
                }
                else
                {
                    return ExternalAudience.Known;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ExternalAudience'.", value));
        }
    }
}
