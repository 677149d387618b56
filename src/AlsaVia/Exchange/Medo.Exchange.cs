/*
 * Serializes one response container to XML. An optional outer element wraps one child element for
 * each entry, and two parallel arrays supply the entries: one holds the payloads, the other holds
 * a kind value for each payload. The kind value fixes both the child element name and the payload
 * type it must have. WriteXml walks the arrays in index order. For each entry it either hands the
 * payload to one of four shared helpers, or fetches a dedicated writer by that element name in the
 * fixed messages namespace, checks the payload's runtime type and delegates the writing. Writers
 * come from static lookup-or-create calls, so repeated output for the same element name goes
 * through one instance. Checks run per entry while output is already being produced, so a bad
 * entry stops the write after earlier entries have been emitted.
 */
namespace AlsaVia.Exchange {
    /// <summary>
    /// Writes one container element holding a sequence of response messages. The element kind for
    /// each entry picks its writer and the payload type it expects; a mismatch throws
    /// InvalidOperationException partway through output.
    /// </summary>
    internal class ResponseMessagesSerializer : ElementWriter<ResponseChoices> {

        /// <summary>
        /// Every child element is written in this fixed namespace, whatever namespace the outer
        /// element uses.
        /// </summary>
        private const string MessagesNamespace = "http://schemas.microsoft.com/exchange/services/2006/messages";

        /// <summary>
        /// These fields hold the most recently fetched writer of each kind. Each write in WriteXml
        /// uses the instance it has just fetched, not an earlier one.
        /// </summary>
        private ResponseMessageSerializer2 responseMessageSerializer;
        /// <summary>
        /// Each field below is assigned at a single place in WriteXml or one of its helpers. A
        /// field's name does not always echo the element it serves; for example, personaListWriter
        /// is filled by the FindPeople case.
        /// </summary>
        private PersonaListWriter personaListWriter;
        private NonIndexableItemStatisticsResponseWriter nonIndexableItemStatisticsWriter;
        private PasswordExpirationResponseSerializer passwordExpirationSerializer;
        private RemindersResponseWriter remindersWriter;
        private RoomListsSerializer roomListsSerializer;
        /// <summary>
        /// This field, folderArrayWriter and itemAttachmentsWriter are each set by a shared helper
        /// that serves several element kinds. After a write, each holds the writer for whichever of
        /// its kinds appeared last in the array.
        /// </summary>
        private ItemResponseWriter2 itemResponseWriter;
        private AlternateIdResponseSerializer alternateIdSerializer;
        private FolderArrayResponseWriter folderArrayWriter;
        private ItemAttachmentsWriter itemAttachmentsWriter;
        private ConversationRootWriter conversationRootWriter;
        private PagingInfoSerializer pagingInfoSerializer;
        private ItemDataResponseWriter itemDataWriter;
        private RootFolderResponseWriter rootFolderWriter;
        private SearchResultsResponseSerializer searchResultsSerializer;
        private MailboxStatisticsResponseWriter mailboxStatisticsWriter;
        private GetDelegateTokenResponseSerializer delegateTokenSerializer;
        private ConversationHolderWriter conversationHolderWriter;
        /// <summary>
        /// This field, mailboxHoldResponse and searchMailboxesResponse hold the writers whose
        /// output goes through WriteContent rather than WriteXml, as does the plain-response writer
        /// stored by WritePlain.
        /// </summary>
        private DiscoverySearchResponse discoverySearchResponse;
        private SingleNotificationSerializer singleNotificationSerializer;
        private MailboxHoldResponse mailboxHoldResponse;
        private NonIndexableItemDetailsResponseWriter nonIndexableItemDetailsWriter;
        private PersonaResultWriter personaResultWriter;
        private RoomsResponseWriter roomsWriter;
        private SearchMailboxesResultWriter searchMailboxesResultWriter;
        private TimeZoneInfoSerializer timeZoneInfoSerializer;
        private SharingFolderResponseSerializer sharingFolderResponseSerializer;
        private SharingInvitationResultSerializer sharingInvitationResultSerializer;
        private NotificationEventsSerializer notificationEventsSerializer;
        private UserConfigurationResponseSerializer userConfigurationSerializer;
        private PictureInfoWriter pictureInfoWriter;
        private RetentionPolicyContainerWriter retentionPolicyWriter;
        private MovedItemIdWriter movedItemIdWriter;
        private UpdateItemsResponseWriter updateItemsWriter;
        private SharingFolderSerializer sharingFolderSerializer;
        private ResolveNamesResponseSerializer resolveNamesSerializer;
        private SearchMailboxesResponse searchMailboxesResponse;
        private StreamingEventsResponseWriter streamingEventsWriter;
        private MailboxHoldResponseWriter mailboxHoldWriter;
        private SubscriptionSerializer subscriptionSerializer;
        private FolderSyncResponseWriter folderSyncWriter;
        private ItemSyncResponseWriter itemSyncWriter;
        private ItemConflictWriter itemConflictWriter;
        private ConflictMessageWriter conflictMessageWriter;
        private ItemIdResponseWriter itemIdWriter;

