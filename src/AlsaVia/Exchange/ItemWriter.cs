/*
 * Writes an ItemBase as XML child elements in the Exchange types namespace. Each member becomes at
 * most one element, and the elements appear in the fixed order of the statements below. Create
 * returns a registry-held instance for a namespace and name. WriteXml opens an element named
 * ElementName only when that name is non-null, writes the member elements, and closes it, so an
 * instance made with a null name adds its children to whatever element the caller has open. Nested
 * values go to other writers, which are fetched by element name just before each use. Most lists
 * get a wrapper element with a fixed 't' prefix.
 */
using System;
using System.Xml.Schema;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Besides standalone use, MessageWriter builds a nameless instance through Create(null, ns).
    /// Through that instance these item elements are written first, and the message elements follow
    /// inside the same parent.
    /// </summary>
    class ItemWriter : ElementWriter<ItemBase>
    {
        /// <summary>
        /// These fields only hold the writer fetched most recently. Each one is looked up again
        /// just before it is used, so nothing depends on its value between calls. A writer fetched
        /// under more than one element name is held in a local instead, since instances are shared
        /// between calls.
        /// </summary>
        CharacterSetBodySerializer characterSetBodySerializer;
        ItemIdentitySerializer itemIdentitySerializer;
        ItemAttachmentSerializer itemAttachmentSerializer;
        ContactPhotoAttachmentSerializer contactPhotoAttachmentSerializer;
        InternetHeaderWriter internetHeaderWriter;
        ExtendedSummaryWriter extendedSummaryWriter;
        BodyItemListWriter bodyItemListWriter;
        PlainSummaryWriter plainSummaryWriter;
        BodyItemEntryWriter bodyItemEntryWriter;
        ContainerItemWriter containerItemWriter;
        ContainerEntryWriter containerEntryWriter;
        ParentItemSerializer parentItemSerializer;
        ComplexItemWriter complexItemWriter;
        BodyItemDetailWriter bodyItemDetailWriter;
        ExtendedBodyItemWriter extendedBodyItemWriter;
        PlainItemWriter plainItemWriter;
        BodyItemSummaryWriter bodyItemSummaryWriter;
        ExtendedDetailWriter extendedDetailWriter;
        ExtendedPropertySerializer extendedPropertySerializer;
        FolderPermissionWriter folderPermissionWriter;
        FlagWriter flagWriter;
        SuggestionsWriter suggestionsWriter;
        RightsManagementWriter rightsManagementWriter;

        /// <summary>
        /// Only passes the name and namespace to the base. No nested writers are prepared here,
        /// because WriteXml fetches each one at the point of use.
        /// </summary>
        public ItemWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
        }

        /// <summary>
        /// Looks up an instance under the key namespace + "/" + name, and builds and registers a
        /// new one only when the lookup returns null. With a null name, C# concatenation treats
        /// null as empty, so Create(null, ns) searches for ns followed by a trailing slash.
        /// </summary>
        public static ItemWriter Create(string elementName, string elementNamespace)
        {
            ItemWriter result = NamespacedObjectRegistry.FindObject<ItemWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new ItemWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// Precondition: item must be non-null. Otherwise the first member read throws
        /// NullReferenceException after the start element may already be written. Start and end are
        /// both guarded by ElementName, so they stay paired on a normal return, but an exception
        /// partway through leaves the element open in writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer, ItemBase item)
        {
            if (ElementName != null)
            {
                // This writer's own element takes its prefix from the namespace registry, while
                // the list wrappers below pass the literal prefix 't'.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Reference-typed members are written only when non-null. An absent value produces no
            // element at all, not an empty one.
            if (item.ItemId != null)
            {
                characterSetBodySerializer = CharacterSetBodySerializer.GetCached("MimeContent", "http://schemas.microsoft.com/exchange/services/2006/types");
                characterSetBodySerializer.WriteXml(writer, item.ItemId);
            }
            if (item.Sender != null)
            {
                ItemIdWriter itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemIdWriter.WriteXml(writer, item.Sender);
            }
            if (item.Alias != null)
            {
                itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemIdentitySerializer.WriteXml(writer, item.Alias);
            }
            // String members are passed straight to WriteNullableString with no null check, unlike
            // the object members around them. What a null string turns into is decided inside
            // ValueWriter.
            ValueWriter.WriteNullableString(writer, item.Subject, "ItemClass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, item.Body, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Value-typed members cannot be null, so a separate bool member decides whether the
            // element is emitted. When that bool is false the element is left out instead of being
            // written with a default value.
            if (item.IsRead)
            {
                ValueWriter.WriteEnum(writer, item.Sensitivity, "Sensitivity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.BodyPreview != null)
            {
                BodySerializer itemBodySerializer = BodySerializer.GetCached("Body", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemBodySerializer.WriteXml(writer, item.BodyPreview);
            }
            // The wrapper depends only on the collection being non-null. An empty Attachments
            // collection therefore still writes an empty Attachments element.
            if (item.Attachments != null)
            {
                writer.WriteStartElement("t", "Attachments", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AttachmentBase current in item.Attachments)
                {
                    // Dispatch compares exact runtime types. An entry of any other type, including
                    // a subclass of ItemAttachment or FileAttachment, writes nothing inside the
                    // wrapper. A null entry throws NullReferenceException from GetType.
                    if (current.GetType() == typeof(ItemAttachment))
                    {
                        itemAttachmentSerializer = ItemAttachmentSerializer.GetCached("ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
                        itemAttachmentSerializer.WriteXml(writer, (ItemAttachment)current);
                    }
                    // Separate ifs behave like else-if here: an object has one runtime type, so at
                    // most one branch runs for each entry.
                    if (current.GetType() == typeof(FileAttachment))
                    {
                        contactPhotoAttachmentSerializer = ContactPhotoAttachmentSerializer.GetCached("FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
                        contactPhotoAttachmentSerializer.WriteXml(writer, (FileAttachment)current);
                    }
                }
                writer.WriteEndElement();
            }
            // Dates and numbers follow the flag pattern. For example, a Size of 0 is still written
            // when HasSize is true, and nothing is written when HasSize is false even if Size
            // holds 500.
            if (item.HasDateSent)
            {
                ValueWriter.WriteDateTime(writer, item.DateSent, "DateTimeReceived", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.HasSize)
            {
                ValueWriter.WriteInt(writer, item.Size, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Each string becomes one String child, in array order. An empty array yields an empty
            // Categories element.
            if (item.Categories != null)
            {
                writer.WriteStartElement("t", "Categories", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Reading the property once into a local means the getter runs once, and the loop
                // bounds and indexing use that single array.
                string[] array = item.Categories;
                for (int i = 0; i < array.Length; i++)
                {
                    string value = array[i];
                    ValueWriter.WriteNullableString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if (item.HasImportance)
            {
                ValueWriter.WriteEnum(writer, item.Importance, "Importance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteNullableString(writer, item.InReplyTo, "InReplyTo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.IsFlagged)
            {
                ValueWriter.WriteBoolean(writer, item.IsDraft, "IsSubmitted", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsReplyRequested)
            {
                ValueWriter.WriteBoolean(writer, item.IsResponseRequested, "IsDraft", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsReadReceiptRequested)
            {
                ValueWriter.WriteBoolean(writer, item.IsDeliveryReceiptRequested, "IsFromMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsAssociated)
            {
                ValueWriter.WriteBoolean(writer, item.IsSubmitted, "IsResend", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsHidden)
            {
                ValueWriter.WriteBoolean(writer, item.IsSearchFolder, "IsUnmodified", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Each NameValuePair in item.Recurrence is written through WriteContent, and all of
            // them sit inside one InternetMessageHeaders wrapper.
            if (item.Recurrence != null)
            {
                writer.WriteStartElement("t", "InternetMessageHeaders", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameValuePair current2 in item.Recurrence)
                {
                    // The writer is fetched again on every pass. Since the name never changes, the
                    // field simply ends up holding the last instance returned.
                    internetHeaderWriter = InternetHeaderWriter.Create("InternetMessageHeader", "http://schemas.microsoft.com/exchange/services/2006/types");
                    internetHeaderWriter.WriteContent(writer, current2);
                }
                writer.WriteEndElement();
            }
            // Child order in the output is exactly the order of these statements. Adding a member
            // therefore means choosing where its call goes among the others, not only adding the
            // call.
            if (item.HasDateCreated)
            {
                ValueWriter.WriteDateTime(writer, item.DateCreated, "DateTimeSent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.HasDateModified)
            {
                ValueWriter.WriteDateTime(writer, item.DateModified, "DateTimeCreated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Each entry is matched against the exact types listed below and written by the writer
            // fetched for that response element. Types not listed, subclasses included, produce no
            // output. For example, a ForwardItemData entry takes only the ForwardItem branch and
            // adds one ForwardItem child to ResponseObjects.
            if (item.Occurrences != null)
            {
                writer.WriteStartElement("t", "ResponseObjects", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (OccurrenceBase current3 in item.Occurrences)
                {
                    if (current3.GetType() == typeof(RemoveItemData))
                    {
                        extendedSummaryWriter = ExtendedSummaryWriter.GetOrCreate("RemoveItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        extendedSummaryWriter.WriteXml(writer, (RemoveItemData)current3);
                    }
                    if (current3.GetType() == typeof(CancelCalendarItemData))
                    {
                        bodyItemListWriter = BodyItemListWriter.GetOrCreate("CancelCalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        bodyItemListWriter.WriteXml(writer, (CancelCalendarItemData)current3);
                    }
                    if (current3.GetType() == typeof(TentativelyAcceptItemData))
                    {
                        plainSummaryWriter = PlainSummaryWriter.GetOrCreate("TentativelyAcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        plainSummaryWriter.WriteXml(writer, (TentativelyAcceptItemData)current3);
                    }
                    if (current3.GetType() == typeof(ForwardItemData))
                    {
                        bodyItemEntryWriter = BodyItemEntryWriter.GetOrCreate("ForwardItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        bodyItemEntryWriter.WriteXml(writer, (ForwardItemData)current3);
                    }
                    if (current3.GetType() == typeof(AcceptSharingInvitationData))
                    {
                        containerItemWriter = ContainerItemWriter.GetOrCreate("AcceptSharingInvitation", "http://schemas.microsoft.com/exchange/services/2006/types");
                        containerItemWriter.WriteXml(writer, (AcceptSharingInvitationData)current3);
                    }
                    if (current3.GetType() == typeof(SuppressReadReceiptData))
                    {
                        containerEntryWriter = ContainerEntryWriter.GetOrCreate("SuppressReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types");
                        containerEntryWriter.WriteXml(writer, (SuppressReadReceiptData)current3);
                    }
                    if (current3.GetType() == typeof(DeletedOccurrence))
                    {
                        parentItemSerializer = ParentItemSerializer.GetCached("AcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        parentItemSerializer.WriteXml(writer, (DeletedOccurrence)current3);
                    }
                    if (current3.GetType() == typeof(ResponseBase2))
                    {
                        complexItemWriter = ComplexItemWriter.GetOrCreate("AddItemToMyCalendar", "http://schemas.microsoft.com/exchange/services/2006/types");
                        complexItemWriter.WriteXml(writer, (ResponseBase2)current3);
                    }
                    if (current3.GetType() == typeof(ReplyAllToItemData))
                    {
                        bodyItemDetailWriter = BodyItemDetailWriter.GetOrCreate("ReplyAllToItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        bodyItemDetailWriter.WriteXml(writer, (ReplyAllToItemData)current3);
                    }
                    if (current3.GetType() == typeof(PostReplyItemData))
                    {
                        extendedBodyItemWriter = ExtendedBodyItemWriter.GetOrCreate("PostReplyItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        extendedBodyItemWriter.WriteXml(writer, (PostReplyItemData)current3);
                    }
                    if (current3.GetType() == typeof(DeclineItemData))
                    {
                        plainItemWriter = PlainItemWriter.GetOrCreate("DeclineItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        plainItemWriter.WriteXml(writer, (DeclineItemData)current3);
                    }
                    if (current3.GetType() == typeof(ReplyToItemData))
                    {
                        bodyItemSummaryWriter = BodyItemSummaryWriter.GetOrCreate("ReplyToItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        bodyItemSummaryWriter.WriteXml(writer, (ReplyToItemData)current3);
                    }
                    if (current3.GetType() == typeof(ContactItemData))
                    {
                        extendedDetailWriter = ExtendedDetailWriter.GetOrCreate("ProposeNewTime", "http://schemas.microsoft.com/exchange/services/2006/types");
                        extendedDetailWriter.WriteXml(writer, (ContactItemData)current3);
                    }
                }
                writer.WriteEndElement();
            }
            if (item.HasDateReceived)
            {
                ValueWriter.WriteDateTime(writer, item.DateReceived, "ReminderDueBy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsSigned)
            {
                ValueWriter.WriteBoolean(writer, item.IsEncrypted, "ReminderIsSet", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.HasDateExpires)
            {
                ValueWriter.WriteDateTime(writer, item.DateExpires, "ReminderNextTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteNullableString(writer, item.ConversationId, "ReminderMinutesBeforeStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, item.ConversationTopic, "DisplayCc", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, item.ItemClass, "DisplayTo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.IsFromMe)
            {
                ValueWriter.WriteBoolean(writer, item.HasAttachments, "HasAttachments", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Unlike the other lists, extended properties get no wrapper element. Each matching
            // entry is written as an ExtendedProperty sibling directly under the item, and an
            // empty or null array adds nothing.
            if (item.Properties != null)
            {
                RuleCondition[] properties = item.Properties;
                for (int i = 0; i < properties.Length; i++)
                {
                    RuleCondition current4 = properties[i];
                    // The exact-type check skips subclasses of RuleCondition even though the array
                    // can hold them. A null entry throws from GetType.
                    if (current4.GetType() == typeof(RuleCondition))
                    {
                        extendedPropertySerializer = ExtendedPropertySerializer.GetCached("ExtendedProperty", "http://schemas.microsoft.com/exchange/services/2006/types");
                        extendedPropertySerializer.WriteXml(writer, current4);
                    }
                }
            }
            ValueWriter.WriteNullableString(writer, item.Culture, "Culture", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.Location != null)
            {
                folderPermissionWriter = FolderPermissionWriter.GetOrCreate("EffectiveRights", "http://schemas.microsoft.com/exchange/services/2006/types");
                folderPermissionWriter.WriteXml(writer, item.Location);
            }
            ValueWriter.WriteNullableString(writer, item.Preview, "LastModifiedName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.IsTrusted)
            {
                ValueWriter.WriteDateTime(writer, item.Modified, "LastModifiedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsReplied)
            {
                ValueWriter.WriteBoolean(writer, item.IsForwarded, "IsAssociated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteNullableString(writer, item.Flag, "WebClientReadFormQueryString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, item.EffectiveRights, "WebClientEditFormQueryString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.From != null)
            {
                ItemIdWriter conversationIdWriter = ItemIdWriter.GetOrCreate("ConversationId", "http://schemas.microsoft.com/exchange/services/2006/types");
                conversationIdWriter.WriteXml(writer, item.From);
            }
            if (item.TextBody != null)
            {
                BodySerializer uniqueBodySerializer = BodySerializer.GetCached("UniqueBody", "http://schemas.microsoft.com/exchange/services/2006/types");
                uniqueBodySerializer.WriteXml(writer, item.TextBody);
            }
            if (item.Reminder != null)
            {
                flagWriter = FlagWriter.GetOrCreate("Flag", "http://schemas.microsoft.com/exchange/services/2006/types");
                flagWriter.WriteXml(writer, item.Reminder);
            }
            // WriteBytes is used for these two members instead of WriteNullableString, so their values go
            // through a different ValueWriter path.
            ValueWriter.WriteBytes(writer, item.Thumbnail, "StoreEntryId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBytes(writer, item.Preview2, "InstanceKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.HtmlBody != null)
            {
                BodySerializer normalizedBodySerializer = BodySerializer.GetCached("NormalizedBody", "http://schemas.microsoft.com/exchange/services/2006/types");
                normalizedBodySerializer.WriteXml(writer, item.HtmlBody);
            }
            if (item.Contact != null)
            {
                suggestionsWriter = SuggestionsWriter.GetOrCreate("EntityExtractionResult", "http://schemas.microsoft.com/exchange/services/2006/types");
                suggestionsWriter.WriteXml(writer, item.Contact);
            }
            if (item.ToRecipients != null)
            {
                ExplicitValueWriter policyTagWriter = ExplicitValueWriter.GetOrCreate("PolicyTag", "http://schemas.microsoft.com/exchange/services/2006/types");
                policyTagWriter.WriteXml(writer, item.ToRecipients);
            }
            if (item.CcRecipients != null)
            {
                ExplicitValueWriter archiveTagWriter = ExplicitValueWriter.GetOrCreate("ArchiveTag", "http://schemas.microsoft.com/exchange/services/2006/types");
                archiveTagWriter.WriteXml(writer, item.CcRecipients);
            }
            // Comparing with true treats false as absent, and also null if HasReceived is a
            // nullable bool, so RetentionDate is written only for a definite true.
            if (item.HasReceived == true)
            {
                ValueWriter.WriteDateTime(writer, item.Received, "RetentionDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteNullableString(writer, item.Source, "Preview", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (item.PredictedAction != null)
            {
                rightsManagementWriter = RightsManagementWriter.GetOrCreate("RightsManagementLicenseData", "http://schemas.microsoft.com/exchange/services/2006/types");
                rightsManagementWriter.WriteXml(writer, item.PredictedAction);
            }
            if (item.HasPredictedAction)
            {
                ValueWriter.WriteEnum(writer, item.PredictedActionType, "NextPredictedAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.HasSuggestedAction)
            {
                ValueWriter.WriteEnum(writer, item.SuggestedAction, "GroupingAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Each enum value becomes one PredictedActionReason child, in array order. An empty
            // array still writes the empty wrapper.
            if (item.ActionReasons != null)
            {
                writer.WriteStartElement("t", "PredictedActionReasons", "http://schemas.microsoft.com/exchange/services/2006/types");
                PredictedActionReasonType[] reasons = item.ActionReasons;
                for (int i = 0; i < reasons.Length; i++)
                {
                    PredictedActionReasonType value2 = reasons[i];
                    ValueWriter.WriteEnum(writer, value2, "PredictedActionReason", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            // The gate and the written value are different members. For example, IsPhishing false
            // with IsJunk true writes nothing, and IsPhishing true with IsJunk false writes
            // IsClutter as false.
            if (item.IsPhishing)
            {
                ValueWriter.WriteBoolean(writer, item.IsJunk, "IsClutter", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsBlocked)
            {
                ValueWriter.WriteBoolean(writer, item.IsSpam, "BlockStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.IsArchived)
            {
                ValueWriter.WriteBoolean(writer, item.IsQuarantined, "HasBlockedImages", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (item.Summary != null)
            {
                BodySerializer textBodySerializer = BodySerializer.GetCached("TextBody", "http://schemas.microsoft.com/exchange/services/2006/types");
                textBodySerializer.WriteXml(writer, item.Summary);
            }
            if (item.HasIconIndex)
            {
                ValueWriter.WriteEnum(writer, item.IconIndex, "IconIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Closes only what the top of the method opened. With a null name, the caller's open
            // element is left for the caller to close.
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
