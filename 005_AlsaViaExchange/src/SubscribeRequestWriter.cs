using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  GetStreamingEventsRequestType
	/// </summary>
	internal class SubscribeRequestWriter : ElementWriter<GetAttachmentsRequest> 
	{
		/// <summary>
		/// Writes a streaming-events request from a GetAttachmentsRequest.
		/// </summary>
		BaseRequestWriter requestWriter;

		public SubscribeRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = BaseRequestWriter.smethod_0(null, xmlNamespace);
		}

public static SubscribeRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SubscribeRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SubscribeRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SubscribeRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetAttachmentsRequest getStreamingEventsRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.method_0(xmlWriter, getStreamingEventsRequestTypeObject);
            // Each AttachmentIds string becomes a SubscriptionId in the types namespace; a null
            // list leaves out SubscriptionIds.
            if (null != getStreamingEventsRequestTypeObject.AttachmentIds) {
                xmlWriter.WriteStartElement("m", "SubscriptionIds",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string array in getStreamingEventsRequestTypeObject.AttachmentIds) {
                    AlsaVia.Exchange.ValueWriter.method_6(xmlWriter, array,
                                                        "SubscriptionId",
                                                        "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            // MaxSize is written as ConnectionTimeout after the subscription ids.
            AlsaVia.Exchange.ValueWriter.method_1(xmlWriter, getStreamingEventsRequestTypeObject.MaxSize,
                                                "ConnectionTimeout",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
