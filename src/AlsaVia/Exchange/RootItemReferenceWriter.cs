/*
 * Writes a RecurringOccurrenceReference by first emitting its occurrence identifier through an
 * unwrapped ItemIdOnlyWriter, then its Title under RootItemId and its Location under
 * RootItemChangeKey. The result is an Id, when written, followed by the two root values, all
 * inside an optional wrapper.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class RootItemReferenceWriter : ElementWriter<RecurringOccurrenceReference> {
        ItemIdOnlyWriter itemIdWriter;
		public RootItemReferenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // Fetched with a null name, so ItemIdOnlyWriter's content goes straight into this
            // element.
            itemIdWriter = ItemIdOnlyWriter.GetOrCreate(null, xmlNamespace);
		}
		public static RootItemReferenceWriter GetOrCreate(string elementName, string xmlNamespace) {
			RootItemReferenceWriter instance = NamespacedObjectRegistry.FindObject<RootItemReferenceWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new RootItemReferenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, RecurringOccurrenceReference reference) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The reference is passed where an OccurrenceReference is expected, so its identity
            // content and Id are written first.
            itemIdWriter.WriteXml(writer, reference);
            // Title and Location go under the root names, after the Id.
            ValueWriter.WriteString(writer, reference.Title, "RootItemId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, reference.Location, "RootItemChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
