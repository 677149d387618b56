/*
 * Writes one HoldMailbox as three types-namespace children in a fixed order: Address as Mailbox,
 * Status through the enum writer, and Message as AdditionalInfo.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxHoldStatus : ElementWriter<HoldMailbox>
	{
		public MailboxHoldStatus(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// Same registry lookup as the other writers: the key is namespace + "/" + elementName, and
		/// a miss constructs and registers a new instance.
		/// </summary>
		public static MailboxHoldStatus GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxHoldStatus instance = NamespacedObjectRegistry.FindObject<MailboxHoldStatus>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxHoldStatus(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, HoldMailbox mailbox)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, mailbox.Address, "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Status is cast to System.Enum, the parameter type WriteEnum takes here, which is why
			// System is imported.
			ValueWriter.WriteEnum(writer, (Enum)mailbox.Status, "Status", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, mailbox.Message, "AdditionalInfo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
