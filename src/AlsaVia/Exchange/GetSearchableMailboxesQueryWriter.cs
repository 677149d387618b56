/*
 * Writes the searchable mailboxes query. Inside an optional outer element it puts the base
 * content, a SearchFilter string, and an ExpandGroupMembership boolean that is present only when
 * its gating flag is set. Instances are cached per namespace and element name and reused across
 * calls.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the searchable mailboxes query: a filter, then an optional group-expansion flag.
    /// </summary>
    internal class GetSearchableMailboxesQueryWriter : ElementWriter<GetSearchKeyRequest>
    {
        
        /// <summary>
        /// Obtained once in the constructor. It writes the base content ahead of the filter.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        public GetSearchableMailboxesQueryWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// Returns the registered writer for "namespace/element" when there is one. Otherwise it
        /// creates and registers a writer, so only the first call for a pair constructs an object.
        /// </summary>
        public static GetSearchableMailboxesQueryWriter GetOrCreateGetSearchableMailboxesQuery(string elementName, string xmlNamespace)
        {
            GetSearchableMailboxesQueryWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<GetSearchableMailboxesQueryWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new GetSearchableMailboxesQueryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetSearchKeyRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Writing the base content first keeps SearchFilter and the optional flag after it.
            this.baseWriter.WriteElement(writer, request);
            // SearchKey is passed as the value of SearchFilter.
            ValueWriter.WriteString(writer, request.SearchKey, "SearchFilter", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // ExpandGroupMembership is sent only when IncludeArchive is true, carrying the value
            // of IncludeDeleted.
            if (request.IncludeArchive)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeDeleted, "ExpandGroupMembership", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Closes the outer element under the same ElementName condition that opened it.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
