/*
 * Serializes a SetTeamMailboxLifecycleRequest, in this order, as common request content, an
 * optional EmailAddress mailbox, a string written as SharePointSiteUrl, and the LifecycleState
 * enum written as State.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class TeamMailboxWriter : ElementWriter<SetTeamMailboxLifecycleRequest> {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		public TeamMailboxWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static TeamMailboxWriter Create(string elementName, string xmlNamespace) {
			TeamMailboxWriter writer = NamespacedObjectRegistry.FindObject<TeamMailboxWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new TeamMailboxWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, SetTeamMailboxLifecycleRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// Only the mailbox is null-checked here. The other two values are always passed on to
			// the ValueWriter helpers.
			if (request.Mailbox != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.Mailbox);
			}
			ValueWriter.WriteNullableString(xmlWriter, request.Comment, "SharePointSiteUrl", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// LifecycleState is boxed to Enum for the general WriteEnum helper. Because it has no
			// presence flag, it is passed on every call, so whether it appears depends only on
			// that helper and WriteOptions.Default2.
			ValueWriter.WriteEnum(xmlWriter, (Enum) request.LifecycleState, "State", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
