
/*
 * Serializes a streaming subscription to XML in a fixed order: an optional wrapping element, the
 * subscribe-all flag, folder ids, event types, then the watermark. Child serializers come from
 * registry-backed GetOrCreate factories. Child elements use the "t" prefix in the types namespace.
 */
namespace AlsaVia.Exchange
{
	internal class StreamingSubscriptionRequest : ElementSerializerBase
	{
		/// <summary>
		/// These are filled in while folders are written and keep the serializer most recently
		/// fetched from the registry; the constructor does not set them.
		/// </summary>
		private DistinguishedFolderIdSerializer distinguishedFolderIdSerializer;

		private ItemIdentitySerializer folderIdSerializer;

        public StreamingSubscriptionRequest(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Uses the shared registry, keyed by namespace + "/" + name, and creates and registers a
        /// new instance only when none is found.
        /// </summary>
        public static StreamingSubscriptionRequest GetOrCreate(string elementName, string xmlNamespace)
        {
            StreamingSubscriptionRequest request = NamespacedObjectRegistry.FindObject<StreamingSubscriptionRequest>(xmlNamespace + "/" + elementName);
            if (request == null)
            {
                request = new StreamingSubscriptionRequest(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(request);
            }
            return request;
        }

        public void WriteSubscription(System.Xml.XmlWriter writer, SubscriptionBase subscription)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // SubscribeToAllFolders is written only when IsSecure is true, and its value comes
            // from IsActive.
            if (subscription.IsSecure)
            {
                ValueWriter.WriteBoolean(writer, subscription.IsActive, "SubscribeToAllFolders", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (subscription.Folders != null)
            {
                writer.WriteStartElement("t", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FolderIdentity folder in subscription.Folders)
                {
                    // The type check is an exact match, so a subclass matches neither branch, and
                    // a folder of any other type produces no output.
                    if (folder.GetType() == typeof(DistinguishedFolderIdentity))
                    {
                        this.distinguishedFolderIdSerializer = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.distinguishedFolderIdSerializer.WriteXml(writer, (DistinguishedFolderIdentity)(object)folder);
                    }
                    if (folder.GetType() == typeof(AliasEntry))
                    {
                        this.folderIdSerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.folderIdSerializer.WriteXml(writer, (AliasEntry)(object)folder);
                    }
                }
                // Closes FolderIds: an empty collection gives an empty FolderIds element, while a
                // null one leaves the element out.
                writer.WriteEndElement();
            }
            if (subscription.EventTypes != null)
            {
                writer.WriteStartElement("t", "EventTypes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NotificationEventTypeType notificationEventTypeType in subscription.EventTypes)
                {
                    // Each event type becomes its own EventType child of EventTypes.
                    ValueWriter.WriteEnum(writer, notificationEventTypeType, "EventType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // Url is passed on every call as the Watermark element, after both collections.
            ValueWriter.WriteNullableString(writer, subscription.Url, "Watermark", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // This mirrors the conditional start at the top, so the wrapper is closed only if it
            // was opened.
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
