/*
 * Writes a MeetingInquiryResponse as the shared response content, followed by an optional
 * ClientIntent child that ClientIntentWriter fills from Inquiry. The order is fixed: common
 * content first, then ClientIntent.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemClientIntentWriter : ElementWriter<MeetingInquiryResponse> {
        ResponseMessageSerializer2 responseSerializer;
        ClientIntentWriter clientIntentWriter;
		public ItemClientIntentWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The serializer is fetched with a null name, so it adds no wrapper and its output
            // sits directly inside this element.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static ItemClientIntentWriter GetOrCreate(string elementName, string xmlNamespace) {
			ItemClientIntentWriter instance = NamespacedObjectRegistry.FindObject<ItemClientIntentWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new ItemClientIntentWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, MeetingInquiryResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            responseSerializer.WriteContent(writer, response);
            // ClientIntent is named in the messages namespace, while ClientIntentWriter writes its
            // children in the types namespace. A null Inquiry leaves the element out.
            if (response.Inquiry != null) {
                clientIntentWriter = ClientIntentWriter.GetOrCreate("ClientIntent", "http://schemas.microsoft.com/exchange/services/2006/messages");
                clientIntentWriter.WriteXml(writer, response.Inquiry);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
