/*
 * Writes a CalendarItemBase by first emitting every ItemBase element through a nameless
 * ItemWriter, then appending message elements: recipient lists, conversation and sender elements,
 * read and response flags, and several nested data blocks. The ItemWriter has a null name, so its
 * children sit directly in this writer's element, or in the caller's element when this writer is
 * nameless as well. Other nested writers are fetched by element name just before each use and kept
 * in fields that hold only the latest one.
 */
using System.Xml.Schema;
using System.Xml;

namespace AlsaVia.Exchange
{
    class MessageWriter : ElementWriter<CalendarItemBase>
    {
        /// <summary>
        /// Created in the constructor and shared across calls. Its output always comes before
        /// everything else this writer emits.
        /// </summary>
        ItemWriter itemWriter = null;
        /// <summary>
        /// This one field holds serializers fetched under four element names: Sender, From,
        /// ReceivedBy and ReceivedRepresenting. Each use fetches again first, so the instance
        /// written with always matches the element name just requested.
        /// </summary>
        SenderSerializer senderSerializer;
        MailboxSerializer mailboxSerializer;
        ApprovalDecisionSerializer approvalDecisionSerializer;
        VotingInformationSerializer votingInformationSerializer;
        ReminderSerializer reminderSerializer;

        public MessageWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
            // Create(null, ns) returns the nameless ItemWriter for this namespace, so message
            // output begins with the item's elements and no extra wrapper.
            itemWriter = ItemWriter.Create(null, elementNamespace);
        }

        public static MessageWriter Create(string elementName, string elementNamespace)
        {
            MessageWriter result = NamespacedObjectRegistry.FindObject<MessageWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new MessageWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// Precondition: message must be non-null, since ItemWriter dereferences it first. The same
        /// object is passed as ItemBase and then read for the message members, so one object
        /// supplies both layers of elements.
        /// </summary>
        public override void WriteXml(XmlWriter writer, CalendarItemBase message)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            itemWriter.WriteXml(writer, message);
            if (message.Start != null)
            {
                senderSerializer = SenderSerializer.GetCached("Sender", "http://schemas.microsoft.com/exchange/services/2006/types");
                senderSerializer.WriteXml(writer, message.Start);
            }
            // The wrapper is written whenever the array is non-null, so an empty array gives an
            // empty ToRecipients element. Recipients become Mailbox children in array order.
            if (message.Organizer != null)
            {
                writer.WriteStartElement("t", "ToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                MailboxAddress[] recipients = message.Organizer;
                for (int i = 0; i < recipients.Length; i++)
                {
                    MailboxAddress recipient = recipients[i];
                    // The same lookup repeats for every recipient. The To, Cc, Bcc and ReplyTo
                    // blocks all share this one Mailbox serializer field.
                    mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    mailboxSerializer.WriteXml(writer, recipient);
                }
                writer.WriteEndElement();
            }
            if (message.RequiredAttendees != null)
            {
                writer.WriteStartElement("t", "CcRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                MailboxAddress[] recipients = message.RequiredAttendees;
                for (int i = 0; i < recipients.Length; i++)
                {
                    MailboxAddress recipient = recipients[i];
                    mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    mailboxSerializer.WriteXml(writer, recipient);
                }
                writer.WriteEndElement();
            }
            if (message.OptionalAttendees != null)
            {
                writer.WriteStartElement("t", "BccRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                MailboxAddress[] recipients = message.OptionalAttendees;
                for (int i = 0; i < recipients.Length; i++)
                {
                    MailboxAddress recipient = recipients[i];
                    mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    mailboxSerializer.WriteXml(writer, recipient);
                }
                writer.WriteEndElement();
            }
            // The flag gates the element, not the value. For example, IsMeeting false suppresses
            // the element even when IsAllDayEvent is true.
            if (message.IsMeeting)
            {
                ValueWriter.WriteBoolean(writer, message.IsAllDayEvent, "IsReadReceiptRequested", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (message.IsRecurring)
            {
                ValueWriter.WriteBoolean(writer, message.IsCancelled, "IsDeliveryReceiptRequested", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // The byte and string members here are written without a guard, so null handling rests
            // with ValueWriter.
            ValueWriter.WriteBytes(writer, message.MeetingTimeZone, "ConversationIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, message.Location2, "ConversationTopic", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (message.End != null)
            {
                senderSerializer = SenderSerializer.GetCached("From", "http://schemas.microsoft.com/exchange/services/2006/types");
                senderSerializer.WriteXml(writer, message.End);
            }
            ValueWriter.WriteNullableString(writer, message.AppointmentState, "InternetMessageId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (message.IsOrganizerFlag)
            {
                ValueWriter.WriteBoolean(writer, message.IsResponseRequestedFlag, "IsRead", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (message.IsFreeBusyVisible)
            {
                ValueWriter.WriteBoolean(writer, message.IsDelegated, "IsResponseRequested", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteNullableString(writer, message.UID, "References", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (message.Delegates != null)
            {
                writer.WriteStartElement("t", "ReplyTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                MailboxAddress[] recipients = message.Delegates;
                for (int i = 0; i < recipients.Length; i++)
                {
                    MailboxAddress recipient = recipients[i];
                    mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    mailboxSerializer.WriteXml(writer, recipient);
                }
                writer.WriteEndElement();
            }
            if (message.OriginalStart != null)
            {
                senderSerializer = SenderSerializer.GetCached("ReceivedBy", "http://schemas.microsoft.com/exchange/services/2006/types");
                senderSerializer.WriteXml(writer, message.OriginalStart);
            }
            if (message.RecurrenceEnd != null)
            {
                senderSerializer = SenderSerializer.GetCached("ReceivedRepresenting", "http://schemas.microsoft.com/exchange/services/2006/types");
                senderSerializer.WriteXml(writer, message.RecurrenceEnd);
            }
            if (message.Reminder2 != null)
            {
                approvalDecisionSerializer = ApprovalDecisionSerializer.GetCached("ApprovalRequestData", "http://schemas.microsoft.com/exchange/services/2006/types");
                approvalDecisionSerializer.WriteXml(writer, message.Reminder2);
            }
            if (message.ResponseOptions != null)
            {
                votingInformationSerializer = VotingInformationSerializer.GetCached("VotingInformation", "http://schemas.microsoft.com/exchange/services/2006/types");
                votingInformationSerializer.WriteXml(writer, message.ResponseOptions);
            }
            if (message.Timezone != null)
            {
                reminderSerializer = ReminderSerializer.GetCached("ReminderMessageData", "http://schemas.microsoft.com/exchange/services/2006/types");
                reminderSerializer.WriteXml(writer, message.Timezone);
            }
            // Pairs with the guarded start element above. A nameless writer leaves closing to its
            // caller.
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
