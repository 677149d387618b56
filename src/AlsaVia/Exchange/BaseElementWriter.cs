/*
 * Writes a GetFolderResponse as an optional wrapper element whose content comes entirely from a
 * shared ResponseMessageSerializer2. Instances are reused through the namespace registry.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class BaseElementWriter : ElementWriter<GetFolderResponse> {
        ResponseMessageSerializer2 responseSerializer;
		public BaseElementWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The serializer is fetched with a null element name, so it writes no wrapper of its
            // own and its content lands inside this writer's element. It is looked up once per
            // instance.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static BaseElementWriter GetOrCreate(string elementName, string xmlNamespace) {
			BaseElementWriter instance = NamespacedObjectRegistry.FindObject<BaseElementWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new BaseElementWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, GetFolderResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The common response content is the only thing written. When ElementName is null, it
            // goes straight into whatever element the caller has open.
            responseSerializer.WriteContent(writer, response);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
