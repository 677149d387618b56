/*
 * Writes a GetOofSettingsRequest as XML. It writes an optional wrapper and the shared request
 * content, then the Mailbox property through a MailboxSerializer as a Mailbox element in the
 * messages namespace, omitted when null. GetOrCreate reuses a registered instance per namespace
 * and element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class MailboxLookupRequestWriter : ElementWriter<GetOofSettingsRequest> 
	{
		ExchangeElement2 requestWriter;
		MailboxSerializer mailboxSerializer;

		public MailboxLookupRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static MailboxLookupRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    // For example, namespace "ns" and name "MailboxLookup" give the key "ns/MailboxLookup". A miss
    // constructs a new writer and registers it.
    MailboxLookupRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<MailboxLookupRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new MailboxLookupRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetOofSettingsRequest getImItemListTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getImItemListTypeObject);
            // Only a null check gates Mailbox here, so a value of any subtype is passed to the
            // serializer.
            if (null != getImItemListTypeObject.Mailbox) {
                mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/messages");
                mailboxSerializer.WriteXml(xmlWriter, getImItemListTypeObject.Mailbox);
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
