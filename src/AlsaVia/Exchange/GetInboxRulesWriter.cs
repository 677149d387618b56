/*
 * Writes the get inbox rules request. Inside an optional outer element it puts the shared base
 * content, then a single MailboxSmtpAddress value taken from the request's SearchId. Instances are
 * cached per namespace and element name and reused across calls.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the get inbox rules request: only a mailbox address after the base content.
    /// </summary>
    internal class GetInboxRulesWriter : ElementWriter<DeleteDiscoverySearchRequest>
    {
        
        /// <summary>
        /// Created once in the constructor. It writes the base content that comes before the
        /// mailbox address.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        public GetInboxRulesWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// Builds the registry key from the namespace, a slash and the element name. It constructs
        /// and registers a writer only when none is found.
        /// </summary>
        public static GetInboxRulesWriter GetOrCreateGetInboxRules(string elementName, string xmlNamespace)
        {
            GetInboxRulesWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<GetInboxRulesWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new GetInboxRulesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, DeleteDiscoverySearchRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base content has to come first so that MailboxSmtpAddress follows it in the
            // output.
            this.baseWriter.WriteElement(writer, request);
            // SearchId is written as MailboxSmtpAddress.
            ValueWriter.WriteString(writer, request.SearchId, "MailboxSmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // The same ElementName test as the opening check keeps the start and end elements
            // paired.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
