/*
 * Writes an OccurrenceReference as shared identity content from NamedXmlElement, followed by its
 * Id under the name Id. RootItemReferenceWriter embeds an instance with a null element name, so
 * there this content goes into that writer's element.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemIdOnlyWriter : ElementWriter<OccurrenceReference> {
        NamedXmlElement identityWriter;
		public ItemIdOnlyWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The identity writer is fetched once per instance, with a null name so that it adds
            // no wrapper.
            identityWriter = NamedXmlElement.GetOrCreate(null, xmlNamespace);
		}
		public static ItemIdOnlyWriter GetOrCreate(string elementName, string xmlNamespace) {
			ItemIdOnlyWriter instance = NamespacedObjectRegistry.FindObject<ItemIdOnlyWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new ItemIdOnlyWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, OccurrenceReference reference) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Identity content is written before Id. The same NamedXmlElement instance is used for
            // every reference.
            identityWriter.WriteElement(writer, reference);
            // Id is written with WriteOptions.NameOnly, like the other identifier strings in these
            // writers.
            ValueWriter.WriteString(writer, reference.Id, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
