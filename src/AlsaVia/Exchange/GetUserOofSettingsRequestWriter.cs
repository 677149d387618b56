/*
 * Writes a SubscribeRequest as XML. It writes an optional wrapper element and the shared request
 * content. When SubscriptionRequest is exactly an AttendeeName, it also writes that value as a
 * Mailbox element in the types namespace. GetOrCreate reuses the instance registered under the
 * namespace and element name, creating it on first request.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class GetUserOofSettingsRequestWriter : ElementWriter<SubscribeRequest> 
	{
		ExchangeElement2 requestWriter;
		RoutingAddressSerializer mailboxSerializer;

		public GetUserOofSettingsRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static GetUserOofSettingsRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetUserOofSettingsRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetUserOofSettingsRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetUserOofSettingsRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, SubscribeRequest setHoldOnMailboxesTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, setHoldOnMailboxesTypeObject);
            // The test uses GetType equality rather than is, so a null value or a subclass of
            // AttendeeName writes no Mailbox element. The check also guarantees the cast succeeds.
            if ((null != setHoldOnMailboxesTypeObject.SubscriptionRequest) && (setHoldOnMailboxesTypeObject.SubscriptionRequest.GetType() == typeof(AttendeeName))) {
                mailboxSerializer = RoutingAddressSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                mailboxSerializer.WriteXml(xmlWriter, (AttendeeName)setHoldOnMailboxesTypeObject.SubscriptionRequest);
            }

            // Matches the opening check, so start and end calls stay paired whether or not
            // ElementName is set.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
