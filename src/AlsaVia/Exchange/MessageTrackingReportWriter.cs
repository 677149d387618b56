/*
 * Writes one tracking report from a RecipientGroup. It writes optional Sender and PurportedSender
 * mailboxes, Subject, SubmitTime when its flag is set, then OriginalRecipients,
 * RecipientTrackingEvents and Properties lists. Child writers are cached per namespace and element
 * name. For that reason mailboxSerializer is repointed to the Sender, PurportedSender or Address
 * instance before each use. Each event goes to the event writer, which writes its date, status,
 * server and nested properties.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class MessageTrackingReportWriter : ElementWriter<RecipientGroup>
    {
        /// <summary>
        /// Holds whichever mailbox serializer was fetched last. Each use is preceded by a fresh
        /// lookup, so a value left from an earlier element is never used for the next one.
        /// </summary>
        private MailboxSerializer mailboxSerializer;
        private RecipientTrackingEventWriter eventWriter;
        private TrackingPropertyWriter propertyWriter;

        public MessageTrackingReportWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static MessageTrackingReportWriter Create(string elementName, string xmlNamespace)
        {
            // Looked up by the namespace, a slash and the element name. The response writer's
            // "MessageTrackingReport" request therefore always maps to one shared instance.
            MessageTrackingReportWriter instance = NamespacedObjectRegistry.FindObject<MessageTrackingReportWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MessageTrackingReportWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Subject is written unconditionally, and SubmitTime only when IsCreatedSet is true.
        /// </summary>
        public override void WriteXml(XmlWriter writer, RecipientGroup report)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Sender and PurportedSender use the same serializer type under different element
            // names, so the registry keeps two instances.
            if (report.Owner != null)
            {
                // Owner maps to Sender and Manager maps to PurportedSender. Either one is left out
                // when null.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("Sender", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, report.Owner);
            }
            if (report.Manager != null)
            {
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("PurportedSender", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, report.Manager);
            }
            // Passing a null DisplayName is left to ValueWriter to handle.
            ValueWriter.WriteNullableString(writer, report.DisplayName, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Only IsCreatedSet decides whether SubmitTime appears. When the flag is true,
            // CreatedTime is written as it is.
            if (report.IsCreatedSet)
            {
                ValueWriter.WriteDateTime(writer, report.CreatedTime, "SubmitTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (report.Members != null)
            {
                // The fixed prefix t is passed together with the types namespace, so the wrapper
                // gets that prefix whatever the report element itself uses.
                writer.WriteStartElement("t", "OriginalRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress address in report.Members)
                {
                    // Each original recipient is written as an Address element under
                    // OriginalRecipients.
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            if (report.Entries != null)
            {
                // Each tracking event is written through its own wrapper writer, which is created
                // once and then reused.
                writer.WriteStartElement("t", "RecipientTrackingEvents", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (RecipientEntry trackingEvent in report.Entries)
                {
                    this.eventWriter = RecipientTrackingEventWriter.Create("RecipientTrackingEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.eventWriter.WriteXml(writer, trackingEvent);
                }
                writer.WriteEndElement();
            }
            if (report.Aliases != null)
            {
                writer.WriteStartElement("t", "Properties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AliasEntry2 property in report.Aliases)
                {
                    // Properties here are in the types namespace, while the response writers put
                    // their Properties in the messages namespace.
                    this.propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.propertyWriter.WriteXml(writer, property);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                // Closes the report element only if it was opened above.
                writer.WriteEndElement();
            }
        }
    }
}
