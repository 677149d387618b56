/*
 * Writes a FindFolderResponse as shared response content, followed by an optional PinInfo element
 * that PinInfoWriter builds from Folder. It matches PinInfoHolderWriter except for the response
 * type it accepts.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class PinInfoContainerWriter : ElementWriter<FindFolderResponse> {
        ResponseMessageSerializer2 responseSerializer;
        /// <summary>
        /// Reassigned on each call that has a Folder, so it holds only the last lookup.
        /// </summary>
        PinInfoWriter pinInfoWriter;
		public PinInfoContainerWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static PinInfoContainerWriter GetOrCreate(string elementName, string xmlNamespace) {
			PinInfoContainerWriter instance = NamespacedObjectRegistry.FindObject<PinInfoContainerWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new PinInfoContainerWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, FindFolderResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            responseSerializer.WriteContent(writer, response);
            // A null Folder leaves PinInfo out, and the output is then the common content alone.
            if (response.Folder != null) {
                // PinInfo is named in the messages namespace, while PinInfoWriter writes its
                // children in the types namespace.
                pinInfoWriter = PinInfoWriter.GetOrCreate("PinInfo", "http://schemas.microsoft.com/exchange/services/2006/messages");
                pinInfoWriter.WriteXml(writer, response.Folder);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
