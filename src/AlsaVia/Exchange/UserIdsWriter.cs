/*
 * Serializes a CancelMeetingRequest by first handing the shared meeting content to MailboxWriter2
 * and then writing an optional UserIds list. The list holds one UserId element in the types
 * namespace for each DelegateUserId taken from the request's Occurrences.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class UserIdsWriter : ElementWriter<CancelMeetingRequest> {
		private MailboxWriter2 mailboxWriter;
		private DelegateUserIdSerializer userIdSerializer;
		public UserIdsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The mailbox writer is obtained with a null element name, so its organizer and common
			// content land directly inside this writer's element.
			mailboxWriter = MailboxWriter2.Create(null, xmlNamespace);
		}

		public static UserIdsWriter Create(string elementName, string xmlNamespace) {
			UserIdsWriter writer = NamespacedObjectRegistry.FindObject<UserIdsWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new UserIdsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, CancelMeetingRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			mailboxWriter.WriteMailbox(xmlWriter, request);
			// A null Occurrences leaves out UserIds, while an empty collection writes an empty
			// UserIds element.
			if (request.Occurrences != null) {
				xmlWriter.WriteStartElement("m", "UserIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (DelegateUserId userId in request.Occurrences) {
					userIdSerializer = DelegateUserIdSerializer.GetOrCreate("UserId", "http://schemas.microsoft.com/exchange/services/2006/types");
					userIdSerializer.WriteXml(xmlWriter, userId);
				}
				xmlWriter.WriteEndElement();
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