        /// <summary>
        /// Both arguments are passed on to the base class constructor. An instance made by calling
        /// this constructor directly is not registered, so GetOrCreate will not hand it out later.
        /// </summary>
        public ResponseMessagesSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
        }

        /// <summary>
        /// Writers are shared per element: the registry key is the namespace, a slash and the
        /// element name, e.g. "ns/GetItemResponseMessage". The first call for a key creates and
        /// registers a writer, and later calls reuse it. Two callers that reach this at the same
        /// moment can each create one, because the lookup and the registration are separate steps
        /// with no lock.
        /// </summary>
        public static ResponseMessagesSerializer GetOrCreate(string elementName, string xmlNamespace) {
            // The key is plain string concatenation, and C# treats a null operand as empty there.
            // So a null elementName with namespace "urn:a" still forms the key "urn:a/", matching
            // the null-ElementName mode that WriteXml supports.
            ResponseMessagesSerializer serializer = NamespacedObjectRegistry.FindObject<ResponseMessagesSerializer>(xmlNamespace + "/" + elementName);
            // A found instance is returned as is, not rebuilt, so it keeps the per-kind fields
            // left over from earlier writes by any caller that shares it.
            if (serializer == null) {
                serializer = new ResponseMessagesSerializer(elementName, xmlNamespace);
                // Registration happens after construction and before the return, so the caller
                // that created the instance gets the very object it registered.
                NamespacedObjectRegistry.RegisterObject(serializer);
            }
            // The result is either the registry's instance or the one just made, so callers
            // receive a non-null writer.
            return serializer;
        }

        /// <summary>
        /// Used only where the element is written from ResponseBase itself. Any non-null subtype
        /// passes, so only a null entry is rejected here.
        /// </summary>
        private static ResponseBase RequireNotNull(ResponseBase response) {
            // Unlike RequireType, no cast is done here. The caller keeps the static ResponseBase
            // type and the runtime subtype is not examined.
            if (response == null) {
                // The message is the same one a failed cast produces, so a caller cannot tell a
                // null plain entry from a mistyped one by the message alone.
                throw new System.InvalidOperationException("Element name does not match its type.");
            }
            return response;
        }

        /// <summary>
        /// Casts the payload to the type the element name requires. A null payload or one of
        /// another runtime type gets the same "does not match" error, so a null entry is reported
        /// as a type mismatch rather than as a missing value.
        /// </summary>
        private static T RequireType<T>(object response) where T : class {
            // The as operator yields null both for a null input and for an object not assignable
            // to T. A payload whose type derives from T therefore passes, while a base-class or
            // unrelated payload fails. The class constraint is what allows as to be used here.
            T typed = response as T;
            if (typed == null) {
                throw new System.InvalidOperationException("Element name does not match its type.");
            }
            return typed;
        }

