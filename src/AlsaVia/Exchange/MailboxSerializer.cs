/*
 * Writes a MailboxAddress: an optional wrapper, content from an EmptyWrapperSerializer base, then
 * Name, EmailAddress, RoutingType, MailboxType when resolved, an optional ItemId from Owner, and
 * OriginalDisplayName. Several serializers here fetch it under the names Value and Mailbox, each
 * getting its own registry instance.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxSerializer: ElementWriter<MailboxAddress>
	{
		/// <summary>
		/// Obtained once in the constructor under a null element name.
		/// </summary>
		private EmptyWrapperSerializer baseSerializer;
		/// <summary>
		/// Fetched during WriteXml only when Owner is non-null, and kept until the next such write.
		/// </summary>
		private ItemIdWriter itemIdWriter;
	
		public MailboxSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			baseSerializer = EmptyWrapperSerializer.GetOrCreate(null, xmlNamespace);
		}
	
		public static MailboxSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxSerializer serializer = NamespacedObjectRegistry.FindObject<MailboxSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new MailboxSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, MailboxAddress mailbox)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Base content is written before any named child.
			baseSerializer.WriteXml(writer, mailbox);
			ValueWriter.WriteString(writer, mailbox.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, mailbox.Email, "EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, mailbox.RoutingType, "RoutingType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// IsResolved gates MailboxType: with IsResolved false the element is left out,
			// whatever MailboxType holds.
			if(mailbox.IsResolved)
				ValueWriter.WriteEnum(writer, mailbox.MailboxType, "MailboxType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// Without an Owner no ItemId is written, and OriginalDisplayName follows RoutingType
			// or MailboxType directly.
			if(mailbox.Owner!=null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, mailbox.Owner);
			}
	
			// Written with no check, so it always closes the child sequence.
			ValueWriter.WriteString(writer, mailbox.DisplayName, "OriginalDisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
