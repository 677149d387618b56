/*
 * Writes a ContactAddressBook as its identifier content, followed by an optional Ranges list with
 * one Range child per FreeBusyEntry. Identifier output is delegated to an unwrapped ItemIdWriter,
 * and range output to TimeRangeWriter.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemRangesWriter : ElementWriter<ContactAddressBook> {
        ItemIdWriter itemIdWriter;
        /// <summary>
        /// Reassigned from the registry on each loop pass; it holds only the last lookup.
        /// </summary>
        TimeRangeWriter rangeWriter;
		public ItemRangesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            itemIdWriter = ItemIdWriter.GetOrCreate(null, xmlNamespace);
		}
		public static ItemRangesWriter GetOrCreate(string elementName, string xmlNamespace) {
			ItemRangesWriter instance = NamespacedObjectRegistry.FindObject<ItemRangesWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new ItemRangesWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, ContactAddressBook book) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The book is passed where an EmailAddress is expected, so its Name and Address come
            // out as Id and ChangeKey.
            itemIdWriter.WriteXml(writer, book);
            // A null Entries omits Ranges entirely. An empty collection still writes an empty
            // Ranges element.
            if (book.Entries != null) {
                // The prefix t is fixed here rather than taken from XmlNamespaceRegistry.
                writer.WriteStartElement("t", "Ranges", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FreeBusyEntry entry in book.Entries) {
                    rangeWriter = TimeRangeWriter.GetOrCreate("Range", "http://schemas.microsoft.com/exchange/services/2006/types");
                    rangeWriter.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
