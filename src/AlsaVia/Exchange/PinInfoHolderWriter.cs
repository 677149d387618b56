/*
 * Writes a CreateFolderResponse as shared response content and, when Folder is set, a PinInfo
 * element from PinInfoWriter. PinInfoContainerWriter does the same for FindFolderResponse.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class PinInfoHolderWriter : ElementWriter<CreateFolderResponse> {
        ResponseMessageSerializer2 responseSerializer;
        PinInfoWriter pinInfoWriter;
		public PinInfoHolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The unwrapped serializer writes its content directly inside this writer's element.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static PinInfoHolderWriter GetOrCreate(string elementName, string xmlNamespace) {
			PinInfoHolderWriter instance = NamespacedObjectRegistry.FindObject<PinInfoHolderWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new PinInfoHolderWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, CreateFolderResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Common content always comes before PinInfo.
            responseSerializer.WriteContent(writer, response);
            // Without a Folder, no PinInfo is emitted.
            if (response.Folder != null) {
                pinInfoWriter = PinInfoWriter.GetOrCreate("PinInfo", "http://schemas.microsoft.com/exchange/services/2006/messages");
                pinInfoWriter.WriteXml(writer, response.Folder);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
