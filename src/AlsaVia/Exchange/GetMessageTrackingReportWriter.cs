/*
 * Writes a message tracking report request. After the base content it writes Scope,
 * ReportTemplate, an optional RecipientFilter, MessageTrackingReportId, an optional
 * ReturnQueueEvents flag, DiagnosticsLevel, and an optional Properties list, in that order. Nested
 * parts are passed to other writers: a cached MailboxSerializer for the recipient, and a
 * TrackingPropertyWriter obtained for each property inside the loop. Each of those fields is
 * assigned just before it is used.
 */
namespace AlsaVia.Exchange
{
    using System.IO;
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the message tracking report request body.
    /// </summary>
    internal class GetMessageTrackingReportWriter : ElementWriter<GetMessageTrackingReportRequest>
    {
        
        private ExchangeElement2 baseWriter;
        
        /// <summary>
        /// Assigned only when the request has a recipient, so it stays null until such a request is
        /// written.
        /// </summary>
        private MailboxSerializer recipientFilterWriter;
        
        /// <summary>
        /// Assigned again on every pass of the properties loop. After a call it refers to the
        /// writer used for the last property.
        /// </summary>
        private TrackingPropertyWriter propertyWriter;
        
        public GetMessageTrackingReportWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static GetMessageTrackingReportWriter GetOrCreateGetMessageTrackingReport(string elementName, string xmlNamespace)
        {
            GetMessageTrackingReportWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<GetMessageTrackingReportWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new GetMessageTrackingReportWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetMessageTrackingReportRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            // MessageId goes out as Scope, Domain as MessageTrackingReportId and Subject as
            // DiagnosticsLevel.
            ValueWriter.WriteString(writer, request.MessageId, "Scope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // ReportTemplate is an enum passed every time with no presence flag, so its current
            // value, including a default, always reaches ValueWriter.
            ValueWriter.WriteEnum(writer, request.ReportTemplate, "ReportTemplate", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // A null Recipient leaves out RecipientFilter entirely. When one is present, the
            // element name comes from the name given to GetOrCreate.
            if ((request.Recipient != null))
            {
                this.recipientFilterWriter = MailboxSerializer.GetOrCreate("RecipientFilter", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.recipientFilterWriter.WriteXml(writer, request.Recipient);
            }
            ValueWriter.WriteString(writer, request.Domain, "MessageTrackingReportId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // ReturnQueueEvents carries IncludeDetails, but only when IncludeHeaders is set.
            if (request.IncludeHeaders)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeDetails, "ReturnQueueEvents", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            ValueWriter.WriteString(writer, request.Subject, "DiagnosticsLevel", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // A null Attachments leaves out Properties. An empty collection still writes an empty
            // Properties wrapper.
            if ((request.Attachments != null))
            {
                writer.WriteStartElement("m", "Properties", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (AliasEntry2 property in request.Attachments)
                {
                    // Create is called with an empty element name, so the property writer is left
                    // to choose each element name itself.
                    this.propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.propertyWriter.WriteXml(writer, property);
                }
                // Closes Properties once all entries are written, so each property element sits
                // inside the wrapper.
                writer.WriteEndElement();
            }
            // This end pairs with the start written only when ElementName is non-null.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
