/*
 * Writes a hold status request as an optional outer element holding the base content and one
 * HoldId value. Callers get a cached instance for each namespace and element name through the
 * static factory.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the hold status request: the base content, then the single HoldId.
    /// </summary>
    internal class GetHoldOnMailboxesWriter : ElementWriter<GetHoldStatusRequest>
    {
        
        /// <summary>
        /// Built in the constructor and reused on every call. It places the shared base content
        /// ahead of HoldId.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        public GetHoldOnMailboxesWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// A second call with the same namespace and element name finds the registered instance and
        /// returns it instead of constructing another.
        /// </summary>
        public static GetHoldOnMailboxesWriter GetOrCreateGetHoldOnMailboxes(string elementName, string xmlNamespace)
        {
            GetHoldOnMailboxesWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<GetHoldOnMailboxesWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new GetHoldOnMailboxesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetHoldStatusRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base content is written first, so any elements it produces come before HoldId.
            this.baseWriter.WriteElement(writer, request);
            // HoldId is the only field sent, so the request carries nothing else beyond the base
            // content.
            ValueWriter.WriteString(writer, request.HoldId, "HoldId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // This end is tied to the start at the top, and an outer element exists only when
            // ElementName is set.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
