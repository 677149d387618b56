/*
 * Maps "ActiveDirectory" and "Store" to ContactSourceType members. Every other string, including
 * null, throws InvalidOperationException rather than returning a default.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to ContactSourceType enums
    internal class ContactSourceParser
    {
        public ContactSourceParser() { }

        public static ContactSourceType ParseContactSource(string value)
        {
            switch (value)
            {
                // The label has no space, so "Active Directory" reaches the default branch.
                case "ActiveDirectory":
                    return ContactSourceType.ActiveDirectory;
                case "Store":
                    return ContactSourceType.Store;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ContactSourceType'.", value));
            }
        }
    }
}
