/*
 * Writes a ConversationAction as a sequence of child elements in the types namespace. An Action
 * enum always comes first, followed by optional children, each guarded by a null check or by a
 * boolean member of the request. The order of the if blocks fixes the order of elements in the
 * output, so adding or moving a block changes the XML sequence. Nested identifiers and the flag
 * are delegated to ItemIdWriter, TargetFolderIdWriter and FlagWriter, which are fetched on each
 * call, while the writer itself is shared via NamespacedObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ConversationActionWriter : ElementWriter<ConversationAction>
    {
        /// <summary>
        /// These fields only keep the most recently fetched helper and are reassigned on every
        /// write that needs them. targetFolderIdWriter is reused for both the ContextFolderId and
        /// the DestinationFolderId call.
        /// </summary>
        private ItemIdWriter itemIdWriter;
        private TargetFolderIdWriter targetFolderIdWriter;
        private FlagWriter flagWriter;
        public ConversationActionWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the writer registered under xmlNamespace + "/" + elementName. A new one is
        /// constructed and registered only when the lookup finds nothing.
        /// </summary>
        public static ConversationActionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ConversationActionWriter conversationActionWriter = NamespacedObjectRegistry.FindObject<ConversationActionWriter>(xmlNamespace + "/" + elementName);
            if (conversationActionWriter == null)
            {
                conversationActionWriter = new ConversationActionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(conversationActionWriter);
            }
            return conversationActionWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, ConversationAction conversationXmlRequest)
        {
            // When ElementName is null, the children are written into the caller's open element.
            // The matching check at the end keeps the start and end calls balanced.
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Action is written unconditionally, whatever other members are set.
            ValueWriter.PutEnumValue(xmlWriter, conversationXmlRequest.ActionType, "Action", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (conversationXmlRequest.Owner != null)
            {
                // Owner is written as a ConversationId element, using the ItemIdWriter that is
                // shared through the registry under that name.
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ConversationId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(xmlWriter, conversationXmlRequest.Owner);
            }
            if (conversationXmlRequest.Source != null)
            {
                // Here TargetFolderIdWriter.Create is called instead of a GetOrCreate lookup. This
                // writer is named ContextFolderId, while the later Destination branch creates one
                // named DestinationFolderId.
                this.targetFolderIdWriter = TargetFolderIdWriter.Create("ContextFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.targetFolderIdWriter.WriteXml(xmlWriter, conversationXmlRequest.Source);
            }
            // Boolean members act as presence switches, each deciding whether a value from a
            // different member is written. If IsEnabled is true, Timestamp is written as
            // ConversationLastSyncTime; if IsEnabled is false, that element is omitted whatever
            // Timestamp holds.
            if (conversationXmlRequest.IsEnabled)
            {
                ValueWriter.PutDateTime(xmlWriter, conversationXmlRequest.Timestamp, "ConversationLastSyncTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (conversationXmlRequest.MarkRead)
            {
                // MarkRead decides whether the element appears, but the value written is
                // AlwaysMove. So MarkRead=true with AlwaysMove=false emits ProcessRightAway as
                // false.
                ValueWriter.PutBoolean(xmlWriter, conversationXmlRequest.AlwaysMove, "ProcessRightAway", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (conversationXmlRequest.Destination != null)
            {
                this.targetFolderIdWriter = TargetFolderIdWriter.Create("DestinationFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.targetFolderIdWriter.WriteXml(xmlWriter, conversationXmlRequest.Destination);
            }
            if (conversationXmlRequest.Categories != null)
            {
                // The Categories wrapper uses a fixed "t" prefix rather than the registry lookup
                // used for the outer element. A non-null but empty list still produces an empty
                // Categories element, while a null list produces none.
                xmlWriter.WriteStartElement("t", "Categories", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string text in conversationXmlRequest.Categories)
                {
                    ValueWriter.PutString(xmlWriter, text, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            if (conversationXmlRequest.Recursive)
            {
                // Recursive gates EnableAlwaysDelete with IncludeSubfolders as its value. In the
                // same way, IsSilent gates IsRead with DeleteExisting, and IsPermanent gates
                // DeleteType with Disposal.
                ValueWriter.PutBoolean(xmlWriter, conversationXmlRequest.IncludeSubfolders, "EnableAlwaysDelete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (conversationXmlRequest.IsSilent)
            {
                ValueWriter.PutBoolean(xmlWriter, conversationXmlRequest.DeleteExisting, "IsRead", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (conversationXmlRequest.IsPermanent)
            {
                ValueWriter.PutEnumValue(xmlWriter, conversationXmlRequest.Disposal, "DeleteType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (conversationXmlRequest.HasRetention)
            {
                ValueWriter.PutEnumValue(xmlWriter, conversationXmlRequest.Retention, "RetentionPolicyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Unlike its neighbours, RetentionPolicyTagId has no guard in this method, so whether
            // a null Comment produces an element is left to ValueWriter.PutString.
            ValueWriter.PutString(xmlWriter, conversationXmlRequest.Comment, "RetentionPolicyTagId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (conversationXmlRequest.Rule != null)
            {
                this.flagWriter = FlagWriter.GetOrCreate("Flag", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.flagWriter.WriteXml(xmlWriter, conversationXmlRequest.Rule);
            }
            if (conversationXmlRequest.IsReadOnly)
            {
                // IsReadOnly gates SuppressReadReceipts, and the value written is IsCopy. This is
                // the last child before the wrapper closes.
                ValueWriter.PutBoolean(xmlWriter, conversationXmlRequest.IsCopy, "SuppressReadReceipts", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
