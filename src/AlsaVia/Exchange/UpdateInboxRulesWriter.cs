/*
 * Writes an inbox rule update: the base content, MailboxSmtpAddress, an optional
 * RemoveOutlookRuleBlob flag, and an Operations list. Each operation is sent, by its exact runtime
 * type, to one of three cached serializers, which write DeleteRuleOperation, SetRuleOperation or
 * CreateRuleOperation elements in the types namespace. The serializer fields are set inside the
 * loop and keep whichever instance was fetched last.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes the inbox rule update body: the mailbox address, an optional flag, then the list of
    /// operations.
    /// </summary>
    internal class UpdateInboxRulesWriter : ElementWriter<GetExportStatusRequest>
    {
        
        private ExchangeElement2 baseWriter;
        
        /// <summary>
        /// Set only when a NoteAvailability entry is met. Otherwise it stays null.
        /// </summary>
        private RuleIdentitySerializer deleteRuleWriter;
        
        /// <summary>
        /// Fetched for each ScheduleAvailability entry, which is written as SetRuleOperation.
        /// </summary>
        private RuleOperationSerializer setRuleWriter;
        
        /// <summary>
        /// Fetched for each CalendarAvailability entry, which is written as CreateRuleOperation.
        /// </summary>
        private RuleChangeSerializer createRuleWriter;
        
        public UpdateInboxRulesWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// Builds the key as namespace + "/" + element. A miss constructs and registers a new
        /// writer, and later calls with that pair reuse it.
        /// </summary>
        public static UpdateInboxRulesWriter GetOrCreateUpdateInboxRules(string elementName, string xmlNamespace)
        {
            UpdateInboxRulesWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<UpdateInboxRulesWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new UpdateInboxRulesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, GetExportStatusRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base content goes first, ahead of the mailbox address and the operations.
            this.baseWriter.WriteElement(writer, request);
            // ExportId is written as MailboxSmtpAddress.
            ValueWriter.WriteString(writer, request.ExportId, "MailboxSmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // RemoveOutlookRuleBlob is sent only when IncludeErrors is true, with IncludeItemCount
            // as its value.
            if (request.IncludeErrors)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeItemCount, "RemoveOutlookRuleBlob", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // A null Tags leaves out Operations. An empty collection writes an empty Operations
            // wrapper.
            if ((request.Tags != null))
            {
                writer.WriteStartElement("m", "Operations", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Each operation's exact runtime type picks delete, set or create. An entry of any
                // other type writes nothing, and it is skipped without an error.
                foreach (AvailabilityBase operation in request.Tags)
                {
                    // The three checks are separate ifs, but GetType returns a single type, so at
                    // most one branch runs for each entry. A null entry throws
                    // NullReferenceException at GetType.
                    if ((operation.GetType() == typeof(NoteAvailability)))
                    {
                        this.deleteRuleWriter = RuleIdentitySerializer.GetOrCreate("DeleteRuleOperation", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.deleteRuleWriter.WriteXml(writer, ((NoteAvailability)(operation)));
                    }
                    if ((operation.GetType() == typeof(ScheduleAvailability)))
                    {
                        this.setRuleWriter = RuleOperationSerializer.GetOrCreate("SetRuleOperation", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.setRuleWriter.WriteXml(writer, ((ScheduleAvailability)(operation)));
                    }
                    if ((operation.GetType() == typeof(CalendarAvailability)))
                    {
                        this.createRuleWriter = RuleChangeSerializer.GetOrCreate("CreateRuleOperation", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.createRuleWriter.WriteXml(writer, ((CalendarAvailability)(operation)));
                    }
                }
                // Closes Operations after the last entry, so every operation element stays inside
                // it.
                writer.WriteEndElement();
            }
            // Closes the outer element only when the opening check wrote one.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