        /// <summary>
        /// choices itself is dereferenced without a check. When both arrays are empty, the loop
        /// runs zero times and the output is just the empty outer element, or nothing when
        /// ElementName is null.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer, ResponseChoices choices) {
            // A null ElementName writes the child elements directly into whatever element the
            // caller has open. The end element below uses the same test, so the start and end
            // calls always stay balanced on the success path.
            if (ElementName != null) {
                // The prefix is looked up from this instance's namespace rather than passed in.
                // Child elements are written by their own writers in MessagesNamespace, so the
                // outer element and its children can carry different namespaces.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // A null Responses array writes only the outer element, or nothing when ElementName is
            // null. When Responses is non-null, ItemsElementName is dereferenced without a null
            // check.
            if (choices.Responses != null) {
                // Responses and ItemsElementName are parallel arrays: entry i of ItemsElementName
                // names the element used for Responses[i]. A length mismatch would pair a payload
                // with the wrong element name, so it fails before anything inside the loop is
                // written. Note that the outer start element may already have been written when
                // this throws.
                if (choices.Responses.Length != choices.ResponseKinds.Length) {
                    // For example, three payloads with two kinds throw here before the loop
                    // begins. This is the only check on the two arrays as a pair, and it compares
                    // lengths only, not the values inside them.
                    throw new System.InvalidOperationException("Element and its metadata element have different lengths.");
                }
                // Entries are written in array order, so the order of child elements in the output
                // is exactly the order of Responses. If entry i throws, entries 0 through i-1 are
                // already written.
                for (int i = 0; i < choices.Responses.Length; i++) {
                    // The payload is read as ResponseBase, and each case below narrows it to the
                    // concrete type its element requires. The kind value, not the payload's own
                    // type, chooses the writer.
                    ResponseBase response = choices.Responses[i];
                    // An element-name value with no matching case writes nothing for that entry
                    // and moves on without an error. A new ItemsChoiceType4 member therefore needs
                    // its own case here, or its responses disappear from the output without any
                    // sign.
                    switch (choices.ResponseKinds[i]) {
                    // Plain cases reject only a null payload, so any non-null ResponseBase subtype
                    // is accepted for them, whatever kind it was built for.
                    case ItemsChoiceType4.ApplyConversationActionResponseMessage:
                        WritePlain(writer, "ApplyConversationActionResponseMessage", response);
                        break;
                    // Five item kinds route through WriteItemResponse with one payload type. They
                    // differ only in the element name passed, which is also the name used to fetch
                    // the writer.
                    case ItemsChoiceType4.ArchiveItemResponseMessage:
                        WriteItemResponse(writer, "ArchiveItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.ConvertIdResponseMessage:
                        // Each direct case fetches the writer keyed by its own element name, so
                        // kinds that share a writer class still get separate instances. The field
                        // assignment only keeps the last writer used; every write goes through the
                        // instance just fetched.
                        alternateIdSerializer = AlternateIdResponseSerializer.GetOrCreate("ConvertIdResponseMessage", MessagesNamespace);
                        // The cast runs inside the argument list, after the writer has been
                        // fetched. Unlike in the shared helpers, a payload of the wrong type in a
                        // direct case still leaves a writer fetched, possibly created, and stored
                        // in its field before the exception.
                        alternateIdSerializer.WriteXml(writer, RequireType<FolderIdResponse>(response));
                        break;
                    case ItemsChoiceType4.CopyFolderResponseMessage:
                        // Seven folder kinds route to WriteFolderArray, all expecting
                        // TargetListRequest. The element name passed is all that tells them apart
                        // in the output.
                        WriteFolderArray(writer, "CopyFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CopyItemResponseMessage:
                        WriteItemResponse(writer, "CopyItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CreateAttachmentResponseMessage:
                        WriteAttachments(writer, "CreateAttachmentResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CreateFolderPathResponseMessage:
                        WriteFolderArray(writer, "CreateFolderPathResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CreateFolderResponseMessage:
                        WriteFolderArray(writer, "CreateFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CreateItemResponseMessage:
                        WriteItemResponse(writer, "CreateItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.CreateManagedFolderResponseMessage:
                        WriteFolderArray(writer, "CreateManagedFolderResponseMessage", response);
                        break;
                    // Create, Delete and Update user configuration take the plain path, while
                    // GetUserConfiguration has its own writer and requires
                    // UserConfigurationResponse.
                    case ItemsChoiceType4.CreateUserConfigurationResponseMessage:
                        WritePlain(writer, "CreateUserConfigurationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.DeleteAttachmentResponseMessage:
                        // DeleteAttachment requires QueryRequest and a conversation-root writer. A
                        // payload of the ActionListRequest type used by the other two attachment
                        // kinds fails the cast here.
                        conversationRootWriter = ConversationRootWriter.GetOrCreate("DeleteAttachmentResponseMessage", MessagesNamespace);
                        conversationRootWriter.WriteXml(writer, RequireType<QueryRequest>(response));
                        break;
                    case ItemsChoiceType4.DeleteFolderResponseMessage:
                        WritePlain(writer, "DeleteFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.DeleteItemResponseMessage:
                        WritePlain(writer, "DeleteItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.DeleteUserConfigurationResponseMessage:
                        WritePlain(writer, "DeleteUserConfigurationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.EmptyFolderResponseMessage:
                        WritePlain(writer, "EmptyFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.ExpandDLResponseMessage:
                        pagingInfoSerializer = PagingInfoSerializer.GetOrCreate("ExpandDLResponseMessage", MessagesNamespace);
                        pagingInfoSerializer.WriteXml(writer, RequireType<SyncStateResponse>(response));
                        break;
                    case ItemsChoiceType4.ExportItemsResponseMessage:
                        itemDataWriter = ItemDataResponseWriter.GetOrCreate("ExportItemsResponseMessage", MessagesNamespace);
                        itemDataWriter.WriteXml(writer, RequireType<FileUploadRequest>(response));
                        break;
                    case ItemsChoiceType4.FindFolderResponseMessage:
                        rootFolderWriter = RootFolderResponseWriter.GetOrCreate("FindFolderResponseMessage", MessagesNamespace);
                        rootFolderWriter.WriteXml(writer, RequireType<BulkRequest>(response));
                        break;
                    case ItemsChoiceType4.FindItemResponseMessage:
                        // This case and a few others call Create or GetCached rather than
                        // GetOrCreate. Whether those calls reuse a registered instance depends on
                        // that writer class.
                        searchResultsSerializer = SearchResultsResponseSerializer.Create("FindItemResponseMessage", MessagesNamespace);
                        searchResultsSerializer.WriteXml(writer, RequireType<GroupQueryRequest>(response));
                        break;
                    case ItemsChoiceType4.FindMailboxStatisticsByKeywordsResponseMessage:
                        mailboxStatisticsWriter = MailboxStatisticsResponseWriter.GetOrCreate("FindMailboxStatisticsByKeywordsResponseMessage", MessagesNamespace);
                        mailboxStatisticsWriter.WriteXml(writer, RequireType<SearchPreviewStatusResponse>(response));
                        break;
                    case ItemsChoiceType4.FindPeopleResponseMessage:
                        // The two persona kinds use different writers and payload types:
                        // FindPeople takes ItemIdListResponse and GetPersona takes
                        // ItemIdResponse2, so one payload object cannot serve both.
                        personaListWriter = PersonaListWriter.GetOrCreate("FindPeopleResponseMessage", MessagesNamespace);
                        personaListWriter.WriteXml(writer, RequireType<ItemIdListResponse>(response));
                        break;
                    case ItemsChoiceType4.GetAppManifestsResponseMessage:
                        WritePlain(writer, "GetAppManifestsResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetAttachmentResponseMessage:
                        WriteAttachments(writer, "GetAttachmentResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetClientAccessTokenResponseMessage:
                        delegateTokenSerializer = GetDelegateTokenResponseSerializer.Create("GetClientAccessTokenResponseMessage", MessagesNamespace);
                        delegateTokenSerializer.WriteXml(writer, RequireType<OAuthRequest>(response));
                        break;
                    case ItemsChoiceType4.GetClientExtensionResponseMessage:
                        WritePlain(writer, "GetClientExtensionResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetConversationItemsResponseMessage:
                        conversationHolderWriter = ConversationHolderWriter.GetCached("GetConversationItemsResponseMessage", MessagesNamespace);
                        conversationHolderWriter.WriteXml(writer, RequireType<MailboxSettingsResponse>(response));
                        break;
                    case ItemsChoiceType4.GetDiscoverySearchConfigurationResponseMessage:
                        discoverySearchResponse = DiscoverySearchResponse.GetOrCreate("GetDiscoverySearchConfigurationResponseMessage", MessagesNamespace);
                        // These cases call WriteContent instead of WriteXml, matching what those
                        // writer classes expose.
                        discoverySearchResponse.WriteContent(writer, RequireType<MailboxSearchResponse2>(response));
                        break;
                    case ItemsChoiceType4.GetEncryptionConfigurationResponseMessage:
                        WritePlain(writer, "GetEncryptionConfigurationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetEventsResponseMessage:
                        singleNotificationSerializer = SingleNotificationSerializer.GetOrCreate("GetEventsResponseMessage", MessagesNamespace);
                        // GetEvents and GetStreamingEvents also differ in writer and payload type,
                        // FilterRequest here and ResultSetResponse below. Swapping their kind
                        // values makes the cast throw.
                        singleNotificationSerializer.WriteXml(writer, RequireType<FilterRequest>(response));
                        break;
                    case ItemsChoiceType4.GetFolderResponseMessage:
                        WriteFolderArray(writer, "GetFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetHoldOnMailboxesResponseMessage:
                        mailboxHoldResponse = MailboxHoldResponse.GetOrCreate("GetHoldOnMailboxesResponseMessage", MessagesNamespace);
                        mailboxHoldResponse.WriteContent(writer, RequireType<HoldStatusResponse>(response));
                        break;
                    case ItemsChoiceType4.GetItemResponseMessage:
                        WriteItemResponse(writer, "GetItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.GetNonIndexableItemDetailsResponseMessage:
                        nonIndexableItemDetailsWriter = NonIndexableItemDetailsResponseWriter.GetOrCreate("GetNonIndexableItemDetailsResponseMessage", MessagesNamespace);
                        nonIndexableItemDetailsWriter.WriteXml(writer, RequireType<ItemIndexResponse>(response));
                        break;
                    case ItemsChoiceType4.GetNonIndexableItemStatisticsResponseMessage:
                        nonIndexableItemStatisticsWriter = NonIndexableItemStatisticsResponseWriter.GetOrCreate("GetNonIndexableItemStatisticsResponseMessage", MessagesNamespace);
                        nonIndexableItemStatisticsWriter.WriteXml(writer, RequireType<ExpandResponse>(response));
                        break;
                    // The element name here, like those for GetReminders, GetRoomLists, GetRooms
                    // and PerformReminderAction, ends in Response rather than ResponseMessage.
                    // Nothing derives the string from the enum member, so the literal must be kept
                    // in step by hand.
                    case ItemsChoiceType4.GetPasswordExpirationDateResponse:
                        passwordExpirationSerializer = PasswordExpirationResponseSerializer.Create("GetPasswordExpirationDateResponse", MessagesNamespace);
                        passwordExpirationSerializer.WriteXml(writer, RequireType<TimeStampResponse>(response));
                        break;
                    case ItemsChoiceType4.GetPersonaResponseMessage:
                        personaResultWriter = PersonaResultWriter.GetOrCreate("GetPersonaResponseMessage", MessagesNamespace);
                        personaResultWriter.WriteXml(writer, RequireType<ItemIdResponse2>(response));
                        break;
                    case ItemsChoiceType4.GetRemindersResponse:
                        remindersWriter = RemindersResponseWriter.GetOrCreate("GetRemindersResponse", MessagesNamespace);
                        remindersWriter.WriteXml(writer, RequireType<ReminderResponse>(response));
                        break;
                    case ItemsChoiceType4.GetRoomListsResponse:
                        roomListsSerializer = RoomListsSerializer.GetOrCreate("GetRoomListsResponse", MessagesNamespace);
                        roomListsSerializer.WriteXml(writer, RequireType<RoomResponse>(response));
                        break;
                    case ItemsChoiceType4.GetRoomsResponse:
                        roomsWriter = RoomsResponseWriter.GetOrCreate("GetRoomsResponse", MessagesNamespace);
                        roomsWriter.WriteXml(writer, RequireType<RoomListResponse>(response));
                        break;
                    case ItemsChoiceType4.GetSearchableMailboxesResponseMessage:
                        searchMailboxesResultWriter = SearchMailboxesResultWriter.GetOrCreate("GetSearchableMailboxesResponseMessage", MessagesNamespace);
                        searchMailboxesResultWriter.WriteXml(writer, RequireType<SearchPreviewResponse>(response));
                        break;
                    case ItemsChoiceType4.GetServerTimeZonesResponseMessage:
                        timeZoneInfoSerializer = TimeZoneInfoSerializer.GetOrCreate("GetServerTimeZonesResponseMessage", MessagesNamespace);
                        // A kind name and its payload type need not look related, as with server
                        // time zones and BatchRequest here. Only the type argument of the cast
                        // decides what is accepted, so changing a payload type means changing it
                        // in this call.
                        timeZoneInfoSerializer.WriteXml(writer, RequireType<BatchRequest>(response));
                        break;
                    case ItemsChoiceType4.GetSharingFolderResponseMessage:
                        sharingFolderResponseSerializer = SharingFolderResponseSerializer.GetOrCreate("GetSharingFolderResponseMessage", MessagesNamespace);
                        sharingFolderResponseSerializer.WriteXml(writer, RequireType<RecipientResponse>(response));
                        break;
                    case ItemsChoiceType4.GetSharingMetadataResponseMessage:
                        sharingInvitationResultSerializer = SharingInvitationResultSerializer.GetOrCreate("GetSharingMetadataResponseMessage", MessagesNamespace);
                        sharingInvitationResultSerializer.WriteXml(writer, RequireType<ResolutionResponse>(response));
                        break;
                    case ItemsChoiceType4.GetStreamingEventsResponseMessage:
                        notificationEventsSerializer = NotificationEventsSerializer.GetOrCreate("GetStreamingEventsResponseMessage", MessagesNamespace);
                        notificationEventsSerializer.WriteXml(writer, RequireType<ResultSetResponse>(response));
                        break;
                    case ItemsChoiceType4.GetUserConfigurationResponseMessage:
                        userConfigurationSerializer = UserConfigurationResponseSerializer.GetOrCreate("GetUserConfigurationResponseMessage", MessagesNamespace);
                        userConfigurationSerializer.WriteXml(writer, RequireType<UserConfigurationResponse>(response));
                        break;
                    case ItemsChoiceType4.GetUserPhotoResponseMessage:
                        pictureInfoWriter = PictureInfoWriter.GetOrCreate("GetUserPhotoResponseMessage", MessagesNamespace);
                        pictureInfoWriter.WriteXml(writer, RequireType<DownloadItemsResponse>(response));
                        break;
                    case ItemsChoiceType4.GetUserRetentionPolicyTagsResponseMessage:
                        retentionPolicyWriter = RetentionPolicyContainerWriter.GetOrCreate("GetUserRetentionPolicyTagsResponseMessage", MessagesNamespace);
                        retentionPolicyWriter.WriteXml(writer, RequireType<FindRetentionPoliciesResponse>(response));
                        break;
                    case ItemsChoiceType4.MarkAllItemsAsReadResponseMessage:
                        WritePlain(writer, "MarkAllItemsAsReadResponseMessage", response);
                        break;
                    case ItemsChoiceType4.MarkAsJunkResponseMessage:
                        movedItemIdWriter = MovedItemIdWriter.GetCached("MarkAsJunkResponseMessage", MessagesNamespace);
                        // MarkAsJunk, like GetConversationItems, fetches its writer with GetCached
                        // and requires MailboxSearchResponse. A search-mailboxes payload of
                        // SearchResponse type does not pass here.
                        movedItemIdWriter.WriteXml(writer, RequireType<MailboxSearchResponse>(response));
                        break;
                    case ItemsChoiceType4.MoveFolderResponseMessage:
                        WriteFolderArray(writer, "MoveFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.MoveItemResponseMessage:
                        WriteItemResponse(writer, "MoveItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.PerformReminderActionResponse:
                        updateItemsWriter = UpdateItemsResponseWriter.GetOrCreate("PerformReminderActionResponse", MessagesNamespace);
                        updateItemsWriter.WriteXml(writer, RequireType<ItemIdResponse>(response));
                        break;
                    case ItemsChoiceType4.RefreshSharingFolderResponseMessage:
                        sharingFolderSerializer = SharingFolderSerializer.GetOrCreate("RefreshSharingFolderResponseMessage", MessagesNamespace);
                        sharingFolderSerializer.WriteXml(writer, RequireType<EmptyResponse>(response));
                        break;
                    case ItemsChoiceType4.ResolveNamesResponseMessage:
                        resolveNamesSerializer = ResolveNamesResponseSerializer.Create("ResolveNamesResponseMessage", MessagesNamespace);
                        resolveNamesSerializer.WriteXml(writer, RequireType<CalendarQueryRequest>(response));
                        break;
                    case ItemsChoiceType4.SearchMailboxesResponseMessage:
                        searchMailboxesResponse = SearchMailboxesResponse.GetOrCreate("SearchMailboxesResponseMessage", MessagesNamespace);
                        searchMailboxesResponse.WriteContent(writer, RequireType<SearchResponse>(response));
                        break;
                    case ItemsChoiceType4.SendItemResponseMessage:
                        WritePlain(writer, "SendItemResponseMessage", response);
                        break;
                    case ItemsChoiceType4.SendNotificationResponseMessage:
                        streamingEventsWriter = StreamingEventsResponseWriter.GetOrCreate("SendNotificationResponseMessage", MessagesNamespace);
                        streamingEventsWriter.WriteXml(writer, RequireType<SearchRequest>(response));
                        break;
                    case ItemsChoiceType4.SetClientExtensionResponseMessage:
                        WritePlain(writer, "SetClientExtensionResponseMessage", response);
                        break;
                    case ItemsChoiceType4.SetEncryptionConfigurationResponseMessage:
                        WritePlain(writer, "SetEncryptionConfigurationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.SetHoldOnMailboxesResponseMessage:
                        // Get and Set hold on mailboxes use different writers and payload types.
                        // The Get case writes through WriteContent with HoldStatusResponse, while
                        // this one uses WriteXml with HoldResponse.
                        mailboxHoldWriter = MailboxHoldResponseWriter.GetOrCreate("SetHoldOnMailboxesResponseMessage", MessagesNamespace);
                        mailboxHoldWriter.WriteXml(writer, RequireType<HoldResponse>(response));
                        break;
                    case ItemsChoiceType4.SubscribeResponseMessage:
                        subscriptionSerializer = SubscriptionSerializer.GetOrCreate("SubscribeResponseMessage", MessagesNamespace);
                        subscriptionSerializer.WriteXml(writer, RequireType<KeyValueRequest>(response));
                        break;
                    case ItemsChoiceType4.SyncFolderHierarchyResponseMessage:
                        folderSyncWriter = FolderSyncResponseWriter.GetOrCreate("SyncFolderHierarchyResponseMessage", MessagesNamespace);
                        folderSyncWriter.WriteXml(writer, RequireType<ChoiceResponse>(response));
                        break;
                    case ItemsChoiceType4.SyncFolderItemsResponseMessage:
                        itemSyncWriter = ItemSyncResponseWriter.GetOrCreate("SyncFolderItemsResponseMessage", MessagesNamespace);
                        itemSyncWriter.WriteXml(writer, RequireType<ItemsResponse>(response));
                        break;
                    case ItemsChoiceType4.UnsubscribeResponseMessage:
                        WritePlain(writer, "UnsubscribeResponseMessage", response);
                        break;
                    case ItemsChoiceType4.UpdateFolderResponseMessage:
                        WriteFolderArray(writer, "UpdateFolderResponseMessage", response);
                        break;
                    case ItemsChoiceType4.UpdateItemInRecoverableItemsResponseMessage:
                        itemConflictWriter = ItemConflictWriter.GetOrCreate("UpdateItemInRecoverableItemsResponseMessage", MessagesNamespace);
                        // UpdateItemInRecoverableItems requires GroupMemberAddRequest, while
                        // UpdateItem below requires GroupMemberRemoveRequest. The two kinds cannot
                        // share a payload object even though their names are close.
                        itemConflictWriter.WriteXml(writer, RequireType<GroupMemberAddRequest>(response));
                        break;
                    case ItemsChoiceType4.UpdateItemResponseMessage:
                        conflictMessageWriter = ConflictMessageWriter.GetOrCreate("UpdateItemResponseMessage", MessagesNamespace);
                        conflictMessageWriter.WriteXml(writer, RequireType<GroupMemberRemoveRequest>(response));
                        break;
                    case ItemsChoiceType4.UpdateMailboxAssociationResponseMessage:
                        WritePlain(writer, "UpdateMailboxAssociationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.UpdateUserConfigurationResponseMessage:
                        WritePlain(writer, "UpdateUserConfigurationResponseMessage", response);
                        break;
                    case ItemsChoiceType4.UploadItemsResponseMessage:
                        itemIdWriter = ItemIdResponseWriter.GetOrCreate("UploadItemsResponseMessage", MessagesNamespace);
                        // Like every direct case, this one writes exactly one child element's
                        // worth of output per entry by handing the payload to the fetched writer.
                        // Nothing is written between entries.
                        itemIdWriter.WriteXml(writer, RequireType<FileRequest>(response));
                        break;
                    }
                }
            }
            // Skipped if an exception was thrown above, which leaves the writer with an unclosed
            // element.
            if (ElementName != null) {
                // WriteEndElement closes the innermost open element. It matches the start element
                // written at the top only when every child writer has closed every element it
                // opened.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Handles the element kinds that carry only the common response fields; the payload is
        /// written through ResponseBase as it is. The shared helpers below all follow one order:
        /// validate the payload first, then fetch the writer for this element name, then write. As
        /// a result, a payload that fails validation never creates or registers a writer.
        /// </summary>
        private void WritePlain(System.Xml.XmlWriter writer, string elementName, ResponseBase response) {
            RequireNotNull(response);
            // The plain writer is fetched per element name, so each plain kind gets its own
            // instance even though all of them share one writer class.
            ResponseMessageSerializer2 fetchedWriter = ResponseMessageSerializer2.GetOrCreate(elementName, MessagesNamespace);
            // The field is assigned before the write, so it is updated even when the write that
            // follows throws.
            responseMessageSerializer = fetchedWriter;
            // The plain writer receives the payload with the static ResponseBase type, the same
            // reference that was checked for null just above.
            fetchedWriter.WriteContent(writer, response);
        }

        /// <summary>
        /// Shared by the Archive, Copy, Create, Get and Move item cases, which all expect
        /// GroupMemberRequest.
        /// </summary>
        private void WriteItemResponse(System.Xml.XmlWriter writer, string elementName, ResponseBase response) {
            // GroupMemberRequest is the static type the item writer is called with. Any subtype of
            // it passes this cast, and anything else throws before a writer is fetched.
            GroupMemberRequest typed = RequireType<GroupMemberRequest>(response);
            ItemResponseWriter2 fetchedWriter = ItemResponseWriter2.GetOrCreate(elementName, MessagesNamespace);
            // Because five kinds share this helper, the field ends up holding the writer for the
            // element name of the most recent item entry.
            itemResponseWriter = fetchedWriter;
            fetchedWriter.WriteXml(writer, typed);
        }

        /// <summary>
        /// Shared by the folder create, copy, move, get and update cases and by CreateFolderPath
        /// and CreateManagedFolder, which all expect TargetListRequest.
        /// </summary>
        private void WriteFolderArray(System.Xml.XmlWriter writer, string elementName, ResponseBase response) {
            // Checking first means a mistyped folder payload throws with no folder writer fetched
            // for this element name, so the registry is left untouched.
            TargetListRequest typed = RequireType<TargetListRequest>(response);
            FolderArrayResponseWriter fetchedWriter = FolderArrayResponseWriter.GetOrCreate(elementName, MessagesNamespace);
            folderArrayWriter = fetchedWriter;
            // The typed reference produced by the cast is what gets written, so the writer sees
            // the payload as TargetListRequest.
            fetchedWriter.WriteXml(writer, typed);
        }

        /// <summary>
        /// Shared by the Create and Get attachment cases, which expect ActionListRequest.
        /// DeleteAttachment goes through its own case and type.
        /// </summary>
        private void WriteAttachments(System.Xml.XmlWriter writer, string elementName, ResponseBase response) {
            // ActionListRequest is required here for both attachment kinds that use this helper,
            // and any subtype of it passes.
            ActionListRequest typed = RequireType<ActionListRequest>(response);
            ItemAttachmentsWriter fetchedWriter = ItemAttachmentsWriter.GetOrCreate(elementName, MessagesNamespace);
            itemAttachmentsWriter = fetchedWriter;
            // The payload is written through the instance just fetched, the same one now held in
            // itemAttachmentsWriter.
            fetchedWriter.WriteXml(writer, typed);
        }
    }
}
