/*
 * Serializes a HoldStatusResponse as the shared response-message content. When HoldInfo is set, it
 * follows that with a messages-namespace MailboxHoldResult element produced by
 * MailboxHoldResultWriter. The response-message writer is fixed at construction, and the
 * hold-result writer is looked up only on calls that need it.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxHoldResponse : ElementWriter<HoldStatusResponse>
	{
		ResponseMessageSerializer2 responseMessageWriter;
		MailboxHoldResultWriter holdResultWriter;

		public MailboxHoldResponse(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{
			// Requested with a null element name under this writer's namespace, once per instance.
			responseMessageWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static MailboxHoldResponse GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxHoldResponse instance = NamespacedObjectRegistry.FindObject<MailboxHoldResponse>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxHoldResponse(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, HoldStatusResponse response)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			responseMessageWriter.WriteContent(writer, response);

			// With HoldInfo null, no MailboxHoldResult element is written at all, but the
			// response-message part is still emitted.
			if (response.HoldInfo != null)
			{
				holdResultWriter = MailboxHoldResultWriter.GetOrCreate("MailboxHoldResult", "http://schemas.microsoft.com/exchange/services/2006/messages");
				holdResultWriter.WriteXml(writer, response.HoldInfo);
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
