/*
 * Parses "None", "Private", "Secret" or "Public" into ModernGroupTypeType through nested negated
 * equality tests; unmatched text or null throws InvalidOperationException naming that enum.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ModernGroupTypeTypeParser
    {
        public static ModernGroupTypeType ParseModernGroupTypeType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return ModernGroupTypeType.None;
                }
                // "Private" and "Secret" return from else branches; "Public" is tried only after
                // both fail.
                if (!(text == "Private"))
                {
                    if (!(text == "Secret"))
                    {
                        if (text == "Public")
                        {
                            return ModernGroupTypeType.Public;
                        }
                    }
                    else
                    {
                        return ModernGroupTypeType.Secret;
                    }
                }
                else
                {
                    return ModernGroupTypeType.Private;
                }
            }
            // Lower-case "public", or an empty string, ends here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ModernGroupTypeType'.", value));
        }
    }
}
