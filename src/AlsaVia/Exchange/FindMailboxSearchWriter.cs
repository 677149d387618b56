/*
 * Serializes a SearchMailboxesRequest into a mailbox-search XML element. It writes the shared base
 * content, then SearchQueries, ResultType, an optional preview shape, SortBy, Language,
 * Deduplication, PageSize, PageItemReference and PageDirection in that fixed order. Some children
 * are always written; the rest depend on a null check or a boolean flag on the request. The writer
 * is cached per namespace and element name, and child writers are fetched from their caches each
 * time their branch runs.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    internal class FindMailboxSearchWriter : ElementWriter<SearchMailboxesRequest>
    {
        
        /// <summary>
        /// Resolved once in the constructor with a null element name; the other writer fields are
        /// reassigned inside WriteContent.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        private MailboxQuery mailboxQueryWriter;
        
        private ItemPreviewWriter previewShapeWriter;
        
        private SortOrderWriter sortByWriter;
        
        public FindMailboxSearchWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static FindMailboxSearchWriter GetOrCreateFindMailboxSearch(string elementName, string xmlNamespace)
        {
            // The key has the form namespace + "/" + elementName; a miss creates and registers a
            // new writer.
            FindMailboxSearchWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<FindMailboxSearchWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new FindMailboxSearchWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, SearchMailboxesRequest request)
        {
            // A null ElementName writes the children without a wrapper, and the closing check at
            // the end skips WriteEndElement to match.
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            if ((request.Mailboxes != null))
            {
                writer.WriteStartElement("m", "SearchQueries", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Each SearchMailboxResult in Mailboxes is passed to the MailboxQuery writer's
                // WriteContent, one per entry, inside a single SearchQueries element.
                foreach (SearchMailboxResult mailboxQuery in request.Mailboxes)
                {
                    this.mailboxQueryWriter = MailboxQuery.GetOrCreate("MailboxQuery", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxQueryWriter.WriteContent(writer, mailboxQuery);
                }
                writer.WriteEndElement();
            }
            // ResultType has no guard and is written on every call.
            ValueWriter.WriteEnum(writer, request.ResultType, "ResultType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((request.Preview != null))
            {
                this.previewShapeWriter = ItemPreviewWriter.GetOrCreate("PreviewItemResponseShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.previewShapeWriter.WriteXml(writer, request.Preview);
            }
            if ((request.SearchScope != null))
            {
                // SortBy is produced from SearchScope, and only when SearchScope is non-null.
                this.sortByWriter = SortOrderWriter.GetOrCreate("SortBy", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.sortByWriter.WriteContent(writer, request.SearchScope);
            }
            // The Language element takes its value from request.Query and is written on every
            // call, as is PageItemReference from PagingCursor below.
            ValueWriter.WriteString(writer, request.Query, "Language", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if (request.IncludeStatistics)
            {
                // Deduplication carries PreviewItemResponse but is written only when
                // IncludeStatistics is true.
                ValueWriter.WriteBoolean(writer, request.PreviewItemResponse, "Deduplication", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (request.IncludeDuplicates)
            {
                // PageSize is emitted only when IncludeDuplicates is true, and PageDirection below
                // only when SortResults is true.
                ValueWriter.WriteInt32(writer, request.PageSize, "PageSize", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            ValueWriter.WriteString(writer, request.PagingCursor, "PageItemReference", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if (request.SortResults)
            {
                ValueWriter.WriteEnum(writer, request.PageDirection, "PageDirection", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
