/*
 * Converts a mailbox kind string to MailboxTypeType by exact match in a stateless static method.
 * Unlisted values throw rather than mapping to Unknown.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to MailboxTypeType enums
    internal class MailboxTypeParser
    {
        public MailboxTypeParser() { }

        public static MailboxTypeType ParseMailboxType(string value)
        {
            switch (value)
            {
                // "Unknown" returns Unknown only when the input is literally that word.
                case "Unknown":
                    return MailboxTypeType.Unknown;
                case "OneOff":
                    return MailboxTypeType.OneOff;
                case "Mailbox":
                    return MailboxTypeType.Mailbox;
                // The "DL" suffix is upper-case in both labels, so "PublicDl" or "publicdl" fails
                // to match.
                case "PublicDL":
                    return MailboxTypeType.PublicDL;
                case "PrivateDL":
                    return MailboxTypeType.PrivateDL;
                case "Contact":
                    return MailboxTypeType.Contact;
                case "PublicFolder":
                    return MailboxTypeType.PublicFolder;
                // "GroupMailbox" and "Mailbox" are separate whole-string matches.
                case "GroupMailbox":
                    return MailboxTypeType.GroupMailbox;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MailboxTypeType'.", value));
            }
        }
    }
}
