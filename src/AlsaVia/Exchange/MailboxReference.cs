/*
 * Writes a FolderInfo2 as a mailbox reference, with Name as MailboxId and Path as
 * PrimarySmtpAddress, in that order. SearchPreviewItem uses it under the element name "Mailbox"
 * for an item's ParentFolder.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxReference : ElementWriter<FolderInfo2>
	{
		public MailboxReference(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// The registry key is namespace + "/" + elementName. A miss constructs a new instance,
		/// registers it and returns it.
		/// </summary>
		public static MailboxReference GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxReference instance = NamespacedObjectRegistry.FindObject<MailboxReference>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxReference(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, FolderInfo2 mailbox)
		{
			// A null ElementName writes the two children without a surrounding element.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, mailbox.Name, "MailboxId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, mailbox.Path, "PrimarySmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
