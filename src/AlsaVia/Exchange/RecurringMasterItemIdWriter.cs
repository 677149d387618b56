/*
 * Writes an AttachmentReference as shared identity content followed by three values in the types
 * namespace: Id under RecurringMasterId, ContentType under ChangeKey and Size under InstanceIndex.
 * The wrapper element is added only when ElementName is non-null.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class RecurringMasterItemIdWriter : ElementWriter<AttachmentReference> {
        NamedXmlElement identityWriter;
		public RecurringMasterItemIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // One unwrapped identity writer is fetched per instance and reused on every call.
            identityWriter = NamedXmlElement.GetOrCreate(null, xmlNamespace);
		}
		public static RecurringMasterItemIdWriter GetOrCreate(string elementName, string xmlNamespace) {
			RecurringMasterItemIdWriter instance = NamespacedObjectRegistry.FindObject<RecurringMasterItemIdWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new RecurringMasterItemIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, AttachmentReference reference) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Identity content comes first, ahead of all three values.
            identityWriter.WriteElement(writer, reference);
            ValueWriter.WriteString(writer, reference.Id, "RecurringMasterId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // ContentType is written under the name ChangeKey.
            ValueWriter.WriteString(writer, reference.ContentType, "ChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // Size is written as an int under InstanceIndex, after both strings.
            ValueWriter.WriteInt(writer, reference.Size, "InstanceIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
