/*
 * Serializes a FindPagedItemRequest into an XML element that lists searchable mailboxes. It writes
 * the shared base content, then an optional Mailboxes list of LegacyDN strings, PageSize,
 * PageItemReference, PageDirection and SearchArchiveOnly in that fixed order. Three of these are
 * gated by boolean flags on the request. Instances are cached per namespace and element name in
 * NamespacedObjectRegistry.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    internal class FindSearchableMailboxesWriter : ElementWriter<FindPagedItemRequest>
    {
        
        private ExchangeElement2 baseWriter;
        
        public FindSearchableMailboxesWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static FindSearchableMailboxesWriter GetOrCreateFindSearchableMailboxes(string elementName, string xmlNamespace)
        {
            // The key is namespace + "/" + elementName; on a miss a new writer is created and
            // registered for later lookups.
            FindSearchableMailboxesWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<FindSearchableMailboxesWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new FindSearchableMailboxesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, FindPagedItemRequest request)
        {
            // With a null ElementName the children are written into the caller's open element, and
            // the matching end check skips the close.
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            if ((request.FolderIds != null))
            {
                // The Mailboxes wrapper is in the messages namespace, while each LegacyDN child
                // uses the types namespace; an empty FolderIds list gives an empty Mailboxes
                // element.
                writer.WriteStartElement("m", "Mailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string legacyDn in request.FolderIds)
                {
                    ValueWriter.WriteString(writer, legacyDn, "LegacyDN", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // PageSize depends on IncludeTotalCount, not on PageSize itself; PageItemReference
            // below has no guard.
            if (request.IncludeTotalCount)
            {
                ValueWriter.WriteInt32(writer, request.PageSize, "PageSize", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            ValueWriter.WriteString(writer, request.PagingCursor, "PageItemReference", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // PageDirection is written only when IncludeLastItem is true.
            if (request.IncludeLastItem)
            {
                ValueWriter.WriteEnum(writer, request.PageDirection, "PageDirection", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // SearchArchiveOnly carries IncludeArchive but is written only when IncludeHidden is
            // true, so a true IncludeArchive with IncludeHidden false emits nothing.
            if (request.IncludeHidden)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeArchive, "SearchArchiveOnly", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
