/*
 * Writes a GetEventsRequest as XML. After an optional wrapper and the shared request content, it
 * writes SubscriptionRequest as Mailbox when it is exactly an AttendeeName. It writes Watermark as
 * UserOofSettings when Watermark is exactly an OofConfiguration. The two parts are independent, so
 * either, both or neither may appear, always in that order. GetOrCreate reuses one instance per
 * namespace and element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class SetUserOofSettingsRequestWriter : ElementWriter<GetEventsRequest> 
	{
		ExchangeElement2 requestWriter;
		RoutingAddressSerializer mailboxSerializer;
		OofSettingsWriter oofSettingsWriter;

		public SetUserOofSettingsRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static SetUserOofSettingsRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SetUserOofSettingsRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SetUserOofSettingsRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SetUserOofSettingsRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetEventsRequest exchangeImpersonationObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, exchangeImpersonationObject);
            // Exact type equality means a null or derived value skips Mailbox without error. The
            // check also makes the cast below succeed.
            if ((null != exchangeImpersonationObject.SubscriptionRequest) && (exchangeImpersonationObject.SubscriptionRequest.GetType() == typeof(AttendeeName))) {
                mailboxSerializer = RoutingAddressSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                mailboxSerializer.WriteXml(xmlWriter, (AttendeeName)exchangeImpersonationObject.SubscriptionRequest);
            }
            // Watermark goes through the same exact-type gate, so only an OofConfiguration
            // instance produces UserOofSettings in the types namespace.
            if ((null != exchangeImpersonationObject.Watermark) && (exchangeImpersonationObject.Watermark.GetType() == typeof(OofConfiguration))) {
                oofSettingsWriter = OofSettingsWriter.GetOrCreate("UserOofSettings", "http://schemas.microsoft.com/exchange/services/2006/types");
                oofSettingsWriter.WriteXml(xmlWriter, (OofConfiguration)exchangeImpersonationObject.Watermark);
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
