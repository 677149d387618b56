/*
 * Writes one EmailAddressEntry. ContactWriter calls it under the element name Entry for each item
 * of a contact's EmailAddresses list. It emits Key, Name and RoutingType with NameOnly options,
 * then an optional MailboxType, then a final value through WriteString, all inside the wrapper
 * when a name is set.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class EmailAddressWriter : ElementWriter<EmailAddressEntry>
	{
		public EmailAddressWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static EmailAddressWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			EmailAddressWriter instance;
			instance = NamespacedObjectRegistry.FindObject<EmailAddressWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new EmailAddressWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, EmailAddressEntry entry)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			ValueWriter.WriteEnum(writer, entry.Key, "Key", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteNullableString(writer, entry.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteNullableString(writer, entry.Address, "RoutingType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// MailboxType is written only when IsRouting is true; a false flag leaves the enum
			// out.
			if (entry.IsRouting)
			{
				ValueWriter.WriteEnum(writer, entry.MailboxType, "MailboxType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			// RoutingType goes through WriteString, a different call from the named child elements
			// above. It is written last, after the optional MailboxType.
			ValueWriter.WriteString(writer, entry.RoutingType);
			// Guarded like the opening call, so start and end stay paired.
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
