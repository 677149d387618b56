/*
 * Maps "EmailAddress1" through "EmailAddress3" onto EmailAddressKeyType by exact match in a
 * stateless static method.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to EmailAddressKeyType enums
    internal class EmailAddressKeyParser
    {
        public EmailAddressKeyParser() { }

        public static EmailAddressKeyType ParseEmailAddressKey(string value)
        {
            switch (value)
            {
                // The digit is part of the label, so "EmailAddress", "EmailAddress4" or
                // "emailaddress1" all miss every case and throw InvalidOperationException.
                case "EmailAddress1":
                    return EmailAddressKeyType.EmailAddress1;
                case "EmailAddress2":
                    return EmailAddressKeyType.EmailAddress2;
                case "EmailAddress3":
                    return EmailAddressKeyType.EmailAddress3;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'EmailAddressKeyType'.", value));
            }
        }
    }
}
