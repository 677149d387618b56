/*
 * Serializes a GetAttachmentsRequest as a streaming-events request. It writes the base request
 * fields, an optional SubscriptionIds list built from AttachmentIds, then MaxSize as an integer
 * element. The single field is set in the constructor, so a cached instance from GetOrCreate can
 * be reused for any number of requests in turn.
 */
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
		ExchangeElement2 requestWriter;

		public SubscribeRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// The lookup key joins namespace and element name with a slash; for example, GetOrCreate("X", ns)
/// is found under ns + "/X".
/// </summary>
public static SubscribeRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SubscribeRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SubscribeRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SubscribeRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetAttachmentsRequest getStreamingEventsRequestTypeObject) {
            // Only a non-null ElementName opens a wrapper, and the check at the end closes it
            // again.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getStreamingEventsRequestTypeObject);
            // Each AttachmentIds string becomes a SubscriptionId in the types namespace; a null
            // list leaves out SubscriptionIds.
            if (null != getStreamingEventsRequestTypeObject.AttachmentIds) {
                // An empty AttachmentIds list still produces an empty SubscriptionIds element,
                // unlike null. Each entry goes through WriteNullableString, so a null entry is
                // left to the value writer.
                xmlWriter.WriteStartElement("m", "SubscriptionIds",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string array in getStreamingEventsRequestTypeObject.AttachmentIds) {
                    ValueWriter.WriteNullableString(xmlWriter, array,
                                                        "SubscriptionId",
                                                        "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                // Closes SubscriptionIds so that ConnectionTimeout is written as its sibling
                // rather than inside the list.
                xmlWriter.WriteEndElement();
            }
            // MaxSize is written as ConnectionTimeout after the subscription ids.
            ValueWriter.WriteInt(xmlWriter, getStreamingEventsRequestTypeObject.MaxSize,
                                                "ConnectionTimeout",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
