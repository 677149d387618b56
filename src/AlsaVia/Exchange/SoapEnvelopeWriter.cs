using AlsaVia.Exchange;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SoapEnvelopeWriter
	{
		/// <summary>
		/// Builds the one table that maps each request, header and item type to the serializer that
		/// writes its XML element. Each Add throws on a duplicate key, and a throw here fails the
		/// whole type. After that, every later use of SoapEnvelopeWriter throws
		/// TypeInitializationException, so each type may appear only once.
		/// </summary>
		static SoapEnvelopeWriter()
		{
			// Keys are exact runtime types, because lookups pass GetType(). A subclass needs its
			// own entry; it does not inherit its base type's serializer.
			SoapEnvelopeWriter.serializers = new Dictionary<Type, ElementSerializerBase>();
			// Entries from here through the UpdateItemInRecoverableItems line write request
			// elements in the messages namespace. The envelope binds that namespace to the prefix
			// "m".
			SoapEnvelopeWriter.serializers.Add(typeof(ListOperation), ExtendedPropertiesWriter.Create("GetImItemList", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(MultiListOperation), ContactGroupWriter.Create("GetImItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(OwnerRefreshOperation), ContactLinkWriter.Create("RemoveContactFromImList", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(OwnerLookupOperation), GroupIdReferenceSerializer.Create("RemoveDistributionGroupFromImList", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(OwnerCheckOperation), GroupIdSerializer.Create("RemoveImGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(OwnedOperation), GroupRenameSerializer.Create("SetImGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ToggleOperation), ImListMigrationSerializer.Create("SetImListMigrationCompleted", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DefaultOperation), EmptyBaseSerializer.Create("GetUserRetentionPolicyTags", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(UploadAttachmentRequest), ManifestWriter.Create("InstallApp", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetAppManifestRequest), IdWriter.Create("UninstallApp", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DisableAppRequest), DisableReasonWriter.Create("DisableApp", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetRoomListsRequest), EmptyInfoWriter.Create("GetAppMarketplaceUrl", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(PhotoOperation), EmailSizeSerializer.Create("GetUserPhoto", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetTeamMailboxesRequest), PlainRequestWriter.Create("GetRoomLists", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetUserPhotoRequest), RoomListWriter.Create("GetRooms", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindMessageTrackingRequest), MessageTrackingWriter.Create("FindMessageTrackingReport", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetMessageTrackingReportRequest), GetMessageTrackingReportWriter.GetOrCreateGetMessageTrackingReport("GetMessageTrackingReport", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindConversationsRequest), FindConversationSerializer.GetOrCreate("FindConversation", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetStatisticsRequest), ConversationActionsSerializer.GetOrCreate("ApplyConversationAction", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindItemRequest), FindConversationWriter.GetOrCreateFindConversation("GetConversationItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindInsightsRequest), FindPeopleSerializer.GetOrCreate("FindPeople", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetMailboxPolicyRequest), PersonaSerializer.GetOrCreate("GetPersona", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeleteDiscoverySearchRequest), GetInboxRulesWriter.GetOrCreateGetInboxRules("GetInboxRules", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetExportStatusRequest), UpdateInboxRulesWriter.GetOrCreateUpdateInboxRules("UpdateInboxRules", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetPersonaRequest), MailboxSmtpAddressSerializer.GetOrCreate("GetPasswordExpirationDate", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetSearchKeyRequest), GetSearchableMailboxesQueryWriter.GetOrCreateGetSearchableMailboxesQuery("GetSearchableMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SearchMailboxesRequest), FindMailboxSearchWriter.GetOrCreateFindMailboxSearch("SearchMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetDiscoverySearchRequest), GetDiscoverySearchConfigurationWriter.GetOrCreateGetDiscoverySearchConfiguration("GetDiscoverySearchConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetHoldStatusRequest), GetHoldOnMailboxesWriter.GetOrCreateGetHoldOnMailboxes("GetHoldOnMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SetHoldRequest), SetHoldOnMailboxesWriter.GetOrCreateSetHoldOnMailboxes("SetHoldOnMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetMailboxItemsRequest), SearchableMailboxArchiveWriter.GetOrCreateSearchableMailboxArchive("GetNonIndexableItemStatistics", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindPagedItemRequest), FindSearchableMailboxesWriter.GetOrCreateFindSearchableMailboxes("GetNonIndexableItemDetails", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindMailboxItemsRequest), MarkAllItemsAsReadWriter.GetOrCreateMarkAllItemsAsRead("MarkAllItemsAsRead", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetItemRequest), ItemMoveWriter.Create("MarkAsJunk", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetRoomsRequest), SimpleInfoWriter.Create("GetAppManifests", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(UpdateFolderRequest), ImAddressWriter2.Create("AddNewImContactToGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CreateFolderRequest), PhoneNumbersWriter.Create("AddNewTelUriContactToGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(MoveItemRequest), ContactAndGroupWriter.Create("AddImContactToGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CopyItemRequest), ContactIdentityWriter.Create("RemoveImContactFromGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(KeyOperation), DisplayNameWriter.Create("AddImGroup", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(PairOperation), EmailAddressWriter3.Create("AddDistributionGroupToImList", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(MoveItemsRequest), SaveItemToFolderSerializer.Create("SendItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SoftDeleteItemsRequest), CopyItemSerializer.Create("MoveItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(HardDeleteItemsRequest), MoveItemSerializer.Create("CopyItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CopyItemsRequest), ArchiveItemSerializer.Create("ArchiveItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetItemInfoRequest), CreateAttachmentSerializer.GetOrCreate("CreateAttachment", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetCategoryRequest), AttachmentIdsSerializer.GetOrCreate("DeleteAttachment", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindCategoryRequest), AttachmentsShapeSerializer.GetOrCreate("GetAttachment", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetServiceOwnerRequest), TokenRequestsSerializer.GetOrCreate("GetClientAccessToken", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ForwardMeetingRequest), GetDelegateRequestWriter.GetOrCreate("GetDelegate", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SendMeetingUpdateRequest), DelegateUpdateWriter.Create("AddDelegate", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CancelMeetingRequest), UserIdsWriter.Create("RemoveDelegate", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SendMeetingResponseRequest), DelegateUsersWriter.Create("UpdateDelegate", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CreateUserConfigurationRequest), UserConfigurationDetailWriter.Create("CreateUserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeleteUserConfigurationRequest), UserConfigurationNameWriter.Create("DeleteUserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetUserConfigurationRequest), UserConfigurationPropertiesWriter.Create("GetUserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetUserConfigurationNamesRequest), UserConfigurationWriter.Create("UpdateUserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SyncFolderHierarchyRequest), GetUserAvailabilityRequestWriter.GetOrCreate("GetUserAvailabilityRequestType", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SubscribeRequest), GetUserOofSettingsRequestWriter.GetOrCreate("GetUserOofSettingsRequest", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetEventsRequest), SetUserOofSettingsRequestWriter.GetOrCreate("SetUserOofSettingsRequest", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetServiceConfigurationRequest), ServiceConfigurationWriter.Create("GetServiceConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetMailTipsRequest), MailTipsSerializer2.GetOrCreate("GetMailTips", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetAttachmentContentRequest), PlayOnPhoneSerializer.GetOrCreate("PlayOnPhone", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SetClientExtensionRequest), PhoneCallSerializer.GetOrCreate("GetPhoneCallInformation", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetClientExtensionRequest), PhoneCallRequestWriter.GetOrCreate("DisconnectPhoneCall", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetSharingInvitationRequest), ShareFolderWriter.Create("GetSharingMetadata", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetSharingMetadataRequest), SharingFolderIdWriter.Create("RefreshSharingFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ShareFolderRequest), SharingMemberWriter.Create("GetSharingFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SetTeamMailboxLifecycleRequest), TeamMailboxWriter.Create("SetTeamMailbox", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetTeamMailboxRequest), EmailAddressWriter4.Create("UnpinTeamMailbox", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ResolveNamesRequest), ResolveNamesSerializer.GetOrCreate("ResolveNames", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetOofSettingsRequest), MailboxLookupRequestWriter.GetOrCreate("ExpandDL", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetFreeBusyRequest), GetServerTimeZonesRequestWriter.GetOrCreate("GetServerTimeZones", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindFolderRequest), FindFolderWriter.Create("FindFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindItemsInFolderRequest), FindItemSerializer.Create("FindItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(FindFolderPathRequest), GetFolderWriter.Create("GetFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetFolderPermissionsRequest), ItemsWriter.Create("UploadItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetUnreadCountRequest), ItemIdsWriter.Create("ExportItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ConvertIdRequest), ConvertIdRequestWriter.GetOrCreate("ConvertId", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(MarkAsReadRequest), CreateFolderWriter.Create("CreateFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CreateFolderPathRequest), CreateFolderPathWriter.Create("CreateFolderPath", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeleteFolderPathRequest), EmptyFolderWriter.Create("DeleteFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeleteFolderRequest), DeleteFolderWriter.Create("EmptyFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetFolderRequest), SyncFolderHierarchyChangesWriter.Create("UpdateFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(EmptyFolderAsyncRequest), MoveFolderWriter.Create("MoveFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(EmptyFolderRequest), CopyFolderWriter.Create("CopyFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetCustomDataRequest), SubscriptionRequestWriter.GetOrCreate("Subscribe", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetMailboxSettingsRequest), UnsubscribeRequestWriter.GetOrCreate("Unsubscribe", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetDelegateRequest), GetEventsRequestWriter.GetOrCreate("GetEvents", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetAttachmentsRequest), SubscribeRequestWriter.GetOrCreate("GetStreamingEvents", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetRoutingInfoRequest), SyncFolderHierarchyRequestWriter.GetOrCreate("SyncFolderHierarchy", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(SyncFolderItemsRequest), SyncFolderItemsRequestWriter.GetOrCreate("SyncFolderItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(ResolveRecipientsRequest), GetFolderRequestWriter.GetOrCreate("CreateManagedFolder", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(GetEffectiveRightsRequest), GetItemSerializer.Create("GetItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(CreateItemRequest), CreateItemSerializer2.Create("CreateItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeleteCalendarItemsRequest), DeleteItemSerializer.Create("DeleteItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(UpdateItemRequest), UpdateItemSerializer.Create("UpdateItem", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			SoapEnvelopeWriter.serializers.Add(typeof(UpdateItemsRequest), ItemUpdateSerializer.Create("UpdateItemInRecoverableItems", "http://schemas.microsoft.com/exchange/services/2006/messages"));
			// Entries from here on write elements in the types namespace, bound to the prefix "t"
			// on the envelope. They serve as SOAP headers, such as the server version or
			// impersonation, or as items nested inside request bodies.
			SoapEnvelopeWriter.serializers.Add(typeof(ExtensibleElement), StringElementSerializer.GetOrCreate("MailboxCultureType", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedOptions), ServerVersionInfoWriter.GetOrCreate("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedElementWithAttributes), TimeZoneWriter.GetOrCreate("TimeZoneContextType", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedWrapperWithAttributes), ConnectingSidWriter.GetOrCreate("ExchangeImpersonationType", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedVersionedElement), ExchangeVersionWriter.GetOrCreate("RequestServerVersion", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedStringPair), RolesWriter.GetOrCreate("ManagementRoleType", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SerializedStringList), StringListWriter.GetOrCreate("DateTimePrecisionType", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ContactGroupItem), CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types"));
			// The element name passed to each factory is the name written on the wire. It is not
			// derived from the key type's name, so the pairs must be kept together by hand.
			SoapEnvelopeWriter.serializers.Add(typeof(CalendarItem2), CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(AcceptSharingInvitationData), ContainerItemWriter.GetOrCreate("AcceptSharingInvitation", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ExpiringDeferredItemState), CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(CalendarItemBase), MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(BinaryAttachmentRecord), MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(PostReplyItemData), ExtendedBodyItemWriter.GetOrCreate("PostReplyItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(RemoveItemData), ExtendedSummaryWriter.GetOrCreate("RemoveItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ReplyAllToItemData), BodyItemDetailWriter.GetOrCreate("ReplyAllToItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ReplyToItemData), BodyItemSummaryWriter.GetOrCreate("ReplyToItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(SuppressReadReceiptData), ContainerEntryWriter.GetOrCreate("SuppressReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(TaskRecord), TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(TentativelyAcceptItemData), PlainSummaryWriter.GetOrCreate("TentativelyAcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ContactItem2), ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(CalendarEventRecord), CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(CancelCalendarItemData), BodyItemListWriter.GetOrCreate("CancelCalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeclineItemData), PlainItemWriter.GetOrCreate("DeclineItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ContactRecord), DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ForwardItemData), BodyItemEntryWriter.GetOrCreate("ForwardItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(ItemBase), ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeferredItemState), CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types"));
			SoapEnvelopeWriter.serializers.Add(typeof(DeletedOccurrence), ParentItemSerializer.GetCached("AcceptItem", "http://schemas.microsoft.com/exchange/services/2006/types"));
		}

		/// <summary>
		/// Exact-type lookup. A type with no entry throws KeyNotFoundException; nothing falls back
		/// to a base type.
		/// </summary>
		public static ElementSerializerBase GetSerializer(Type type)
		{
			return SoapEnvelopeWriter.serializers[type];
		}

		/// <summary>
		/// Writes a complete envelope into output. The XML declaration is left out because the text
		/// goes into a StringBuilder, not a byte stream.
		/// </summary>
		public void WriteEnvelopeToString(StringBuilder output, object body, params ExchangeObjectBase[] headers)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// The encoding is UTF-8 with no byte-order mark. When the writer targets a
			// StringBuilder, no preamble bytes are ever emitted.
			settings.Encoding = new UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			// Disposing the writer closes any open elements and flushes all pending text into
			// output. output is only complete after this block ends.
			using (XmlWriter writer = XmlWriter.Create(output, settings))
			{
				this.WriteEnvelope(writer, body, headers);
			}
		}

		/// <summary>
		/// Writes Envelope, then the optional Header, then Body, in the order SOAP requires. A null
		/// body throws NullReferenceException. So does a null entry in headers, because GetType()
		/// is called on each value.
		/// </summary>
		public void WriteEnvelope(XmlWriter writer, object body, params ExchangeObjectBase[] headers)
		{
			writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
			// The xsi, m and t prefixes are declared once on the root element. Serializers nested
			// below can then write prefixed names and xsi:type values without redeclaring them.
			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteAttributeString("xmlns", "m", null, "http://schemas.microsoft.com/exchange/services/2006/messages");
			writer.WriteAttributeString("xmlns", "t", null, "http://schemas.microsoft.com/exchange/services/2006/types");
			// Calling with no header arguments passes an empty array, not null, so an empty Header
			// element is still written. Only an explicit null leaves Header out.
			if (headers != null)
			{
				writer.WriteStartElement("soap", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
				// Headers are written in array order. Each header type must have an entry in the
				// table, or the envelope is left half-written when the lookup throws.
				foreach (ExchangeObjectBase header in headers)
				{
					SoapEnvelopeWriter.GetSerializer(header.GetType()).WriteContent(writer, header);
				}
				writer.WriteEndElement();
			}
			writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
			// The serializer is chosen from the body's runtime type, so body must be one of the
			// keys registered above.
			SoapEnvelopeWriter.GetSerializer(body.GetType()).WriteContent(writer, body);
			writer.WriteEndElement();
			// This closes Envelope. The matching WriteEndElement above it closes Body.
			writer.WriteEndElement();
			// Flushes so a caller-supplied stream or writer receives the whole envelope even when
			// the writer is not disposed.
			writer.Flush();
		}

		private static Dictionary<Type, ElementSerializerBase> serializers;
	}
}
