/*
 * Reads a FilterRequest from a response message: a Notification child is parsed by
 * NotificationSetReader and stored in request.Expression, while every other child is handed to
 * ResponseMessageReader2, which fills the shared response fields. The reader is looked up or
 * created per element name through ElementObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class NotificationWrapperReader : ElementReader<FilterRequest> {
		private ResponseMessageReader2 responseReader;
		private NotificationSetReader notificationSetReader;
		public NotificationWrapperReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static NotificationWrapperReader GetCachedReader(string elementName) {
			NotificationWrapperReader reader = ElementObjectRegistry.FindElement<NotificationWrapperReader>(elementName);
			if (reader == null) {
				reader = new NotificationWrapperReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, FilterRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "Notification":
							// Each Notification replaces request.Expression, so with several only
							// the last one is kept.
							notificationSetReader = NotificationSetReader.GetCachedReader("Notification");
							request.Expression = notificationSetReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "Notification");
							break;
						default:
							responseReader.ReadContent(reader, request);
							break;
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
