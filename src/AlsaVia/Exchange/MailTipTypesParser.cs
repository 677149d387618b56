/*
 * Maps eleven exact names, "All" through "Scope", onto MailTipTypes using a string switch.
 * Matching is ordinal, and other input, null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class MailTipTypesParser
    {
        public static MailTipTypes ParseMailTipTypes(string value)
        {
            string text = value;
            string key = text;
            if (key != null)
            {
                // Only one name is parsed per call: a combined string like "All, Scope" or
                // "OutOfOfficeMessage,Scope" matches no label and throws, so a list of names has
                // to be split and parsed one entry at a time.
                switch (key)
                {
                    // "All" is an ordinary label here; it returns MailTipTypes.All and is not
                    // expanded into the other members.
                    case "All":
                        return MailTipTypes.All;
                    case "OutOfOfficeMessage":
                        return MailTipTypes.OutOfOfficeMessage;
                    case "MailboxFullStatus":
                        return MailTipTypes.MailboxFullStatus;
                    case "CustomMailTip":
                        return MailTipTypes.CustomMailTip;
                    case "ExternalMemberCount":
                        return MailTipTypes.ExternalMemberCount;
                    case "TotalMemberCount":
                        return MailTipTypes.TotalMemberCount;
                    case "MaxMessageSize":
                        return MailTipTypes.MaxMessageSize;
                    case "DeliveryRestriction":
                        return MailTipTypes.DeliveryRestriction;
                    case "ModerationStatus":
                        return MailTipTypes.ModerationStatus;
                    case "InvalidRecipient":
                        return MailTipTypes.InvalidRecipient;
                    case "Scope":
                        return MailTipTypes.Scope;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MailTipTypes'.", value));
        }
    }
}
