/*
 * Writes a DeleteFolderResponse as an optional wrapper around the shared response content only. It
 * is laid out like PlainBaseElementWriter and BaseElementWriter for other response types.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class SimpleBaseElementWriter : ElementWriter<DeleteFolderResponse> {
        ResponseMessageSerializer2 responseSerializer;
		public SimpleBaseElementWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The unwrapped serializer is fetched once per instance.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static SimpleBaseElementWriter GetOrCreate(string elementName, string xmlNamespace) {
			SimpleBaseElementWriter instance = NamespacedObjectRegistry.FindObject<SimpleBaseElementWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new SimpleBaseElementWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, DeleteFolderResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // With a null ElementName, the content lands in the caller's open element.
            responseSerializer.WriteContent(writer, response);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
