/*
 * Writes a MoveFolderResponse as an optional wrapper around the shared response content and
 * nothing else. It is laid out like BaseElementWriter and SimpleBaseElementWriter but accepts a
 * different response type.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class PlainBaseElementWriter : ElementWriter<MoveFolderResponse> {
        ResponseMessageSerializer2 responseSerializer;
		public PlainBaseElementWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // Fetched with a null name, so the serializer's output needs no wrapper of its own.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static PlainBaseElementWriter GetOrCreate(string elementName, string xmlNamespace) {
			PlainBaseElementWriter instance = NamespacedObjectRegistry.FindObject<PlainBaseElementWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new PlainBaseElementWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, MoveFolderResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The common content is the only output. With a null ElementName, it lands directly in
            // the caller's open element.
            responseSerializer.WriteContent(writer, response);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
