/*
 * Serializes a GetPasswordPolicyRequest as common request content followed by an optional
 * ReminderItemActions list. Each ReminderAction taken from the request's PolicyScopes becomes a
 * ReminderItemAction element in the types namespace, written by ReminderUpdateSerializer.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class ReminderItemActionsWriter : ElementWriter<GetPasswordPolicyRequest> {
		private ExchangeElement2 baseWriter;
		private ReminderUpdateSerializer actionSerializer;
		public ReminderItemActionsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static ReminderItemActionsWriter Create(string elementName, string xmlNamespace) {
			ReminderItemActionsWriter writer = NamespacedObjectRegistry.FindObject<ReminderItemActionsWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new ReminderItemActionsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetPasswordPolicyRequest request) {
			// A null ElementName writes the content with no wrapper. The closing check at the end
			// mirrors this test, so the two must change together.
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// A null PolicyScopes leaves out the list element, while an empty collection still
			// writes an empty ReminderItemActions element.
			if (request.PolicyScopes != null) {
				xmlWriter.WriteStartElement("m", "ReminderItemActions", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (ReminderAction action in request.PolicyScopes) {
					actionSerializer = ReminderUpdateSerializer.GetOrCreate("ReminderItemAction", "http://schemas.microsoft.com/exchange/services/2006/types");
					actionSerializer.WriteXml(xmlWriter, action);
				}
				xmlWriter.WriteEndElement();
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
