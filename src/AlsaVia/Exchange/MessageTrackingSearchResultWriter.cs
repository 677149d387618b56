/*
 * Writes one message tracking search result from a RecipientAliasEntry. It writes Subject, the
 * optional Sender and PurportedSender mailboxes, a Recipients list, then SubmittedTime, the report
 * identifier, the hop servers and a Properties list. Mailbox elements come from a serializer
 * cached per element name, so one field is repointed before each use.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class MessageTrackingSearchResultWriter : ElementWriter<RecipientAliasEntry>
    {
        /// <summary>
        /// Reassigned before each mailbox write, so the Sender, PurportedSender and Mailbox
        /// instances can share this one field.
        /// </summary>
        private MailboxSerializer mailboxSerializer;
        private TrackingPropertyWriter propertyWriter;

        public MessageTrackingSearchResultWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static MessageTrackingSearchResultWriter Create(string elementName, string xmlNamespace)
        {
            // The search response writer asks for "MessageTrackingSearchResult" in the types
            // namespace, so that pair maps to one shared instance.
            MessageTrackingSearchResultWriter instance = NamespacedObjectRegistry.FindObject<MessageTrackingSearchResultWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MessageTrackingSearchResultWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Subject, SubmittedTime, MessageTrackingReportId, PreviousHopServer and FirstHopServer
        /// are always passed on, and the mailbox children and lists are written only when they are
        /// non-null.
        /// </summary>
        public override void WriteXml(XmlWriter writer, RecipientAliasEntry result)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Name feeds Subject and is the first child, written before any mailbox.
            ValueWriter.WriteNullableString(writer, result.Name, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (result.Mailbox != null)
            {
                // Mailbox maps to Sender here, unlike the report writer, where Owner is the
                // Sender.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("Sender", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, result.Mailbox);
            }
            if (result.Owner != null)
            {
                // Owner maps to PurportedSender and is skipped when null.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("PurportedSender", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, result.Owner);
            }
            if (result.Members != null)
            {
                writer.WriteStartElement("t", "Recipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress address in result.Members)
                {
                    // Each recipient in this list is written as a Mailbox element, not as an
                    // Address element.
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            // SubmittedTime has no presence flag, so CreatedTime is written on every call.
            ValueWriter.WriteDateTime(writer, result.CreatedTime, "SubmittedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Alias becomes MessageTrackingReportId, Address becomes PreviousHopServer and
            // Description becomes FirstHopServer.
            ValueWriter.WriteNullableString(writer, result.Alias, "MessageTrackingReportId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, result.Address, "PreviousHopServer", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, result.Description, "FirstHopServer", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (result.Aliases != null)
            {
                writer.WriteStartElement("t", "Properties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AliasEntry2 property in result.Aliases)
                {
                    // Each property is written by the shared property writer as a Name and a
                    // Value.
                    this.propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.propertyWriter.WriteXml(writer, property);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                // Closes the result element only if one was opened.
                writer.WriteEndElement();
            }
        }
    }
}
