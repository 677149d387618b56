/*
 * Serializes a RuleExceptions object as a sequence of rule-action elements in a fixed order, from
 * AssignCategories to StopProcessingRules. Each element is written only when its source collection
 * is non-null or its gating flag is true. Address collections get a wrapper element with one
 * Address child per entry, written through MailboxSerializer. Folder targets go through
 * TargetFolderIdWriter and the reply item id through ItemIdWriter. The three helper fields are
 * assigned immediately before each use, so they pass no data from one WriteXml call to the next.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class RuleActionsWriter : ElementWriter<RuleExceptions>
    {
        /// <summary>
        /// The field is reassigned before every use, so it holds the writer for whichever of
        /// CopyToFolder or MoveToFolder was written last.
        /// </summary>
        private TargetFolderIdWriter targetFolderWriter;
        private MailboxSerializer mailboxSerializer;
        private ItemIdWriter itemIdWriter;

        public RuleActionsWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static RuleActionsWriter Create(string elementName, string xmlNamespace)
        {
            // The lookup key joins the namespace and the element name with "/", so each pair maps
            // to one shared instance; on a miss, a new writer is built and registered.
            RuleActionsWriter instance = NamespacedObjectRegistry.FindObject<RuleActionsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleActionsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RuleExceptions actions)
        {
            // A null ElementName skips the wrapper, and the end tag at the bottom uses the same
            // test, so start and end tags stay balanced either way.
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Only a null Words omits AssignCategories; an empty list still produces an empty
            // AssignCategories element.
            if (actions.Words != null)
            {
                writer.WriteStartElement("t", "AssignCategories", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string value in actions.Words)
                {
                    ValueWriter.WriteNullableString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if (actions.FromAddresses != null)
            {
                // The folder writer is fetched here by element name, not in the constructor,
                // because the same field serves both CopyToFolder and MoveToFolder.
                this.targetFolderWriter = TargetFolderIdWriter.Create("CopyToFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.targetFolderWriter.WriteXml(writer, actions.FromAddresses);
            }
            // IsSubjectSet decides whether Delete appears, while IsFromSet supplies its value; a
            // true gate with a false IsFromSet writes Delete as false.
            if (actions.IsSubjectSet)
            {
                ValueWriter.WriteBoolean(writer, actions.IsFromSet, "Delete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (actions.Recipients != null)
            {
                writer.WriteStartElement("t", "ForwardAsAttachmentToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Each recipient becomes one Address child; for example, two entries give
                // ForwardAsAttachmentToRecipients with two Address elements.
                foreach (MailboxAddress address in actions.Recipients)
                {
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            if (actions.Senders != null)
            {
                writer.WriteStartElement("t", "ForwardToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress address in actions.Senders)
                {
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            if (actions.IsImportanceSet)
            {
                // Importance is cast to Enum so the shared enum writer can render it;
                // MarkImportance appears only when IsImportanceSet is true.
                ValueWriter.WriteEnum(writer, (Enum)actions.Importance, "MarkImportance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (actions.IsHasAttachmentsSet)
            {
                // MarkAsRead appears when IsHasAttachmentsSet is true and takes its value from
                // IsSensitivitySet.
                ValueWriter.WriteBoolean(writer, actions.IsSensitivitySet, "MarkAsRead", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (actions.SentTo != null)
            {
                this.targetFolderWriter = TargetFolderIdWriter.Create("MoveToFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.targetFolderWriter.WriteXml(writer, actions.SentTo);
            }
            if (actions.IsMeSet)
            {
                // PermanentDelete appears when IsMeSet is true and takes its value from
                // IsSentToSet.
                ValueWriter.WriteBoolean(writer, actions.IsSentToSet, "PermanentDelete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (actions.Cc != null)
            {
                writer.WriteStartElement("t", "RedirectToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress address in actions.Cc)
                {
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            if (actions.Bcc != null)
            {
                writer.WriteStartElement("t", "SendSMSAlertToRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress address in actions.Bcc)
                {
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.mailboxSerializer.WriteXml(writer, address);
                }
                writer.WriteEndElement();
            }
            if (actions.ItemId != null)
            {
                // The reply message is written through the item-id writer under the element name
                // ServerReplyWithMessage, so it is identified by an item id.
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ServerReplyWithMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, actions.ItemId);
            }
            if (actions.IsIncludeSet)
            {
                // StopProcessingRules is the last action written; IsIncludeSet decides whether it
                // appears and IsExcludeSet supplies its value.
                ValueWriter.WriteBoolean(writer, actions.IsExcludeSet, "StopProcessingRules", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
