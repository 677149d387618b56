/*
 * Serializes a GetCustomDataRequest as a subscribe request. It writes the base request fields,
 * then at most one subscription element picked by the exact runtime type of Payload. Three type
 * checks run in turn, and since an object has a single runtime type, no more than one of them can
 * pass. The output therefore never holds two subscription elements. The chosen serializer is
 * fetched through its own GetOrCreate on each call and kept in the matching field.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  SubscribeRequestType
	/// </summary>
	internal class SubscriptionRequestWriter : ElementWriter<GetCustomDataRequest> 
	{
		/// <summary>
		/// Writes a subscribe request, choosing push, pull or streaming by the exact runtime type
		/// of Payload.
		/// </summary>
		ExchangeElement2 requestWriter;
		/// <summary>
		/// These three fields hold the last serializer fetched in WriteXml. They start null and are
		/// overwritten each time their branch runs.
		/// </summary>
		StatusSubscriptionSerializer pushSerializer;
		TimeoutSettingsSerializer pullSerializer;
		NotificationSubscriptionSerializer streamingSerializer;

		public SubscriptionRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// Returns the cached writer for namespace + "/" + elementName, constructing and registering it
/// only when the lookup comes back null.
/// </summary>
public static SubscriptionRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SubscriptionRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SubscriptionRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SubscriptionRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetCustomDataRequest subscribeRequestTypeObject) {
            // Skipped when ElementName is null; in that case the subscription element is written
            // straight into the caller's current element.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, subscribeRequestTypeObject);
            // A null Payload writes no subscription element, and a Payload of any other type,
            // subclasses included, also writes nothing.
            if (null != subscribeRequestTypeObject.Payload) {
                // This is an exact type comparison, so a PushSubscription subclass fails this
                // check and falls through all three branches.
                if (subscribeRequestTypeObject.Payload.GetType() == typeof(PushSubscription)) {
                    pushSerializer = StatusSubscriptionSerializer.GetOrCreate("PushSubscriptionRequest",
                                                      "http://schemas.microsoft.com/exchange/services/2006/messages");
                    pushSerializer.WriteXml(xmlWriter,
                                          (PushSubscription) subscribeRequestTypeObject.Payload);
                }
                // PollSubscription is written as PullSubscriptionRequest.
                if (subscribeRequestTypeObject.Payload.GetType() == typeof(PollSubscription)) {
                    pullSerializer = TimeoutSettingsSerializer.GetOrCreate("PullSubscriptionRequest",
                                                      "http://schemas.microsoft.com/exchange/services/2006/messages");
                    pullSerializer.WriteXml(xmlWriter,
                                          (PollSubscription) subscribeRequestTypeObject.Payload);
                }
                // Only an exact SubscriptionRequest is written as StreamingSubscriptionRequest.
                if (subscribeRequestTypeObject.Payload.GetType() == typeof(SubscriptionRequest)) {
                    streamingSerializer = NotificationSubscriptionSerializer.GetOrCreate("StreamingSubscriptionRequest",
                                                      "http://schemas.microsoft.com/exchange/services/2006/messages");
                    streamingSerializer.WriteXml(xmlWriter,
                                          (SubscriptionRequest) subscribeRequestTypeObject.Payload);
                }
            }

            // Closes the wrapper opened at the top. The two ElementName checks must stay identical
            // or the tags will not pair.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
