/*
 * Writes a discovery search settings request as XML. It writes an optional outer element, then the
 * shared base content, then SearchId, then up to two booleans, each gated by its own flag. Callers
 * get a cached instance through the static factory. WriteContent writes straight to the caller's
 * XmlWriter and keeps no request data between calls.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the discovery search settings request: SearchId, then two optional flags.
    /// </summary>
    internal class GetDiscoverySearchConfigurationWriter : ElementWriter<GetDiscoverySearchRequest>
    {
        
        /// <summary>
        /// Set up once in the constructor. It writes the shared base content, which always comes
        /// before SearchId.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        public GetDiscoverySearchConfigurationWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// Looks up the key built as namespace + "/" + element. For example, namespace "urn:a" and
        /// element "Get" give "urn:a/Get". On a miss it builds and registers a new writer, so later
        /// calls with the same pair return that object.
        /// </summary>
        public static GetDiscoverySearchConfigurationWriter GetOrCreateGetDiscoverySearchConfiguration(string elementName, string xmlNamespace)
        {
            GetDiscoverySearchConfigurationWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<GetDiscoverySearchConfigurationWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new GetDiscoverySearchConfigurationWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetDiscoverySearchRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            // SearchId is passed even when it is null, and ValueWriter decides whether any element
            // results. It is written before both booleans, so it stays the first request-specific
            // child.
            ValueWriter.WriteString(writer, request.SearchId, "SearchId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Each boolean has its own presence flag. IncludeQuery gates ExpandGroupMembership,
            // whose value comes from IncludeStatistics.
            if (request.IncludeQuery)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeStatistics, "ExpandGroupMembership", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // InPlaceHoldConfigurationOnly takes its value from IncludeMailboxes and is written
            // only when IncludeHoldStatus is set.
            if (request.IncludeHoldStatus)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeMailboxes, "InPlaceHoldConfigurationOnly", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Closes the outer element opened at the top. Both checks read the same ElementName,
            // so a start is never left without its end.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
