/*
 * Maps "None", "Private", "Secret" or "Public" onto FederatedDirectoryGroupTypeType using exact,
 * case-sensitive matching; other input, null included, throws InvalidOperationException. The error
 * message names FederatedDirectoryGroupTypeType, the enum that is returned.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FederatedDirectoryGroupTypeParser
    {
        public static FederatedDirectoryGroupTypeType ParseFederatedDirectoryGroupType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return FederatedDirectoryGroupTypeType.None;
                }
                // Nested negated tests return "Private" and "Secret" from their else branches, so
                // "Public" is only tried after both have failed.
                if (!(text == "Private"))
                {
                    if (!(text == "Secret"))
                    {
                        if (text == "Public")
                        {
                            return FederatedDirectoryGroupTypeType.Public;
                        }
                    }
                    else
                    {
                        return FederatedDirectoryGroupTypeType.Secret;
                    }
                }
                else
                {
                    return FederatedDirectoryGroupTypeType.Private;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FederatedDirectoryGroupTypeType'.", value));
        }
    }
}
