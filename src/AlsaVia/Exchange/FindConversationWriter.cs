/*
 * Serializes a FindItemRequest into a conversation-search XML element. It first writes the shared
 * base content, then optional children in a fixed order: an ItemShape built from ItemParentFolder,
 * a FoldersToIgnore list, MaxItemsToReturn, SortOrder, MailboxScope and a Conversations list. Each
 * optional child is guarded either by a null check on its source or by a boolean flag on the
 * request. The writer itself is cached per namespace and element name in NamespacedObjectRegistry,
 * and child serializers are looked up from their own caches whenever their branch runs.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    internal class FindConversationWriter : ElementWriter<FindItemRequest>
    {
        
        /// <summary>
        /// Resolved once in the constructor with a null element name and the same namespace; unlike
        /// the other writer fields it is never reassigned.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        /// <summary>
        /// Not resolved up front; each writer field below is reassigned from its GetOrCreate cache
        /// every time its branch in WriteContent runs.
        /// </summary>
        private ItemResponseShapeWriter itemShapeWriter;
        
        private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
        
        private ItemIdentitySerializer folderIdWriter;
        
        private ConversationSyncWriter conversationWriter;
        
        public FindConversationWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static FindConversationWriter GetOrCreateFindConversation(string elementName, string xmlNamespace)
        {
            // The lookup key joins namespace and element name with a slash, so namespace "ns" and
            // element "FindConversation" give "ns/FindConversation"; on a miss a new writer is
            // built and registered so later lookups can return it.
            FindConversationWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<FindConversationWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new FindConversationWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, FindItemRequest request)
        {
            // With a null ElementName no wrapper is opened and the children go straight into
            // whatever element the caller has open; the matching check at the end must stay in
            // step with this one.
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content is written before any optional child, so it always comes first inside
            // the element.
            this.baseWriter.WriteElement(writer, request);
            if ((request.ItemParentFolder != null))
            {
                // The ItemShape child is taken from ItemParentFolder and written only when that
                // value is non-null.
                this.itemShapeWriter = ItemResponseShapeWriter.GetOrCreate("ItemShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.itemShapeWriter.WriteXml(writer, request.ItemParentFolder);
            }
            if ((request.ItemShape != null))
            {
                // A non-null but empty ItemShape collection still produces an empty
                // FoldersToIgnore element.
                writer.WriteStartElement("m", "FoldersToIgnore", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (FolderIdentity folder in request.ItemShape)
                {
                    // The check is an exact type match, so an element whose runtime type is
                    // neither DistinguishedFolderIdentity nor AliasEntry, including a subclass of
                    // either, is skipped silently.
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
            // MaxItemsToReturn depends only on IncludeDuplicates: with MaxResults 50 and the flag
            // false, nothing is written.
            if (request.IncludeDuplicates)
            {
                ValueWriter.WriteInt32(writer, request.MaxResults, "MaxItemsToReturn", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // SortOrder is emitted only when IncludeArchive is true, and MailboxScope below only
            // when IncludeHidden is true.
            if (request.IncludeArchive)
            {
                ValueWriter.WriteEnum(writer, request.SortOrder, "SortOrder", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (request.IncludeHidden)
            {
                ValueWriter.WriteEnum(writer, request.SearchLocation, "MailboxScope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if ((request.SortFields != null))
            {
                // Each RawContent in SortFields becomes one Conversation child in the types
                // namespace, in enumeration order.
                writer.WriteStartElement("m", "Conversations", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (RawContent conversation in request.SortFields)
                {
                    this.conversationWriter = ConversationSyncWriter.GetOrCreate("Conversation", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.conversationWriter.WriteXml(writer, conversation);
                }
                writer.WriteEndElement();
            }
            // Closes the wrapper opened at the start; with a null ElementName nothing was opened,
            // so nothing is closed.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
