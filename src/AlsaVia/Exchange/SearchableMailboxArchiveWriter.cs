/*
 * Writes a request made of a mailbox list and an optional SearchArchiveOnly boolean. The list
 * holds one LegacyDN string element per entry. Everything sits inside an optional outer element
 * after the shared base content, and instances are cached per namespace and element name.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes a mailbox list followed by an optional archive-only flag.
    /// </summary>
    internal class SearchableMailboxArchiveWriter : ElementWriter<GetMailboxItemsRequest>
    {
        
        /// <summary>
        /// Created once in the constructor. It writes the base content that comes before Mailboxes.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        public SearchableMailboxArchiveWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// A repeat call with the same namespace and element name returns the registered instance,
        /// so the constructor runs once for each pair.
        /// </summary>
        public static SearchableMailboxArchiveWriter GetOrCreateSearchableMailboxArchive(string elementName, string xmlNamespace)
        {
            SearchableMailboxArchiveWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<SearchableMailboxArchiveWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new SearchableMailboxArchiveWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetMailboxItemsRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base content comes first, so Mailboxes and the archive flag follow it.
            this.baseWriter.WriteElement(writer, request);
            // A null MailboxIds omits Mailboxes entirely; an empty list writes an empty wrapper.
            if ((request.MailboxIds != null))
            {
                writer.WriteStartElement("m", "Mailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Entries keep their collection order. Each becomes a LegacyDN element in the
                // types namespace inside the messages-namespace wrapper.
                foreach (string legacyDn in request.MailboxIds)
                {
                    ValueWriter.WriteString(writer, legacyDn, "LegacyDN", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // IncludeDeleted gates the element, and IncludeSubfolders supplies its value, so
            // setting the value alone sends nothing.
            if (request.IncludeDeleted)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeSubfolders, "SearchArchiveOnly", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Paired with the conditional start at the top. Both checks read ElementName, so the
            // element is opened and closed together or not at all.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
