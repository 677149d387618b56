/*
 * Writes a FolderReference as shared identity content followed by its Id under RootItemId and its
 * ChangeKey under RootItemChangeKey. The structure matches the other identifier writers; only the
 * element names and the input type differ.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class RootItemIdWriter : ElementWriter<FolderReference> {
        NamedXmlElement identityWriter;
		public RootItemIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // Fetched with a null name, so the identity writer adds no wrapper.
            identityWriter = NamedXmlElement.GetOrCreate(null, xmlNamespace);
		}
		public static RootItemIdWriter GetOrCreate(string elementName, string xmlNamespace) {
			RootItemIdWriter instance = NamespacedObjectRegistry.FindObject<RootItemIdWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new RootItemIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, FolderReference reference) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Identity content precedes both strings.
            identityWriter.WriteElement(writer, reference);
            // These names are the same ones RootItemReferenceWriter uses for Title and Location.
            ValueWriter.WriteString(writer, reference.Id, "RootItemId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, reference.ChangeKey, "RootItemChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
