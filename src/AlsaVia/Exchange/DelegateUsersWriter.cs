/*
 * Serializes a SendMeetingResponseRequest as XML. The shared meeting content from MailboxWriter2
 * comes first, then an optional DelegateUsers list with one DelegateUser element per attendee,
 * then an optional DeliverMeetingRequests enum value, all optionally inside a wrapper element.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class DelegateUsersWriter : ElementWriter<SendMeetingResponseRequest> {
		private MailboxWriter2 mailboxWriter;
		private DelegateUserSerializer delegateUserSerializer;
		public DelegateUsersWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Because this writer is obtained with a null element name, WriteMailbox writes its
			// children straight into whatever element is currently open, with no wrapper of its
			// own.
			mailboxWriter = MailboxWriter2.Create(null, xmlNamespace);
		}

		public static DelegateUsersWriter Create(string elementName, string xmlNamespace) {
			// Instances are shared per namespace and element name. For example, Create("X",
			// "urn:a") looks up the key "urn:a/X", and a null element name yields "urn:a/".
			DelegateUsersWriter writer = NamespacedObjectRegistry.FindObject<DelegateUsersWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new DelegateUsersWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, SendMeetingResponseRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			mailboxWriter.WriteMailbox(xmlWriter, request);
			// A null Attendees list leaves out the DelegateUsers element entirely, while an empty
			// list still writes an empty one.
			if (request.Attendees != null) {
				xmlWriter.WriteStartElement("m", "DelegateUsers", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (DelegateUser delegateUser in request.Attendees) {
					delegateUserSerializer = DelegateUserSerializer.GetOrCreate("DelegateUser", "http://schemas.microsoft.com/exchange/services/2006/types");
					delegateUserSerializer.WriteXml(xmlWriter, delegateUser);
				}
				xmlWriter.WriteEndElement();
			}
			if (request.SaveCopy) {
				ValueWriter.WriteEnum(xmlWriter, (Enum) request.DeliveryMode, "DeliverMeetingRequests", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
