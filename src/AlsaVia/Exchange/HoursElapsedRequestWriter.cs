/*
 * Writes a GetPhoneCallInfoRequest as XML. After an optional wrapper and the shared request
 * content, it writes CallId as a ConfigurationObject string and Timeout as a
 * HoursElapsedSinceLastModified integer, both in the messages namespace. GetOrCreate returns one
 * instance per namespace and element name from NamespacedObjectRegistry.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class HoursElapsedRequestWriter : ElementWriter<GetPhoneCallInfoRequest> 
	{
		ExchangeElement2 requestWriter;

		public HoursElapsedRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Built with a null element name. WriteXml calls it before the two value elements, so
			// the shared content leads.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static HoursElapsedRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    HoursElapsedRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<HoursElapsedRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new HoursElapsedRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetPhoneCallInfoRequest getAttachmentTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getAttachmentTypeObject);
            ValueWriter.WriteNullableString(xmlWriter, getAttachmentTypeObject.CallId,
                                                "ConfigurationObject",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Timeout is written on every call, after ConfigurationObject. This method applies no
            // check to its value.
            ValueWriter.WriteInt(xmlWriter, getAttachmentTypeObject.Timeout,
                                                "HoursElapsedSinceLastModified",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
