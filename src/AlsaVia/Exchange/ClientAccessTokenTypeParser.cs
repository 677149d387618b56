/*
 * Converts "CallerIdentity", "ExtensionCallback" or "ScopedToken" into ClientAccessTokenTypeType
 * using ordinal, case-sensitive comparison; no trimming is done, so " ScopedToken" fails.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ClientAccessTokenTypeParser
    {
        public static ClientAccessTokenTypeType ParseClientAccessTokenType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "CallerIdentity")
                {
                    return ClientAccessTokenTypeType.CallerIdentity;
                }
                // A match on "ExtensionCallback" takes the else branch; otherwise "ScopedToken" is
                // tried, and a miss on both reaches the throw.
                if (!(text == "ExtensionCallback"))
                {
                    if (text == "ScopedToken")
                    {
                        return ClientAccessTokenTypeType.ScopedToken;
                    }
                }
                else
                {
                    return ClientAccessTokenTypeType.ExtensionCallback;
                }
            }
            // The message names the target enum and echoes the rejected input.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ClientAccessTokenTypeType'.", value));
        }
    }
}
