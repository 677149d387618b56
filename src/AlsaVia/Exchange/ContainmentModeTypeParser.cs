/*
 * Converts "FullString", "Prefixed", "Substring", "PrefixOnWords" or "ExactPhrase" to
 * ContainmentModeType using ordinal equality, and throws InvalidOperationException for every other
 * string or null. Each match after the first returns from the else branch of a negated test,
 * nested one level per name.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ContainmentModeTypeParser
    {
        public static ContainmentModeType ParseContainmentModeType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "FullString")
                {
                    return ContainmentModeType.FullString;
                }
                // Trace for "PrefixOnWords": it fails the "Prefixed" and "Substring" tests, enters
                // the innermost block and returns from the else of its own test.
                if (!(text == "Prefixed"))
                {
                    if (!(text == "Substring"))
                    {
                        if (!(text == "PrefixOnWords"))
                        {
                            if (text == "ExactPhrase")
                            {
                                return ContainmentModeType.ExactPhrase;
                            }
                        }
                        else
                        {
                            return ContainmentModeType.PrefixOnWords;
                        }
                    }
                    else
                    {
                        return ContainmentModeType.Substring;
                    }
                }
                else
                {
                    return ContainmentModeType.Prefixed;
                }
            }
            // Unmatched text, for example "Prefix", reaches this line.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ContainmentModeType'.", value));
        }
    }
}
