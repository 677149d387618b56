using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a conversation's items, choosing the writer for each item from its exact runtime
	/// type, with one cached field per writer.
	/// </summary>
	internal class ConversationItemsWriter : ElementWriter<SettingOptions>	{
		private CalendarItemWriter2 calendarItemWriter2;
		private CalendarItemWriter calendarItemWriter;
		private ContainerItemWriter containerItemWriter;
		private CalendarProposalWriter calendarProposalWriter;
		private MessageWriter messageWriter;
		private MessageItemWriter messageItemWriter;
		private ExtendedBodyItemWriter extendedBodyItemWriter;
		private ExtendedSummaryWriter extendedSummaryWriter;
		private BodyItemDetailWriter bodyItemDetailWriter;
		private BodyItemSummaryWriter bodyItemSummaryWriter;
		private ContainerEntryWriter containerEntryWriter;
		private TaskItemWriter taskItemWriter;
		private PlainSummaryWriter plainSummaryWriter;
		private ContactWriter contactWriter;
		private CalendarItemWriter3 calendarItemWriter3;
		private BodyItemListWriter bodyItemListWriter;
		private PlainItemWriter plainItemWriter;
		private DistributionListWriter distributionListWriter;
		private BodyItemEntryWriter bodyItemEntryWriter;
		private ItemWriter itemWriter;
		private CalendarEventWriter calendarEventWriter;
		private ParentItemSerializer parentItemSerializer;

		public ConversationItemsWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
		}

		public static ConversationItemsWriter GetCached(string elementName, string xmlNamespace)
		{
			ConversationItemsWriter writer = NamespacedObjectRegistry.FindObject<ConversationItemsWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ConversationItemsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, SettingOptions options)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// A null item array writes the Items wrapper with no children.
			if (options.Items != null)
			{
				ItemBase[] items = options.Items;
				for (int j = 0; j < items.Length; j++)
				{
					// A null entry would throw on GetType below, since there is no null check
					// here.
					ItemBase item = items[j];
					// Matching uses exact type equality, not "is", so a subclass of a listed type
					// matches none of these branches and is written as nothing. Because the types
					// compared are distinct, at most one branch runs for any item, even though the
					// checks are not chained with else.
					if (item.GetType() == typeof(ContactGroupItem))
					{
						this.calendarItemWriter2 = CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.calendarItemWriter2.WriteContents(xmlWriter, (ContactGroupItem)(object)item);
					}


					// Some writers come from Create and others from GetOrCreate or GetCached; each
					// branch must keep the factory its writer type provides.
					if (item.GetType() == typeof(CalendarItem2))
					{
						this.calendarItemWriter = CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.calendarItemWriter.WriteXml(xmlWriter, (CalendarItem2)(object)item);
					}


					if (item.GetType() == typeof(AcceptSharingInvitationData))
					{
						this.containerItemWriter = ContainerItemWriter.GetOrCreate("AcceptSharingInvitation", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.containerItemWriter.WriteXml(xmlWriter, (AcceptSharingInvitationData)(object)item);
					}


					if (item.GetType() == typeof(ExpiringDeferredItemState))
					{
						this.calendarProposalWriter = CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.calendarProposalWriter.WriteContents(xmlWriter, (ExpiringDeferredItemState)(object)item);
					}


					// The element name is chosen by the branch and not by the type name; for
					// example, CalendarItemBase is written as Message. Renaming an element
					// therefore means changing it here.
					if (item.GetType() == typeof(CalendarItemBase))
					{
						this.messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.messageWriter.WriteXml(xmlWriter, (CalendarItemBase)(object)item);
					}


					if (item.GetType() == typeof(BinaryAttachmentRecord))
					{
						this.messageItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.messageItemWriter.WriteContent(xmlWriter, (BinaryAttachmentRecord)(object)item);
					}


					if (item.GetType() == typeof(PostReplyItemData))
					{
						this.extendedBodyItemWriter = ExtendedBodyItemWriter.GetOrCreate("PostReplyItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.extendedBodyItemWriter.WriteXml(xmlWriter, (PostReplyItemData)(object)item);
					}


					if (item.GetType() == typeof(RemoveItemData))
					{
						this.extendedSummaryWriter = ExtendedSummaryWriter.GetOrCreate("RemoveItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.extendedSummaryWriter.WriteXml(xmlWriter, (RemoveItemData)(object)item);
					}


					if (item.GetType() == typeof(ReplyAllToItemData))
					{
						this.bodyItemDetailWriter = BodyItemDetailWriter.GetOrCreate("ReplyAllToItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.bodyItemDetailWriter.WriteXml(xmlWriter, (ReplyAllToItemData)(object)item);
					}


					if (item.GetType() == typeof(ReplyToItemData))
					{
						this.bodyItemSummaryWriter = BodyItemSummaryWriter.GetOrCreate("ReplyToItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.bodyItemSummaryWriter.WriteXml(xmlWriter, (ReplyToItemData)(object)item);
					}


					if (item.GetType() == typeof(SuppressReadReceiptData))
					{
						this.containerEntryWriter = ContainerEntryWriter.GetOrCreate("SuppressReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.containerEntryWriter.WriteXml(xmlWriter, (SuppressReadReceiptData)(object)item);
					}


					if (item.GetType() == typeof(TaskRecord))
					{
						this.taskItemWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.taskItemWriter.WriteContent(xmlWriter, (TaskRecord)(object)item);
					}


					if (item.GetType() == typeof(TentativelyAcceptItemData))
					{
						this.plainSummaryWriter = PlainSummaryWriter.GetOrCreate("TentativelyAcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.plainSummaryWriter.WriteXml(xmlWriter, (TentativelyAcceptItemData)(object)item);
					}


					if (item.GetType() == typeof(ContactItem2))
					{
						this.contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.contactWriter.WriteContents(xmlWriter, (ContactItem2)(object)item);
					}


					if (item.GetType() == typeof(CalendarEventRecord))
					{
						this.calendarItemWriter3 = CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.calendarItemWriter3.WriteContent(xmlWriter, (CalendarEventRecord)(object)item);
					}


					if (item.GetType() == typeof(CancelCalendarItemData))
					{
						this.bodyItemListWriter = BodyItemListWriter.GetOrCreate("CancelCalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.bodyItemListWriter.WriteXml(xmlWriter, (CancelCalendarItemData)(object)item);
					}


					if (item.GetType() == typeof(DeclineItemData))
					{
						this.plainItemWriter = PlainItemWriter.GetOrCreate("DeclineItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.plainItemWriter.WriteXml(xmlWriter, (DeclineItemData)(object)item);
					}


					if (item.GetType() == typeof(ContactRecord))
					{
						this.distributionListWriter = DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.distributionListWriter.WriteXml(xmlWriter, (ContactRecord)(object)item);
					}


					if (item.GetType() == typeof(ForwardItemData))
					{
						this.bodyItemEntryWriter = BodyItemEntryWriter.GetOrCreate("ForwardItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.bodyItemEntryWriter.WriteXml(xmlWriter, (ForwardItemData)(object)item);
					}


					// Only an item whose runtime type is exactly ItemBase reaches the generic Item
					// writer; an unlisted derived type produces no output and raises no error.
					if (item.GetType() == typeof(ItemBase))
					{
						this.itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemWriter.WriteXml(xmlWriter, item);
					}


					if (item.GetType() == typeof(DeferredItemState))
					{
						this.calendarEventWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.calendarEventWriter.WriteContents(xmlWriter, (DeferredItemState)(object)item);
					}


					// The item is written with the element name AcceptItem, through the writer
					// cached for that name.
					if (item.GetType() == typeof(DeletedOccurrence))
					{
						this.parentItemSerializer = ParentItemSerializer.GetCached("AcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.parentItemSerializer.WriteXml(xmlWriter, (DeletedOccurrence)(object)item);
					}

				}
			}
			// Closes the Items wrapper only if one was opened above, so the start and end elements
			// always stay paired.
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
