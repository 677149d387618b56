/*
 * Writes the content shared by meeting requests: the ExchangeElement2 base content and an optional
 * Mailbox element for the organizer. DelegateUsersWriter and UserIdsWriter both reuse it, creating
 * it with a null element name so that no wrapper element is written.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class MailboxWriter2 : ElementSerializerBase {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		public MailboxWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static MailboxWriter2 Create(string elementName, string xmlNamespace) {
			MailboxWriter2 writer = NamespacedObjectRegistry.FindObject<MailboxWriter2>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new MailboxWriter2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		/// <summary>
		/// Takes MeetingRequestBase so that both SendMeetingResponseRequest and
		/// CancelMeetingRequest callers can pass their requests directly. A null Organizer leaves
		/// out the Mailbox element.
		/// </summary>
		public void WriteMailbox(XmlWriter xmlWriter, MeetingRequestBase request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			if (request.Organizer != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.Organizer);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
