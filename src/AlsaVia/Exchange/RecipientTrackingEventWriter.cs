/*
 * Writes one recipient tracking event from a RecipientEntry. It writes Date, an optional Recipient
 * mailbox, the status and description strings, and an EventData list. Then it writes Server and
 * InternalId, two flag-guarded booleans, UniquePathId, RootAddress and a Properties list.
 * Unconditional children are passed to ValueWriter even when null, while the lists and the mailbox
 * are left out when null. Nested writers are cached per namespace and element name.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class RecipientTrackingEventWriter : ElementWriter<RecipientEntry>
    {
        /// <summary>
        /// Fetched as the "Recipient" serializer before its only use.
        /// </summary>
        private MailboxSerializer mailboxSerializer;
        /// <summary>
        /// Reassigned inside the Properties loop and holds the last property writer used.
        /// </summary>
        private TrackingPropertyWriter propertyWriter;

        public RecipientTrackingEventWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static RecipientTrackingEventWriter Create(string elementName, string xmlNamespace)
        {
            // The report writer requests "RecipientTrackingEvent" in the types namespace, so every
            // event in a report shares this instance.
            RecipientTrackingEventWriter instance = NamespacedObjectRegistry.FindObject<RecipientTrackingEventWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RecipientTrackingEventWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Date, DeliveryStatus, EventDescription, Server, InternalId, UniquePathId and RootAddress
        /// are always passed on, while the other children depend on null checks or flags.
        /// </summary>
        public override void WriteXml(XmlWriter writer, RecipientEntry trackingEvent)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Date is the first child, written from CreatedTime without any flag check.
            ValueWriter.WriteDateTime(writer, trackingEvent.CreatedTime, "Date", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (trackingEvent.Mailbox != null)
            {
                // The Mailbox field becomes the Recipient element.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("Recipient", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, trackingEvent.Mailbox);
            }
            // DisplayName feeds DeliveryStatus and Alias feeds EventDescription.
            ValueWriter.WriteNullableString(writer, trackingEvent.DisplayName, "DeliveryStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, trackingEvent.Alias, "EventDescription", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The Emails strings become EventData, one String element each, in list order.
            if (trackingEvent.Emails != null)
            {
                writer.WriteStartElement("t", "EventData", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string value in trackingEvent.Emails)
                {
                    ValueWriter.WriteNullableString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // Title becomes Server and Department becomes InternalId.
            ValueWriter.WriteNullableString(writer, trackingEvent.Title, "Server", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, trackingEvent.Department, "InternalId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // BccRecipient is written only when IsModerated is set, and its value comes from
            // IsHidden.
            if (trackingEvent.IsModerated)
            {
                ValueWriter.WriteBoolean(writer, trackingEvent.IsHidden, "BccRecipient", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // HiddenRecipient is written only when IsOwnersSet is set, and its value comes from
            // IsMembersSet.
            if (trackingEvent.IsOwnersSet)
            {
                ValueWriter.WriteBoolean(writer, trackingEvent.IsMembersSet, "HiddenRecipient", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Notes becomes UniquePathId and Language becomes RootAddress. Both come after the two
            // flag-guarded booleans.
            ValueWriter.WriteNullableString(writer, trackingEvent.Notes, "UniquePathId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, trackingEvent.Language, "RootAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Properties is the last child, and it is left out when Aliases is null.
            if (trackingEvent.Aliases != null)
            {
                writer.WriteStartElement("t", "Properties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AliasEntry2 property in trackingEvent.Aliases)
                {
                    this.propertyWriter = TrackingPropertyWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.propertyWriter.WriteXml(writer, property);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                // Closes the event element only if one was opened.
                writer.WriteEndElement();
            }
        }
    }
}
