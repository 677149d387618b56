/*
 * Writes a mailbox type to an XmlWriter as one of eight strings matching the member names, from
 * Unknown through GroupMailbox. Values outside those eight throw ArgumentOutOfRangeException
 * without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxTypeWriter
	{
		public static void WriteMailboxType(XmlWriter writer, MailboxTypeType value)
		{
			MailboxTypeType mailboxTypeType = value;
			switch (mailboxTypeType)
			{
			// Unknown is itself a valid input and writes Unknown; only values with no case here
			// reach the throw.
			case MailboxTypeType.Unknown:
				writer.WriteValue("Unknown");
				return;
			case MailboxTypeType.OneOff:
				writer.WriteValue("OneOff");
				return;
			case MailboxTypeType.Mailbox:
				writer.WriteValue("Mailbox");
				return;
			case MailboxTypeType.PublicDL:
				writer.WriteValue("PublicDL");
				return;
			case MailboxTypeType.PrivateDL:
				writer.WriteValue("PrivateDL");
				return;
			case MailboxTypeType.Contact:
				writer.WriteValue("Contact");
				return;
			case MailboxTypeType.PublicFolder:
				writer.WriteValue("PublicFolder");
				return;
			case MailboxTypeType.GroupMailbox:
				writer.WriteValue("GroupMailbox");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
