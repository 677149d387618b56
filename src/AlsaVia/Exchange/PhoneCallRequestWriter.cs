/*
 * Writes a GetClientExtensionRequest as XML. It writes an optional wrapper element and the shared
 * request content from an ExchangeElement2. When Extension is non-null, it then writes Extension
 * as a PhoneCallId element in the messages namespace. GetOrCreate hands out one registered
 * instance per namespace and element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class PhoneCallRequestWriter : ElementWriter<GetClientExtensionRequest> 
	{
		ExchangeElement2 requestWriter;
		PhoneCallIdSerializer phoneCallIdSerializer;

		public PhoneCallRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Fetched once in the constructor with a null element name. The phoneCallIdSerializer,
			// by contrast, is fetched at write time.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static PhoneCallRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    PhoneCallRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<PhoneCallRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new PhoneCallRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetClientExtensionRequest endUserMailboxMoveTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, endUserMailboxMoveTypeObject);
            // A null Extension writes nothing between the shared content and the closing tag.
            if (null != endUserMailboxMoveTypeObject.Extension) {
                phoneCallIdSerializer = PhoneCallIdSerializer.GetOrCreate("PhoneCallId",
                                                  "http://schemas.microsoft.com/exchange/services/2006/messages");
                phoneCallIdSerializer.WriteXml(xmlWriter, endUserMailboxMoveTypeObject.Extension);
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
