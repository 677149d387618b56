/*
 * Writes an ItemReference as shared identity content, then its Id under OccurrenceId and its
 * ChangeKey under ChangeKey, both in the types namespace. Like the other identifier writers, it
 * keeps one NamedXmlElement per instance and adds a wrapper only when ElementName is non-null.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class OccurrenceItemIdWriter : ElementWriter<ItemReference> {
        NamedXmlElement identityWriter;
		public OccurrenceItemIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            identityWriter = NamedXmlElement.GetOrCreate(null, xmlNamespace);
		}
		public static OccurrenceItemIdWriter GetOrCreate(string elementName, string xmlNamespace) {
			OccurrenceItemIdWriter instance = NamespacedObjectRegistry.FindObject<OccurrenceItemIdWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new OccurrenceItemIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, ItemReference reference) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Identity content comes before both strings.
            identityWriter.WriteElement(writer, reference);
            // Only the first name differs from ItemIdWriter's output: OccurrenceId here, Id there.
            ValueWriter.WriteString(writer, reference.Id, "OccurrenceId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, reference.ChangeKey, "ChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
