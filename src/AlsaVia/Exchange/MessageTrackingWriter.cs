/*
 * Serializes a FindMessageTrackingRequest into a fixed sequence of messages-namespace elements.
 * The sequence is common request content, optional strings and mailboxes, optional start and end
 * times gated by flags, and an optional Properties list whose entries go through
 * TrackingPropertyWriter in the types namespace. The order of the calls is the order of elements
 * in the output, so moving a call reorders the XML. All mailbox-valued fields share one
 * MailboxSerializer field, which is fetched again with a different element name before each write.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class MessageTrackingWriter : ElementWriter<FindMessageTrackingRequest> {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		private TrackingPropertyWriter propertyWriter;
		public MessageTrackingWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static MessageTrackingWriter Create(string elementName, string xmlNamespace) {
			MessageTrackingWriter writer = NamespacedObjectRegistry.FindObject<MessageTrackingWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new MessageTrackingWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, FindMessageTrackingRequest request) {
			// The wrapper is optional: a null ElementName writes these children into the caller's
			// open element, and the matching check at the end must use the same test.
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// Each string is passed to WriteNullableString without a null check here, so whether a
			// null value is skipped or written is decided by that helper and
			// WriteOptions.Default2.
			ValueWriter.WriteNullableString(xmlWriter, request.Sender, "Scope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteNullableString(xmlWriter, request.MessageId, "Domain", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// Each mailbox field is checked for null here rather than in the serializer, so an
			// unset field produces no element at all.
			if (request.FromRecipient != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("Sender", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.FromRecipient);
			}
			if (request.ToRecipient != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("PurportedSender", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.ToRecipient);
			}
			if (request.OriginalRecipient != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("Recipient", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.OriginalRecipient);
			}
			ValueWriter.WriteNullableString(xmlWriter, request.Subject, "Subject", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// StartDateTime and EndDateTime are written only when their flags are set, whatever
			// the date values hold.
			if (request.IncludeStart) {
				ValueWriter.WriteDateTime(xmlWriter, request.StartDate, "StartDateTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (request.IncludeEnd) {
				ValueWriter.WriteDateTime(xmlWriter, request.EndDate, "EndDateTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(xmlWriter, request.Status, "MessageId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// The same null check applies here: without a Server value, no
			// FederatedDeliveryMailbox element is written.
			if (request.Server != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("FederatedDeliveryMailbox", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.Server);
			}
			ValueWriter.WriteNullableString(xmlWriter, request.EventType, "DiagnosticsLevel", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteNullableString(xmlWriter, request.Direction, "ServerHint", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// A null Attachments collection leaves out Properties, while an empty collection
			// writes an empty Properties element.
			if (request.Attachments != null) {
				xmlWriter.WriteStartElement("m", "Properties", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (AliasEntry2 entry in request.Attachments) {
					// TrackingPropertyWriter is given an empty string as its element name rather
					// than null, and the types namespace for each entry.
					propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
					propertyWriter.WriteXml(xmlWriter, entry);
				}
				xmlWriter.WriteEndElement();
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
