/*
 * Converts "Disabled", "Enabled" or "Scheduled" into OofState by case-sensitive equality; other
 * input, null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class OofStateParser
    {
        public static OofState ParseOofState(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Disabled")
                {
                    return OofState.Disabled;
                }
                // "Enabled" returns from the else branch; otherwise one final test for "Scheduled"
                // runs.
                if (!(text == "Enabled"))
                {
                    if (text == "Scheduled")
                    {
                        return OofState.Scheduled;
                    }
                }
                else
                {
                    return OofState.Enabled;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'OofState'.", value));
        }
    }
}
