/*
 * Reads a notifications response into a ResultSetResponse: each Notification inside Notifications
 * becomes an ExpressionNode, the SubscriptionId values inside ErrorSubscriptionIds become a string
 * array, ConnectionStatus is parsed by ConnectionStatusTypeParser, and anything else goes to
 * ResponseMessageReader2. The two list elements are walked through their own subtree readers.
 */
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange {
	class NotificationsResponseReader : ElementReader<ResultSetResponse> {
		private ResponseMessageReader2 responseReader;
		private NotificationSetReader notificationSetReader;
		public NotificationsResponseReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static NotificationsResponseReader GetCachedReader(string elementName) {
			NotificationsResponseReader reader = ElementObjectRegistry.FindElement<NotificationsResponseReader>(elementName);
			if (reader == null) {
				reader = new NotificationsResponseReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ResultSetResponse response) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "Notifications":
							// A new list is built for each Notifications element, so Expressions
							// holds only the last such element's notifications; one with no
							// Notification children gives an empty array, not null.
							XmlReader xmlReader = reader.ReadSubtree();
							List<ExpressionNode> list = new List<ExpressionNode>();
							while (HasMoreContent(xmlReader)) {
								if (reader.NodeType == XmlNodeType.Element) {
									string localName2 = xmlReader.LocalName;
									string name = localName2;
									if (localName2 != null && name == "Notification") {
										notificationSetReader = NotificationSetReader.GetCachedReader("Notification");
										list.Add(notificationSetReader.CreateAndRead(xmlReader.ReadSubtree()));
										SkipAttributesOfElement(reader, "Notification");
									}
								}
								AdvanceReader(xmlReader);
							}
							response.Expressions = list.ToArray();
							break;
						case "ErrorSubscriptionIds":
							XmlReader xmlReader2 = reader.ReadSubtree();
							List<string> list2 = new List<string>();
							while (HasMoreContent(xmlReader2)) {
								if (reader.NodeType == XmlNodeType.Element) {
									string localName3 = xmlReader2.LocalName;
									switch (localName3) {
										// Each id's text is taken by stepping the subtree reader
										// onto its text node; the ids are kept in document order.
										case "SubscriptionId":
											xmlReader2.Read();
											string item = xmlReader2.Value;
											list2.Add(item);
											break;
									}
								}
								AdvanceReader(xmlReader2);
							}
							response.Identifiers = list2.ToArray();
							break;
						// IsComplete is set only after the status text has been parsed, so it
						// marks that a ConnectionStatus with content was present; an empty element
						// leaves both properties untouched.
						case "ConnectionStatus":
							if (!reader.IsEmptyElement) {
								reader.Read();
								string value = reader.Value;
								response.ConnectionState = ConnectionStatusTypeParser.ParseConnectionStatusType(value);
								response.IsComplete = true;
							}
							break;
						default:
							responseReader.ReadContent(reader, response);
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
