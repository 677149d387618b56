/*
 * Serializes a GetUserPhotoRequest as the common ExchangeElement2 content plus, when the request's
 * User is set, a RoomList element in the messages namespace written by MailboxSerializer.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class RoomListWriter : ElementWriter<GetUserPhotoRequest> {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		public RoomListWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static RoomListWriter Create(string elementName, string xmlNamespace) {
			RoomListWriter writer = NamespacedObjectRegistry.FindObject<RoomListWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new RoomListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetUserPhotoRequest request) {
			// Opening and closing the wrapper are both gated on ElementName, so a null name writes
			// the children directly into the caller's element.
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// A null User leaves the output with only the common content.
			if (request.User != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("RoomList", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.User);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
