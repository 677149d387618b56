/*
 * Writes a GetDelegateRequest as XML. After an optional wrapper element and the shared request
 * content, it writes the Mailbox value as SubscriptionId and the Delegate value as Watermark, both
 * through WriteNullableString in the messages namespace. GetOrCreate returns the instance
 * registered under the namespace and element name, creating and registering one when none exists.
 */
using System;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  GetEventsRequestType
	/// </summary>
	internal class GetEventsRequestWriter : ElementWriter<GetDelegateRequest> 
	{
		ExchangeElement2 requestWriter;

		public GetEventsRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static GetEventsRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetEventsRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetEventsRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetEventsRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetDelegateRequest getEventsRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            // The shared content is written before the two string elements, and SubscriptionId
            // precedes Watermark. Reordering these calls changes the element order in the output.
            requestWriter.WriteElement(xmlWriter, getEventsRequestTypeObject);
            ValueWriter.WriteNullableString(xmlWriter, getEventsRequestTypeObject.Mailbox,
                                                "SubscriptionId",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteNullableString(xmlWriter, getEventsRequestTypeObject.Delegate,
                                                "Watermark",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Closes the wrapper only when one was opened, so start and end calls stay balanced
            // when ElementName is null.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
