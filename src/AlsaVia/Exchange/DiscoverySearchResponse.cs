/*
 * Serializes a MailboxSearchResponse2: the shared response-message content first, then an
 * m:DiscoverySearchConfigurations list. Each MailboxSearchEntry in that list is written by
 * DiscoverySearchConfiguration. The response-message writer is fetched once in the constructor and
 * reused for every call, while the configuration writer is fetched for each entry.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DiscoverySearchResponse : ElementWriter<MailboxSearchResponse2>
	{
		ResponseMessageSerializer2 responseMessageWriter;
		DiscoverySearchConfiguration configurationWriter;

		public DiscoverySearchResponse(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{
			// Requested with a null element name and this writer's own namespace, once per
			// instance. In the ElementWriter pattern shown here, a null name means no wrapper
			// element of its own.
			responseMessageWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static DiscoverySearchResponse GetOrCreate(string elementName, string xmlNamespace)
		{
			DiscoverySearchResponse instance = NamespacedObjectRegistry.FindObject<DiscoverySearchResponse>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new DiscoverySearchResponse(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, MailboxSearchResponse2 response)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			// Written before the configurations list, so the response-message children come first
			// in the output.
			responseMessageWriter.WriteContent(writer, response);

			// A null Mailboxes list leaves out the DiscoverySearchConfigurations element. An empty
			// list writes it with no children.
			if (response.Mailboxes != null)
			{
				writer.WriteStartElement("m", "DiscoverySearchConfigurations", "http://schemas.microsoft.com/exchange/services/2006/messages");

				foreach (MailboxSearchEntry entry in response.Mailboxes) {
					configurationWriter = DiscoverySearchConfiguration.GetOrCreate("DiscoverySearchConfiguration", "http://schemas.microsoft.com/exchange/services/2006/types");
					configurationWriter.WriteContent(writer, entry);
				}

				writer.WriteEndElement();
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
