/*
 * Reads a SearchRequest from a response message that carries a Notification element: that subtree
 * is parsed by NotificationSetReader into request.Expression, and every other child goes to the
 * shared ResponseMessageReader2 for the common response fields. The instance is cached per element
 * name.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class NotificationEventReader : ElementReader<SearchRequest> {
		private ResponseMessageReader2 responseReader;
		private NotificationSetReader notificationSetReader;
		public NotificationEventReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static NotificationEventReader GetCachedReader(string elementName) {
			NotificationEventReader reader = ElementObjectRegistry.FindElement<NotificationEventReader>(elementName);
			if (reader == null) {
				reader = new NotificationEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, SearchRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "Notification":
							// A Notification repeated in the same message replaces the earlier
							// Expression rather than adding to it.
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
