/*
 * Serializes a meeting update request into XML: an optional wrapping element, then the organizer
 * mailbox prefix from a shared inline writer, then an optional DelegateUsers list and an optional
 * DeliverMeetingRequests value. Instances come from Create, which reuses one writer per namespace
 * and element name through the registry.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a delegate update; its output has the same layout as the delegate users writer.
	/// </summary>
	internal class DelegateUpdateWriter : ElementWriter<SendMeetingUpdateRequest> {
		/// <summary>
		/// Shared with other writers in the same namespace; because Create is called with a null
		/// name, its registry key is the namespace followed by "/" alone, so "ns" gives "ns/".
		/// </summary>
		private MailboxWriter2 mailboxWriter;
		private DelegateUserSerializer delegateUserSerializer;
		public DelegateUpdateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			mailboxWriter = MailboxWriter2.Create(null, xmlNamespace);
		}

		public static DelegateUpdateWriter Create(string elementName, string xmlNamespace) {
			DelegateUpdateWriter writer = NamespacedObjectRegistry.FindObject<DelegateUpdateWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new DelegateUpdateWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, SendMeetingUpdateRequest request) {
			if (ElementName != null) {
				// A null ElementName writes no wrapper, so the caller must already have an element
				// open to hold this content.
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The mailbox prefix goes first so that it comes before DelegateUsers in the output.
			mailboxWriter.WriteMailbox(xmlWriter, request);
			// A null Attendees list leaves out the DelegateUsers element entirely.
			if (request.Attendees != null) {
				xmlWriter.WriteStartElement("m", "DelegateUsers", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (DelegateUser delegateUser in request.Attendees) {
					delegateUserSerializer = DelegateUserSerializer.GetOrCreate("DelegateUser", "http://schemas.microsoft.com/exchange/services/2006/types");
					delegateUserSerializer.WriteXml(xmlWriter, delegateUser);
				}
				xmlWriter.WriteEndElement();
			}
			// The delivery mode is written only when SaveCopy is set.
			if (request.SaveCopy) {
				ValueWriter.WriteEnum(xmlWriter, (Enum) request.DeliveryMode, "DeliverMeetingRequests", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
