/*
 * Writes a mailbox search query. After the base content it writes the mailbox, keyword, sender and
 * recipient lists, the query language, an optional date range, message kinds, and three optional
 * booleans, in that order. A list gets its wrapper only when its property is non-null, so an empty
 * list produces an empty wrapper. Mailbox entries go to a cached UserMailboxWriter, while strings,
 * dates and enums go through ValueWriter.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;
    
    
    
    /// <summary>
    /// Writes a mailbox search query body. List properties become wrapper elements holding string
    /// children, and each date or flag has its own presence flag.
    /// </summary>
    internal class MailboxSearchQueryWriter : ElementWriter<ExportItemsRequest>
    {
        
        /// <summary>
        /// Set up in the constructor. It writes the shared base content before every query field.
        /// </summary>
        private ExchangeElement2 baseWriter;
        
        /// <summary>
        /// Fetched again on every pass of the mailbox loop. It stays null until a request with
        /// ItemIds is written, and afterwards it keeps the last instance fetched.
        /// </summary>
        private UserMailboxWriter userMailboxWriter;
        
        public MailboxSearchQueryWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// The key joins namespace and element with a slash, for example "urn:a" and "Query" give
        /// "urn:a/Query". Only a miss constructs and registers a new writer.
        /// </summary>
        public static MailboxSearchQueryWriter GetOrCreateMailboxSearchQuery(string elementName, string xmlNamespace)
        {
            MailboxSearchQueryWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<MailboxSearchQueryWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new MailboxSearchQueryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, ExportItemsRequest request)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base content comes first. Every request-specific element after it follows the
            // order of the calls below.
            this.baseWriter.WriteElement(writer, request);
            // ItemIds fill Mailboxes, MailboxIds fill Keywords, FolderIds fill Senders and
            // SenderAddresses fill Recipients. Swapping any of these sends the data under the
            // wrong element.
            if ((request.ItemIds != null))
            {
                writer.WriteStartElement("m", "Mailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Each SearchProgress is written under the UserMailbox name in the types
                // namespace, while its Mailboxes wrapper sits in the messages namespace.
                foreach (SearchProgress userMailbox in request.ItemIds)
                {
                    this.userMailboxWriter = UserMailboxWriter.GetOrCreate("UserMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.userMailboxWriter.WriteXml(writer, userMailbox);
                }
                writer.WriteEndElement();
            }
            if ((request.MailboxIds != null))
            {
                writer.WriteStartElement("m", "Keywords", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Every keyword becomes a String element in the types namespace, written in the
                // order of the collection.
                foreach (string keyword in request.MailboxIds)
                {
                    ValueWriter.WriteString(writer, keyword, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // Query is passed unconditionally as Language. Its place between Keywords and Senders
            // sets where it appears, so moving this call changes the element order.
            ValueWriter.WriteString(writer, request.Query, "Language", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((request.FolderIds != null))
            {
                writer.WriteStartElement("m", "Senders", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Senders and Recipients both hold SmtpAddress children in the types namespace, so
                // only the wrapper element tells the two lists apart.
                foreach (string sender in request.FolderIds)
                {
                    ValueWriter.WriteString(writer, sender, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if ((request.SenderAddresses != null))
            {
                writer.WriteStartElement("m", "Recipients", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string recipient in request.SenderAddresses)
                {
                    ValueWriter.WriteString(writer, recipient, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // FromDate and ToDate are independent. Either can be sent alone, giving an open-ended
            // range, for example only IncludeStart set sends FromDate with no upper bound.
            if (request.IncludeStart)
            {
                // StartDate is handed over as it is, and the date format in the output is left to
                // ValueWriter.
                ValueWriter.WriteDateTime(writer, request.StartDate, "FromDate", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (request.IncludeEnd)
            {
                ValueWriter.WriteDateTime(writer, request.EndDate, "ToDate", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Each enum value becomes its own SearchItemKind element, so duplicates in the list
            // are written twice.
            if ((request.ItemKinds != null))
            {
                writer.WriteStartElement("m", "MessageTypes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (SearchItemKindType itemKind in request.ItemKinds)
                {
                    ValueWriter.WriteEnum(writer, itemKind, "SearchItemKind", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // Each flag below gates a different property: IncludeCalendar/IncludeMessages,
            // IncludeTasks/IncludeContacts, IncludeAttachments/IncludeNotes.
            if (request.IncludeCalendar)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeMessages, "SearchDumpster", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (request.IncludeTasks)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeContacts, "IncludePersonalArchive", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (request.IncludeAttachments)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeNotes, "IncludeUnsearchableItems", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // This end is written only when the matching start was written, keeping the outer
            // element balanced.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
