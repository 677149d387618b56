/*
 * Serializes a GetTeamMailboxRequest: the common request content from ExchangeElement2 comes
 * first, followed by the request's mailbox as an EmailAddress element in the messages namespace
 * when one is set.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class EmailAddressWriter4 : ElementWriter<GetTeamMailboxRequest> {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		public EmailAddressWriter4(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static EmailAddressWriter4 Create(string elementName, string xmlNamespace) {
			EmailAddressWriter4 writer = NamespacedObjectRegistry.FindObject<EmailAddressWriter4>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new EmailAddressWriter4(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetTeamMailboxRequest request) {
			// When ElementName is null the content is written without a wrapper. The closing check
			// below uses the same condition so that start and end elements stay balanced on the
			// XmlWriter.
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// A null Mailbox simply leaves out the EmailAddress element, so the output then holds
			// only the common content.
			if (request.Mailbox != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.Mailbox);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
