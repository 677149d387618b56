/*
 * Serializes one conversation record into a Conversation element in the Exchange types namespace,
 * mapping each MessageProperties property onto a fixed child element name in a fixed order.
 * Reference values and collections are skipped on null, while scalar values are gated by a
 * separate boolean property of the same object, and many element names differ from the property
 * that feeds them. Identity lists are dispatched by exact runtime type to one of four child
 * writers, each fetched by element name and namespace through its own GetOrCreate. Instances of
 * this writer are cached by GetOrCreate in NamespacedObjectRegistry, so one instance serves every
 * caller that asks for the same name and namespace.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes one Conversation element; every optional value is skipped when its reference is null
	/// or its presence flag is false.
	/// </summary>
	internal class ConversationWriter2 : ElementWriter<MessageProperties>
	{
		/// <summary>
		/// Holds the last ItemIdWriter fetched; it serves both the ConversationId child and ItemId
		/// children in the identity lists, and every branch reassigns it just before use, so
		/// nothing from an earlier call is read.
		/// </summary>
		private ItemIdWriter itemIdWriter;

		/// <summary>
		/// Like the two fields below, this is set and used only inside the identity branches, and
		/// each branch fetches it again before writing.
		/// </summary>
		private OccurrenceItemIdWriter occurrenceItemIdWriter;

		private ItemRangesWriter itemRangesWriter;

		private RecurringMasterItemIdWriter recurringMasterItemIdWriter;

		/// <summary>
		/// No child writers are fetched here; WriteXml looks them up only when a value actually
		/// needs one.
		/// </summary>
		public ConversationWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ConversationWriter2 GetOrCreate(string elementName, string xmlNamespace)
		{
			// The lookup key joins namespace and element name with a slash; the list writer's
			// request for "Conversation" in the types namespace builds that namespace followed by
			// "/Conversation".
			var obj = NamespacedObjectRegistry.FindObject<ConversationWriter2>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				// On a miss a new writer is built and registered, so the next call with the same
				// pair finds it instead of building another.
				obj = new ConversationWriter2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		/// <summary>
		/// The output follows the order of the statements below, so moving a block changes the
		/// order of the child elements.
		/// </summary>
		public override void WriteXml(XmlWriter writer, MessageProperties message)
		{
			// A null element name writes no Conversation wrapper, so the children go straight into
			// whatever element the caller has open.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			// ConversationId is written from Sender and only when Sender is set.
			if (message.Sender != null)
			{
				// The ItemIdWriter is fetched under the ConversationId name here and under ItemId
				// in the identity lists, so the field holds different writers at different points
				// in one call.
				this.itemIdWriter = ItemIdWriter.GetOrCreate("ConversationId", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.itemIdWriter.WriteXml(writer, message.Sender);
			}
			// ConversationTopic comes from Subject with no guard, so it is handed to ValueWriter
			// even when Subject is null.
			ValueWriter.WriteString(writer, message.Subject, "ConversationTopic", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Each string collection becomes a container of String children; null omits the
			// container, and empty writes it with no children.
			if (message.To != null)
			{
				// The six lists To, Cc, Bcc, ReplyTo, InReplyTo and References feed
				// UniqueRecipients, GlobalUniqueRecipients, UniqueUnreadSenders,
				// GlobalUniqueUnreadSenders, UniqueSenders and GlobalUniqueSenders, in that output
				// order. The container prefix is the literal t rather than one looked up from
				// XmlNamespaceRegistry. For example, To holding two addresses writes one
				// UniqueRecipients element with two String children in list order.
				writer.WriteStartElement("t", "UniqueRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.To)
				{
					// Entries are passed one by one, so a null entry inside the list reaches
					// ValueWriter like any other value.
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.Cc != null)
			{
				writer.WriteStartElement("t", "GlobalUniqueRecipients", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.Cc)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.Bcc != null)
			{
				writer.WriteStartElement("t", "UniqueUnreadSenders", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.Bcc)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.ReplyTo != null)
			{
				writer.WriteStartElement("t", "GlobalUniqueUnreadSenders", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.ReplyTo)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.InReplyTo != null)
			{
				writer.WriteStartElement("t", "UniqueSenders", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.InReplyTo)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.References != null)
			{
				writer.WriteStartElement("t", "GlobalUniqueSenders", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.References)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			// Date and number values are gated by separate boolean flags, not by their own values,
			// so zero or default values are still written when the flag is set.
			if (message.IsRead)
			{
				// LastDeliveryTime comes from DateSent under IsRead, and GlobalLastDeliveryTime
				// from DateReceived under IsDraft.
				ValueWriter.WriteDateTime(writer, message.DateSent, "LastDeliveryTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsDraft)
			{
				ValueWriter.WriteDateTime(writer, message.DateReceived, "GlobalLastDeliveryTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.Categories != null)
			{
				// Categories is fed by the Categories list and GlobalCategories by Keywords, both
				// as String children.
				writer.WriteStartElement("t", "Categories", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.Categories)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.Keywords != null)
			{
				writer.WriteStartElement("t", "GlobalCategories", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.Keywords)
				{
					ValueWriter.WriteString(writer, value, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.IsFlagged)
			{
				// FlagStatus is written from FlagStatus only when IsFlagged is set.
				ValueWriter.WriteEnum(writer, message.FlagStatus, "FlagStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// GlobalFlagStatus takes its value from ReminderFlagStatus, gated by HasAttachments.
			if (message.HasAttachments)
			{
				ValueWriter.WriteEnum(writer, message.ReminderFlagStatus, "GlobalFlagStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsEncrypted)
			{
				// The HasAttachments element takes its value from IsSigned under IsEncrypted; the
				// message's own HasAttachments property only gates GlobalFlagStatus above.
				ValueWriter.WriteBoolean(writer, message.IsSigned, "HasAttachments", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsSpam)
			{
				// GlobalHasAttachments comes from IsImportant, gated by IsSpam.
				ValueWriter.WriteBoolean(writer, message.IsImportant, "GlobalHasAttachments", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Each count or size element is paired with a flag and a source property as written;
			// for example, MessageCount comes from Size, guarded by IsForwarded.
			if (message.IsForwarded)
			{
				ValueWriter.WriteInt(writer, message.Size, "MessageCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsMeeting)
			{
				// The remaining counters follow the same pattern: GlobalMessageCount from Priority
				// under IsMeeting, UnreadCount from Sensitivity under IsReply, GlobalUnreadCount
				// from Importance under IsRecalled, Size from Position under IsSubmitted and
				// GlobalSize from Level under IsReadReceiptRequested.
				ValueWriter.WriteInt(writer, message.Priority, "GlobalMessageCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsReply)
			{
				ValueWriter.WriteInt(writer, message.Sensitivity, "UnreadCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsRecalled)
			{
				ValueWriter.WriteInt(writer, message.Importance, "GlobalUnreadCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsSubmitted)
			{
				ValueWriter.WriteInt(writer, message.Position, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsReadReceiptRequested)
			{
				ValueWriter.WriteInt(writer, message.Level, "GlobalSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Item classes are written as ItemClass children rather than String.
			if (message.InternetHeaders != null)
			{
				// ItemClasses is fed by InternetHeaders and GlobalItemClasses by
				// ConversationTopics.
				writer.WriteStartElement("t", "ItemClasses", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.InternetHeaders)
				{
					ValueWriter.WriteString(writer, value, "ItemClass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.ConversationTopics != null)
			{
				writer.WriteStartElement("t", "GlobalItemClasses", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string value in message.ConversationTopics)
				{
					ValueWriter.WriteString(writer, value, "ItemClass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (message.HasImportance)
			{
				// Importance comes from ImportanceChoice under HasImportance, and GlobalImportance
				// from SensitivityChoice under HasSensitivity.
				ValueWriter.WriteEnum(writer, message.ImportanceChoice, "Importance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.HasSensitivity)
			{
				ValueWriter.WriteEnum(writer, message.SensitivityChoice, "GlobalImportance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Identities are matched by exact runtime type, so a subclass of any listed type
			// matches none of these branches and is silently left out.
			if (message.Recipients != null)
			{
				// ItemIds is fed by Recipients; every entry is dereferenced by GetType before any
				// branch is chosen, so a null entry throws NullReferenceException.
				writer.WriteStartElement("t", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/types");
				// Each entry writes at most one child, so an entry of an unlisted type shortens
				// the output and leaves no placeholder.
				foreach (ItemIdentity identity in message.Recipients)
				{
					// An ItemReference is written as RecurringMasterItemId through
					// OccurrenceItemIdWriter.
					if (identity.GetType() == typeof(ItemReference))
					{
						this.occurrenceItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.occurrenceItemIdWriter.WriteXml(writer, (ItemReference)identity);
					}
					if (identity.GetType() == typeof(ContactAddressBook))
					{
						// A ContactAddressBook becomes RecurringMasterItemIdRanges through
						// ItemRangesWriter.
						this.itemRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemRangesWriter.WriteXml(writer, (ContactAddressBook)identity);
					}
					if (identity.GetType() == typeof(EmailAddress))
					{
						// An EmailAddress becomes a plain ItemId through ItemIdWriter, the same
						// writer class used for ConversationId.
						this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemIdWriter.WriteXml(writer, (EmailAddress)identity);
					}
					// An AttachmentReference is written as OccurrenceItemId through
					// RecurringMasterItemIdWriter.
					if (identity.GetType() == typeof(AttachmentReference))
					{
						this.recurringMasterItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.recurringMasterItemIdWriter.WriteXml(writer, (AttachmentReference)identity);
					}
				}
				writer.WriteEndElement();
			}
			if (message.CopyRecipients != null)
			{
				// GlobalItemIds is fed by CopyRecipients and maps each identity type to the same
				// child element name as ItemIds.
				writer.WriteStartElement("t", "GlobalItemIds", "http://schemas.microsoft.com/exchange/services/2006/types");
				// The type checks here come in a different order from ItemIds, but since each
				// identity matches at most one exact type, the output is the same.
				foreach (ItemIdentity identity in message.CopyRecipients)
				{
					if (identity.GetType() == typeof(ContactAddressBook))
					{
						this.itemRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemRangesWriter.WriteXml(writer, (ContactAddressBook)identity);
					}
					if (identity.GetType() == typeof(EmailAddress))
					{
						this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemIdWriter.WriteXml(writer, (EmailAddress)identity);
					}
					if (identity.GetType() == typeof(AttachmentReference))
					{
						this.recurringMasterItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.recurringMasterItemIdWriter.WriteXml(writer, (AttachmentReference)identity);
					}
					if (identity.GetType() == typeof(ItemReference))
					{
						this.occurrenceItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.occurrenceItemIdWriter.WriteXml(writer, (ItemReference)identity);
					}
				}
				writer.WriteEndElement();
			}
			if (message.IsExpired)
			{
				// LastModifiedTime comes from Expiration and is written only when IsExpired is
				// set.
				ValueWriter.WriteDateTime(writer, message.Expiration, "LastModifiedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// InstanceKey and Preview are written without a guard; whatever ValueWriter does with
			// a null value applies here.
			ValueWriter.WriteBase64(writer, message.Thumbnail, "InstanceKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, message.ExternalId, "Preview", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (message.HasPredictedAction)
			{
				// The five enum values here each have their own Has flag: NextPredictedAction from
				// PredictedAction, GroupingAction from SuggestedAction, MailboxScope from
				// SearchLocation, IconIndex from IconIndex and GlobalIconIndex from OverlayIcon.
				ValueWriter.WriteEnum(writer, message.PredictedAction, "NextPredictedAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.HasSuggestedAction)
			{
				ValueWriter.WriteEnum(writer, message.SuggestedAction, "GroupingAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.HasSearchLocation)
			{
				ValueWriter.WriteEnum(writer, message.SearchLocation, "MailboxScope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.HasIconIndex)
			{
				ValueWriter.WriteEnum(writer, message.IconIndex, "IconIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.HasOverlayIcon)
			{
				ValueWriter.WriteEnum(writer, message.OverlayIcon, "GlobalIconIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// DraftItemIds uses the same exact-type dispatch as ItemIds and GlobalItemIds.
			if (message.Attachments != null)
			{
				// DraftItemIds is fed by the Attachments list, whose entries are ItemIdentity
				// values rather than attachment objects.
				writer.WriteStartElement("t", "DraftItemIds", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (ItemIdentity identity in message.Attachments)
				{
					if (identity.GetType() == typeof(ContactAddressBook))
					{
						this.itemRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemRangesWriter.WriteXml(writer, (ContactAddressBook)identity);
					}
					if (identity.GetType() == typeof(AttachmentReference))
					{
						this.recurringMasterItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.recurringMasterItemIdWriter.WriteXml(writer, (AttachmentReference)identity);
					}
					if (identity.GetType() == typeof(EmailAddress))
					{
						this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemIdWriter.WriteXml(writer, (EmailAddress)identity);
					}
					if (identity.GetType() == typeof(ItemReference))
					{
						this.occurrenceItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.occurrenceItemIdWriter.WriteXml(writer, (ItemReference)identity);
					}
				}
				writer.WriteEndElement();
			}
			// HasIrm takes its value from IsLocked and GlobalHasIrm from IsPinned, each gated by
			// its own flag.
			if (message.IsArchived)
			{
				ValueWriter.WriteBoolean(writer, message.IsLocked, "HasIrm", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (message.IsHiddenFromList)
			{
				ValueWriter.WriteBoolean(writer, message.IsPinned, "GlobalHasIrm", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (base.ElementName != null)
			{
				// The wrapper is closed only when one was opened at the start, so with a null
				// element name the caller's open element is left for the caller to close.
				writer.WriteEndElement();
			}
		}
	}
}
