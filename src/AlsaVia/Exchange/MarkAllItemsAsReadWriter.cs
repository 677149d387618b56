/*
 * Serializes a FindMailboxItemsRequest into an XML element that marks items as read. It writes the
 * shared base content, then ReadFlag and SuppressReadReceipts on every call, then an optional
 * FolderIds list built from ItemShape. Each folder entry is written with a distinguished-folder or
 * folder-id serializer, chosen by its exact runtime type. Instances are cached per namespace and
 * element name in NamespacedObjectRegistry.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    internal class MarkAllItemsAsReadWriter : ElementWriter<FindMailboxItemsRequest>
    {
        
        /// <summary>
        /// Resolved once in the constructor; the two folder writers below are reassigned from their
        /// caches inside the loop.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
        
        private ItemIdentitySerializer folderIdWriter;
        
        public MarkAllItemsAsReadWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static MarkAllItemsAsReadWriter GetOrCreateMarkAllItemsAsRead(string elementName, string xmlNamespace)
        {
            // The key has the form namespace + "/" + elementName; a miss creates and registers a
            // new writer.
            MarkAllItemsAsReadWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<MarkAllItemsAsReadWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new MarkAllItemsAsReadWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, FindMailboxItemsRequest request)
        {
            if ((this.ElementName != null))
            {
                // A null ElementName writes the children without a wrapper; the closing check at
                // the end mirrors this.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            // ReadFlag takes IncludeSubfolders and SuppressReadReceipts takes IncludeDeleted;
            // neither is guarded, so both appear in every output.
            ValueWriter.WriteBoolean(writer, request.IncludeSubfolders, "ReadFlag", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, request.IncludeDeleted, "SuppressReadReceipts", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((request.ItemShape != null))
            {
                // A non-null but empty ItemShape still produces an empty FolderIds element.
                writer.WriteStartElement("m", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (FolderIdentity folder in request.ItemShape)
                {
                    // Only exact DistinguishedFolderIdentity or AliasEntry instances are written;
                    // any other runtime type, subclasses included, adds nothing to the list.
                    if ((folder.GetType() == typeof(DistinguishedFolderIdentity)))
                    {
                        this.distinguishedFolderIdWriter = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.distinguishedFolderIdWriter.WriteXml(writer, ((DistinguishedFolderIdentity)(folder)));
                    }
                    if ((folder.GetType() == typeof(AliasEntry)))
                    {
                        this.folderIdWriter = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.folderIdWriter.WriteXml(writer, ((AliasEntry)(folder)));
                    }
                }
                writer.WriteEndElement();
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
