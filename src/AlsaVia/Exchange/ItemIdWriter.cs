/*
 * Writes an EmailAddress as shared identity content plus two strings: Name under Id and Address
 * under ChangeKey. ClientIntentWriter uses it as ItemId for an organizer. ItemRangesWriter uses an
 * unwrapped instance to write a ContactAddressBook ahead of its ranges.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemIdWriter : ElementWriter<EmailAddress> {
        NamedXmlElement identityWriter;
		public ItemIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The identity writer is fetched once per instance, with a null name so that it adds
            // no wrapper of its own.
            identityWriter = NamedXmlElement.GetOrCreate(null, xmlNamespace);
		}
		public static ItemIdWriter GetOrCreate(string elementName, string xmlNamespace) {
			ItemIdWriter instance = NamespacedObjectRegistry.FindObject<ItemIdWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new ItemIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, EmailAddress address) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            identityWriter.WriteElement(writer, address);
            // Name is written before Address, and both go into the types namespace.
            ValueWriter.WriteString(writer, address.Name, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, address.Address, "ChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
