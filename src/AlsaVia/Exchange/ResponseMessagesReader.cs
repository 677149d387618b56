/*
 * Parses the children of one response-messages XML element into a ResponseChoices, turning each
 * recognised child into a ResponseBase and recording an ItemsChoiceType4 kind beside it at the
 * same index. GetInstance hands out one reader per element name through ElementObjectRegistry,
 * creating and registering it on first request. ReadContent steps past the opening element and
 * copies any arrays already on the target into lists. It then loops: it switches on the current
 * node's local name, passes a subtree of that node to a reader fetched under the same name, moves
 * the outer reader on, and records the kind. When CanReadElement reports no more content, it
 * writes both lists back as arrays; the per-kind reader fields live on the registered instance, so
 * each read overwrites them.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the children of a response-messages element into a ResponseChoices, keeping two
    /// parallel arrays: Responses holds each parsed result and ChoiceTypes holds its kind at the
    /// same index. Consumers pair the two by position, so every branch must add to both lists or to
    /// neither.
    /// </summary>
    internal class ResponseMessagesReader : ElementReader<ResponseChoices>
    {
        // serializers
        private ResponseMessageReader2 responseMessageReader;

        /// <summary>
        /// The reader fields below only hold the most recently fetched instance for a branch; each
        /// case fetches its reader again by element name before use, so a field's value carries
        /// nothing between cases or calls.
        /// </summary>
        private PeopleViewReader peopleViewReader;

        /// <summary>
        /// Assigned only by the GetNonIndexableItemStatisticsResponseMessage case; the details
        /// request for non-indexable items goes through searchResultReader instead.
        /// </summary>
        private ItemStatisticsResultReader itemStatisticsResultReader;

        private PasswordExpirationReader passwordExpirationReader;

        private RemindersReader remindersReader;

        private RoomListsReader roomListsReader;

        /// <summary>
        /// Reassigned by the five item cases (archive, copy, create, get, move); after a read it
        /// holds whichever of those instances was fetched last.
        /// </summary>
        private ItemsElementReader itemsElementReader;

        private AlternateIdReader alternateIdReader;

        /// <summary>
        /// Reassigned by seven folder cases; delete folder and empty folder are not among them and
        /// go through responseMessageReader.
        /// </summary>
        private FoldersReader foldersReader;

        /// <summary>
        /// Serves both create attachment and get attachment, while delete attachment is read
        /// through rootItemIdContainerReader.
        /// </summary>
        private AttachmentsReader attachmentsReader;

        private RootItemIdContainerReader rootItemIdContainerReader;

        private PagingInfoReader pagingInfoReader;

        private ItemIdAndDataReader itemIdAndDataReader;

        private RootFolderContainerReader rootFolderContainerReader;

        private FindResultReader findResultReader;

        private SearchMailboxStatisticsReader searchMailboxStatisticsReader;

        private TokenHolderReader tokenHolderReader;

        private ConversationResponseReader conversationResponseReader;

        private DiscoverySearchConfigurationsResponseReader discoverySearchConfigurationsResponseReader;

        private NotificationWrapperReader notificationWrapperReader;

        /// <summary>
        /// Used only when getting holds on mailboxes; setting them goes through
        /// mailboxHoldResponseReader, a different reader type.
        /// </summary>
        private HoldOnMailboxesResponseReader holdOnMailboxesResponseReader;

        private SearchResultReader searchResultReader;

        private PersonaHolderReader personaHolderReader;

        private RoomsReader roomsReader;

        /// <summary>
        /// Holds a SearchMailboxesResultReader2 for GetSearchableMailboxesResponseMessage only;
        /// SearchMailboxesResponseMessage uses searchMailboxesResponseReader.
        /// </summary>
        private SearchMailboxesResultReader2 searchMailboxesResultReader;

        private TimeZoneResponseReader timeZoneResponseReader;

        private SharingFolderReader sharingFolderReader;

        private SharingResultReader sharingResultReader;

        private NotificationsResponseReader notificationsResponseReader;

        /// <summary>
        /// Used only by the get user configuration case; create, delete and update of user
        /// configuration use responseMessageReader.
        /// </summary>
        private UserConfigurationResponseReader userConfigurationResponseReader;

        private PictureDataReader pictureDataReader;

        private RetentionPolicyReader retentionPolicyReader;

        private MovedItemIdReader movedItemIdReader;

        private UpdatedItemIdsReader updatedItemIdsReader;

        /// <summary>
        /// Assigned only for RefreshSharingFolderResponseMessage; no other kind is read through
        /// ElementPassThroughReader.
        /// </summary>
        private ElementPassThroughReader elementPassThroughReader;

        private ResolutionSetReader resolutionSetReader;

        private SearchMailboxesResponseReader searchMailboxesResponseReader;

        private NotificationEventReader notificationEventReader;

        private MailboxHoldResponseReader mailboxHoldResponseReader;

        private SubscriptionInfoReader subscriptionInfoReader;

        private SyncFolderHierarchyReader syncFolderHierarchyReader;

        private SyncStateResponseReader syncStateResponseReader;

        /// <summary>
        /// Serves only UpdateItemInRecoverableItemsResponseMessage; the plain update item kind uses
        /// conflictResultsContainerReader.
        /// </summary>
        private AttachmentsAndConflictsReader attachmentsAndConflictsReader;

        private ConflictResultsContainerReader conflictResultsContainerReader;

        /// <summary>
        /// Holds an ItemIdContainerReader2 and is assigned only by the UploadItemsResponseMessage
        /// case.
        /// </summary>
        private ItemIdContainerReader2 itemIdContainerReader;

        /// <summary>
        /// The element name given here is the key under which GetInstance registers this reader, so
        /// it must match the name passed to FindElement for the instance to be reused.
        /// </summary>
        public ResponseMessagesReader(string elementName) : base(elementName)
        {
        }

        /// <summary>
        /// Returns the registered reader for this element name, creating and registering one on
        /// first use. Later calls with the same name get that same instance, so the fields above
        /// are shared by every caller using that name.
        /// </summary>
        public static ResponseMessagesReader GetInstance(string elementName)
        {
            // FindElement is looked up by both type and name, so a reader of another type
            // registered under "ResponseMessages" is not returned here.
            ResponseMessagesReader instance = ElementObjectRegistry.FindElement<ResponseMessagesReader>(elementName);

            // A null lookup result is the sole trigger for creating a reader; any instance found
            // is returned as is.
            if (instance == null)
            {
                // The new reader starts with every reader field null; they are filled only as
                // ReadContent meets matching elements.
                instance = new ResponseMessagesReader(elementName);

                // Registered before it is returned, so even the first caller receives the instance
                // that later GetInstance calls with this name will find.
                ElementObjectRegistry.RegisterElement(instance);
            };

            // Never null: either the registered instance that was found or the one just created.
            return instance;
        }

        /// <summary>
        /// Appends to any results already present in choices instead of replacing them, so calling
        /// this twice on the same object yields the results of both reads in document order.
        /// Elements whose local name matches no case are passed over and add nothing to either
        /// array.
        /// </summary>
        public override void ReadContent(XmlReader reader, ResponseChoices choices)
        {
            // Moves past the opening element so the loop starts on the first child; if the reader
            // is not yet at an element, nothing is advanced here.
            if (ReadUntilElement(reader)) { AdvanceReader(reader); }

            // Copies existing arrays into growable lists; a null array is treated as empty, so
            // after this method Responses and ChoiceTypes are never null, only possibly of length
            // zero.
            var list = choices.Responses == null ? new System.Collections.Generic.List<ResponseBase>() : new System.Collections.Generic.List<ResponseBase>(choices.Responses);
            // Built from the ChoiceTypes array independently of Responses; if the two arrays came
            // in with different lengths, that mismatch is carried over unchanged.
            var list2 = choices.ResponseKinds == null ? new System.Collections.Generic.List<ItemsChoiceType4>() : new System.Collections.Generic.List<ItemsChoiceType4>(choices.ResponseKinds);

            // Each pass handles the current node, then advances; the loop ends only when
            // CanReadElement reports no more content, so the advance below must always happen or
            // the same node would be read forever.
            while (true)
            {
                // Attribute nodes are matched by name too, so an attribute whose local name equals
                // one of the cases is handled the same way as an element of that name.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Matching uses the local name only, so the element's namespace prefix does
                    // not affect which case is chosen.
                    switch (reader.LocalName)
                    {
                        // Worked example: choices arrives with two responses and two kinds, and
                        // the element holds GetItemResponseMessage, an unrecognised child, then
                        // DeleteItemResponseMessage. Both lists end at four entries: index 2 pairs
                        // the item result with GetItemResponseMessage, index 3 pairs the delete
                        // result with DeleteItemResponseMessage, and the unrecognised child leaves
                        // no trace. Matching is ordinal and case-sensitive, as for any C# string
                        // switch, and C# rejects duplicate labels, so each name reaches exactly
                        // one branch.
                        case "DeleteUserConfigurationResponseMessage":
                            {
                                // Several kinds share one reader type; the element name passed
                                // here selects a distinct registered instance for each kind, while
                                // the ChoiceTypes entry below is what tells the kinds apart
                                // afterwards.
                                responseMessageReader = ResponseMessageReader2.GetInstance("DeleteUserConfigurationResponseMessage");

                                // ReadSubtree confines the child reader to this element, so a
                                // child reader that stops early cannot consume the siblings that
                                // follow it.
                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                // Moves the outer reader past what remains of the element just
                                // read through the subtree, so the next pass starts after it.
                                SkipAttributesOfElement(reader, "DeleteUserConfigurationResponseMessage");

                                // Added after the response so both lists grow together; if
                                // CreateAndRead throws, neither list changes for this element and
                                // the assignments at the end are not reached.
                                list2.Add(ItemsChoiceType4.DeleteUserConfigurationResponseMessage);
                            }
                            break;

                        // Each branch repeats one name four times: in the case label, as the
                        // factory key, as the skip argument and as the ItemsChoiceType4 member.
                        // Renaming a kind means changing all four together; otherwise the result
                        // is fetched, skipped or labelled under a different name.
                        case "FindPeopleResponseMessage":
                            {
                                peopleViewReader = PeopleViewReader.GetPeopleViewReader("FindPeopleResponseMessage");

                                // ReadSubtree is called while the outer reader still sits on this
                                // element, before any skip; swapping the two steps would give
                                // CreateAndRead a subtree of whatever node the skip left current.
                                list.Add(peopleViewReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "FindPeopleResponseMessage");

                                list2.Add(ItemsChoiceType4.FindPeopleResponseMessage);
                            }
                            break;

                        // Only the statistics request for non-indexable items lands here; the
                        // matching details request is read by SearchResultReader in its own case
                        // further down.
                        case "GetNonIndexableItemStatisticsResponseMessage":
                            {
                                itemStatisticsResultReader = ItemStatisticsResultReader.GetOrCreate("GetNonIndexableItemStatisticsResponseMessage");

                                list.Add(itemStatisticsResultReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetNonIndexableItemStatisticsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetNonIndexableItemStatisticsResponseMessage);
                            }
                            break;

                        // This label and the next two, like GetRoomsResponse and
                        // PerformReminderActionResponse later, end in Response rather than
                        // ResponseMessage; the enum members carry the same short names, so the
                        // label must not gain a suffix.
                        case "GetPasswordExpirationDateResponse":
                            {
                                passwordExpirationReader = PasswordExpirationReader.Create("GetPasswordExpirationDateResponse");

                                list.Add(passwordExpirationReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetPasswordExpirationDateResponse");

                                list2.Add(ItemsChoiceType4.GetPasswordExpirationDateResponse);
                            }
                            break;

                        // RemindersReader is obtained through Create with the element name;
                        // whatever that factory returns is used once for CreateAndRead and then
                        // kept only in the field.
                        case "GetRemindersResponse":
                            {
                                remindersReader = RemindersReader.Create("GetRemindersResponse");

                                list.Add(remindersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetRemindersResponse");

                                list2.Add(ItemsChoiceType4.GetRemindersResponse);
                            }
                            break;

                        // Room lists and rooms are separate kinds with separate readers;
                        // GetRoomsResponse, further down, uses RoomsReader and records its own
                        // kind.
                        case "GetRoomListsResponse":
                            {
                                roomListsReader = RoomListsReader.Create("GetRoomListsResponse");

                                list.Add(roomListsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetRoomListsResponse");

                                list2.Add(ItemsChoiceType4.GetRoomListsResponse);
                            }
                            break;

                        // The archive result is whatever ItemsElementReader.CreateAndRead returns,
                        // and it must be a ResponseBase for list.Add to compile.
                        case "ArchiveItemResponseMessage":
                            {
                                // Archive, copy, create, get and move item results all share the
                                // item reader and differ only in the name used to fetch it and the
                                // choice type recorded.
                                itemsElementReader = ItemsElementReader.GetInstance("ArchiveItemResponseMessage");

                                list.Add(itemsElementReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ArchiveItemResponseMessage");

                                list2.Add(ItemsChoiceType4.ArchiveItemResponseMessage);
                            }
                            break;

                        // The ConvertId kind gets its own AlternateIdReader; no other branch
                        // fetches that reader type.
                        case "ConvertIdResponseMessage":
                            {
                                alternateIdReader = AlternateIdReader.GetInstance("ConvertIdResponseMessage");

                                list.Add(alternateIdReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ConvertIdResponseMessage");

                                list2.Add(ItemsChoiceType4.ConvertIdResponseMessage);
                            }
                            break;

                        // Nothing else runs between fetching foldersReader and using it, so
                        // reusing one field for several folder kinds cannot mix up instances
                        // within a single pass.
                        case "CopyFolderResponseMessage":
                            {
                                // The copy, create, create-path, create-managed, get, move and
                                // update folder results share the folder reader, keyed by their
                                // own element names.
                                foldersReader = FoldersReader.GetInstance("CopyFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CopyFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.CopyFolderResponseMessage);
                            }
                            break;

                        // Same reader type as archive, but fetched under CopyItemResponseMessage;
                        // the result is recorded as a copy kind even if its runtime type matches
                        // an archive result, and only the kinds array tells them apart.
                        case "CopyItemResponseMessage":
                            {
                                itemsElementReader = ItemsElementReader.GetInstance("CopyItemResponseMessage");

                                list.Add(itemsElementReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CopyItemResponseMessage");

                                list2.Add(ItemsChoiceType4.CopyItemResponseMessage);
                            }
                            break;

                        // Create and get attachment share AttachmentsReader, fetched through
                        // GetAttachmentsReader; delete attachment is read differently, by
                        // RootItemIdContainerReader.
                        case "CreateAttachmentResponseMessage":
                            {
                                attachmentsReader = AttachmentsReader.GetAttachmentsReader("CreateAttachmentResponseMessage");

                                list.Add(attachmentsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateAttachmentResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateAttachmentResponseMessage);
                            }
                            break;

                        // Create-folder-path is its own kind though it reuses the folder reader;
                        // its label sitting ahead of CreateFolderResponseMessage has no effect,
                        // because labels are matched whole, not by prefix.
                        case "CreateFolderPathResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("CreateFolderPathResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateFolderPathResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateFolderPathResponseMessage);
                            }
                            break;

                        // Whole-string matching also keeps CreateFolderResponseMessage apart from
                        // CreateManagedFolderResponseMessage two cases below.
                        case "CreateFolderResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("CreateFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateFolderResponseMessage);
                            }
                            break;

                        // Create item is the third of the five item kinds sharing
                        // ItemsElementReader; each passes its own name to GetInstance.
                        case "CreateItemResponseMessage":
                            {
                                itemsElementReader = ItemsElementReader.GetInstance("CreateItemResponseMessage");

                                list.Add(itemsElementReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateItemResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateItemResponseMessage);
                            }
                            break;

                        // Managed-folder creation records its own kind while reading through the
                        // same folder reader type as the other folder kinds.
                        case "CreateManagedFolderResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("CreateManagedFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateManagedFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateManagedFolderResponseMessage);
                            }
                            break;

                        // ResponseMessageReader2 reads create, delete and update user
                        // configuration; get user configuration is the one user-configuration kind
                        // with its own reader, UserConfigurationResponseReader.
                        case "CreateUserConfigurationResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("CreateUserConfigurationResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "CreateUserConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.CreateUserConfigurationResponseMessage);
                            }
                            break;

                        // Delete attachment yields whatever RootItemIdContainerReader reads,
                        // unlike its create and get counterparts, which use AttachmentsReader.
                        case "DeleteAttachmentResponseMessage":
                            {
                                rootItemIdContainerReader = RootItemIdContainerReader.GetRootItemIdContainerReader("DeleteAttachmentResponseMessage");

                                list.Add(rootItemIdContainerReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "DeleteAttachmentResponseMessage");

                                list2.Add(ItemsChoiceType4.DeleteAttachmentResponseMessage);
                            }
                            break;

                        // Delete folder goes through ResponseMessageReader2, not through the
                        // folder reader used by the other folder kinds.
                        case "DeleteFolderResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("DeleteFolderResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "DeleteFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.DeleteFolderResponseMessage);
                            }
                            break;

                        // Delete item likewise uses ResponseMessageReader2 rather than the item
                        // reader shared by the five item kinds.
                        case "DeleteItemResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("DeleteItemResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "DeleteItemResponseMessage");

                                list2.Add(ItemsChoiceType4.DeleteItemResponseMessage);
                            }
                            break;

                        // A consumer looking for empty-folder results must search ResponseKinds
                        // for this member and take Responses at the same index, since the reader
                        // type alone matches several other kinds.
                        case "EmptyFolderResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("EmptyFolderResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "EmptyFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.EmptyFolderResponseMessage);
                            }
                            break;

                        // ExpandDL's reader is fetched through GetCachedReader, one of several
                        // factory names in use here; this branch depends only on the returned
                        // object's CreateAndRead.
                        case "ExpandDLResponseMessage":
                            {
                                pagingInfoReader = PagingInfoReader.GetCachedReader("ExpandDLResponseMessage");

                                list.Add(pagingInfoReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ExpandDLResponseMessage");

                                list2.Add(ItemsChoiceType4.ExpandDLResponseMessage);
                            }
                            break;

                        // Export items is read by ItemIdAndDataReader; the result is added to the
                        // list before the outer reader is moved on.
                        case "ExportItemsResponseMessage":
                            {
                                itemIdAndDataReader = ItemIdAndDataReader.GetInstance("ExportItemsResponseMessage");

                                list.Add(itemIdAndDataReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ExportItemsResponseMessage");

                                list2.Add(ItemsChoiceType4.ExportItemsResponseMessage);
                            }
                            break;

                        // Find folder and find item use different readers,
                        // RootFolderContainerReader here and FindResultReader next, so the two
                        // kinds are not read interchangeably.
                        case "FindFolderResponseMessage":
                            {
                                rootFolderContainerReader = RootFolderContainerReader.GetInstance("FindFolderResponseMessage");

                                list.Add(rootFolderContainerReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "FindFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.FindFolderResponseMessage);
                            }
                            break;

                        // FindResultReader is fetched with GetOrCreate and, like every branch, is
                        // looked up again on each matching element rather than taken from the
                        // field.
                        case "FindItemResponseMessage":
                            {
                                findResultReader = FindResultReader.GetOrCreate("FindItemResponseMessage");

                                list.Add(findResultReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "FindItemResponseMessage");

                                list2.Add(ItemsChoiceType4.FindItemResponseMessage);
                            }
                            break;

                        // Keyword statistics are read by SearchMailboxStatisticsReader; the long
                        // element name must match its ItemsChoiceType4 member character for
                        // character.
                        case "FindMailboxStatisticsByKeywordsResponseMessage":
                            {
                                searchMailboxStatisticsReader = SearchMailboxStatisticsReader.GetOrCreate("FindMailboxStatisticsByKeywordsResponseMessage");

                                list.Add(searchMailboxStatisticsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "FindMailboxStatisticsByKeywordsResponseMessage");

                                list2.Add(ItemsChoiceType4.FindMailboxStatisticsByKeywordsResponseMessage);
                            }
                            break;

                        // App manifests, client extensions and encryption configuration, both get
                        // and set, are all read by ResponseMessageReader2 under their own names.
                        case "GetAppManifestsResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("GetAppManifestsResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetAppManifestsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetAppManifestsResponseMessage);
                            }
                            break;

                        // Get attachment shares AttachmentsReader with create attachment;
                        // attachmentsReader ends up holding the instance for whichever of them was
                        // read last.
                        case "GetAttachmentResponseMessage":
                            {
                                attachmentsReader = AttachmentsReader.GetAttachmentsReader("GetAttachmentResponseMessage");

                                list.Add(attachmentsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetAttachmentResponseMessage");

                                list2.Add(ItemsChoiceType4.GetAttachmentResponseMessage);
                            }
                            break;

                        // Client access tokens go through TokenHolderReader; nothing else in the
                        // switch uses it.
                        case "GetClientAccessTokenResponseMessage":
                            {
                                tokenHolderReader = TokenHolderReader.GetOrCreate("GetClientAccessTokenResponseMessage");

                                list.Add(tokenHolderReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetClientAccessTokenResponseMessage");

                                list2.Add(ItemsChoiceType4.GetClientAccessTokenResponseMessage);
                            }
                            break;

                        // Get client extension, like set client extension below, records its own
                        // kind though both use ResponseMessageReader2.
                        case "GetClientExtensionResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("GetClientExtensionResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetClientExtensionResponseMessage");

                                list2.Add(ItemsChoiceType4.GetClientExtensionResponseMessage);
                            }
                            break;

                        // Conversation items are read by ConversationResponseReader;
                        // ApplyConversationActionResponseMessage, placed further down, uses
                        // ResponseMessageReader2 instead.
                        case "GetConversationItemsResponseMessage":
                            {
                                conversationResponseReader = ConversationResponseReader.GetOrCreate("GetConversationItemsResponseMessage");

                                list.Add(conversationResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetConversationItemsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetConversationItemsResponseMessage);
                            }
                            break;

                        // The element name is singular while the reader type is
                        // DiscoverySearchConfigurationsResponseReader; the case label, factory key
                        // and choice type all use the singular form.
                        case "GetDiscoverySearchConfigurationResponseMessage":
                            {
                                discoverySearchConfigurationsResponseReader = DiscoverySearchConfigurationsResponseReader.GetOrCreate("GetDiscoverySearchConfigurationResponseMessage");

                                list.Add(discoverySearchConfigurationsResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetDiscoverySearchConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.GetDiscoverySearchConfigurationResponseMessage);
                            }
                            break;

                        // Get encryption configuration is read with ResponseMessageReader2; its
                        // set counterpart follows the same steps under its own name.
                        case "GetEncryptionConfigurationResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("GetEncryptionConfigurationResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetEncryptionConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.GetEncryptionConfigurationResponseMessage);
                            }
                            break;

                        // GetEvents uses NotificationWrapperReader, while streaming events further
                        // down use NotificationsResponseReader; both readers come from
                        // GetCachedReader.
                        case "GetEventsResponseMessage":
                            {
                                notificationWrapperReader = NotificationWrapperReader.GetCachedReader("GetEventsResponseMessage");

                                list.Add(notificationWrapperReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetEventsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetEventsResponseMessage);
                            }
                            break;

                        // Get folder is one of the folder kinds sharing foldersReader; any earlier
                        // value of the field is replaced before use.
                        case "GetFolderResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("GetFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.GetFolderResponseMessage);
                            }
                            break;

                        // Getting holds uses HoldOnMailboxesResponseReader, while setting them, in
                        // SetHoldOnMailboxesResponseMessage, uses MailboxHoldResponseReader.
                        case "GetHoldOnMailboxesResponseMessage":
                            {
                                holdOnMailboxesResponseReader = HoldOnMailboxesResponseReader.GetOrCreate("GetHoldOnMailboxesResponseMessage");

                                list.Add(holdOnMailboxesResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetHoldOnMailboxesResponseMessage");

                                list2.Add(ItemsChoiceType4.GetHoldOnMailboxesResponseMessage);
                            }
                            break;

                        // Get item is read by ItemsElementReader fetched under its own name, like
                        // archive, copy, create and move item.
                        case "GetItemResponseMessage":
                            {
                                itemsElementReader = ItemsElementReader.GetInstance("GetItemResponseMessage");

                                list.Add(itemsElementReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetItemResponseMessage");

                                list2.Add(ItemsChoiceType4.GetItemResponseMessage);
                            }
                            break;

                        // Non-indexable item details use SearchResultReader, whereas the
                        // statistics variant near the top uses ItemStatisticsResultReader.
                        case "GetNonIndexableItemDetailsResponseMessage":
                            {
                                searchResultReader = SearchResultReader.GetOrCreate("GetNonIndexableItemDetailsResponseMessage");

                                list.Add(searchResultReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetNonIndexableItemDetailsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetNonIndexableItemDetailsResponseMessage);
                            }
                            break;

                        // PersonaHolderReader reads the persona result; the FindPeople case near
                        // the top goes through PeopleViewReader.
                        case "GetPersonaResponseMessage":
                            {
                                personaHolderReader = PersonaHolderReader.GetOrCreate("GetPersonaResponseMessage");

                                list.Add(personaHolderReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetPersonaResponseMessage");

                                list2.Add(ItemsChoiceType4.GetPersonaResponseMessage);
                            }
                            break;

                        // This label sits among the Get cases rather than with the other A names;
                        // a C# switch compares labels directly, so position in the switch has no
                        // effect on which branch runs.
                        case "ApplyConversationActionResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("ApplyConversationActionResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ApplyConversationActionResponseMessage");

                                list2.Add(ItemsChoiceType4.ApplyConversationActionResponseMessage);
                            }
                            break;

                        // Like GetRoomListsResponse, this name ends in Response and uses a Create
                        // factory; the case label, key and choice type all keep that short form.
                        case "GetRoomsResponse":
                            {
                                roomsReader = RoomsReader.Create("GetRoomsResponse");

                                list.Add(roomsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetRoomsResponse");

                                list2.Add(ItemsChoiceType4.GetRoomsResponse);
                            }
                            break;

                        // Searchable mailboxes are read by SearchMailboxesResultReader2, kept in a
                        // field named without the 2; the mailbox search itself,
                        // SearchMailboxesResponseMessage, uses a different reader.
                        case "GetSearchableMailboxesResponseMessage":
                            {
                                searchMailboxesResultReader = SearchMailboxesResultReader2.GetOrCreate("GetSearchableMailboxesResponseMessage");

                                list.Add(searchMailboxesResultReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetSearchableMailboxesResponseMessage");

                                list2.Add(ItemsChoiceType4.GetSearchableMailboxesResponseMessage);
                            }
                            break;

                        // Server time zones come from TimeZoneResponseReader via GetCachedReader,
                        // and the result goes into the list as a ResponseBase.
                        case "GetServerTimeZonesResponseMessage":
                            {
                                timeZoneResponseReader = TimeZoneResponseReader.GetCachedReader("GetServerTimeZonesResponseMessage");

                                list.Add(timeZoneResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetServerTimeZonesResponseMessage");

                                list2.Add(ItemsChoiceType4.GetServerTimeZonesResponseMessage);
                            }
                            break;

                        // Sharing folder, sharing metadata and refresh sharing folder each have
                        // their own reader type, so these three kinds are read by three different
                        // readers.
                        case "GetSharingFolderResponseMessage":
                            {
                                sharingFolderReader = SharingFolderReader.Create("GetSharingFolderResponseMessage");

                                list.Add(sharingFolderReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetSharingFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.GetSharingFolderResponseMessage);
                            }
                            break;

                        // SharingResultReader reads sharing metadata; its factory is Create, as
                        // with the sharing folder reader above.
                        case "GetSharingMetadataResponseMessage":
                            {
                                sharingResultReader = SharingResultReader.Create("GetSharingMetadataResponseMessage");

                                list.Add(sharingResultReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetSharingMetadataResponseMessage");

                                list2.Add(ItemsChoiceType4.GetSharingMetadataResponseMessage);
                            }
                            break;

                        // Streaming events are read by NotificationsResponseReader, and GetEvents
                        // earlier uses NotificationWrapperReader, so the two event kinds come from
                        // different readers.
                        case "GetStreamingEventsResponseMessage":
                            {
                                notificationsResponseReader = NotificationsResponseReader.GetCachedReader("GetStreamingEventsResponseMessage");

                                list.Add(notificationsResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetStreamingEventsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetStreamingEventsResponseMessage);
                            }
                            break;

                        // Only the get user configuration kind uses
                        // UserConfigurationResponseReader; create, delete and update of user
                        // configuration use ResponseMessageReader2.
                        case "GetUserConfigurationResponseMessage":
                            {
                                userConfigurationResponseReader = UserConfigurationResponseReader.Create("GetUserConfigurationResponseMessage");

                                list.Add(userConfigurationResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetUserConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.GetUserConfigurationResponseMessage);
                            }
                            break;

                        // User photos are read by PictureDataReader, fetched through GetOrCreate
                        // under this element name.
                        case "GetUserPhotoResponseMessage":
                            {
                                pictureDataReader = PictureDataReader.GetOrCreate("GetUserPhotoResponseMessage");

                                list.Add(pictureDataReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetUserPhotoResponseMessage");

                                list2.Add(ItemsChoiceType4.GetUserPhotoResponseMessage);
                            }
                            break;

                        // Retention policy tags use RetentionPolicyReader; no other branch assigns
                        // retentionPolicyReader.
                        case "GetUserRetentionPolicyTagsResponseMessage":
                            {
                                retentionPolicyReader = RetentionPolicyReader.GetOrCreate("GetUserRetentionPolicyTagsResponseMessage");

                                list.Add(retentionPolicyReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "GetUserRetentionPolicyTagsResponseMessage");

                                list2.Add(ItemsChoiceType4.GetUserRetentionPolicyTagsResponseMessage);
                            }
                            break;

                        // Marking all items as read goes through ResponseMessageReader2, while
                        // MarkAsJunk just below uses MovedItemIdReader.
                        case "MarkAllItemsAsReadResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("MarkAllItemsAsReadResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "MarkAllItemsAsReadResponseMessage");

                                list2.Add(ItemsChoiceType4.MarkAllItemsAsReadResponseMessage);
                            }
                            break;

                        // MovedItemIdReader is used only here; the mark-as-junk result is paired
                        // with its kind by position, like every other.
                        case "MarkAsJunkResponseMessage":
                            {
                                movedItemIdReader = MovedItemIdReader.GetOrCreate("MarkAsJunkResponseMessage");

                                list.Add(movedItemIdReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "MarkAsJunkResponseMessage");

                                list2.Add(ItemsChoiceType4.MarkAsJunkResponseMessage);
                            }
                            break;

                        // Moving a folder reads through FoldersReader, keyed by
                        // MoveFolderResponseMessage.
                        case "MoveFolderResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("MoveFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "MoveFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.MoveFolderResponseMessage);
                            }
                            break;

                        // Move item is the last of the item kinds using ItemsElementReader; its
                        // own name keys the instance fetched.
                        case "MoveItemResponseMessage":
                            {
                                itemsElementReader = ItemsElementReader.GetInstance("MoveItemResponseMessage");

                                list.Add(itemsElementReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "MoveItemResponseMessage");

                                list2.Add(ItemsChoiceType4.MoveItemResponseMessage);
                            }
                            break;

                        // PerformReminderActionResponse has no Message suffix and is read by
                        // UpdatedItemIdsReader, while getting reminders uses RemindersReader.
                        case "PerformReminderActionResponse":
                            {
                                updatedItemIdsReader = UpdatedItemIdsReader.Create("PerformReminderActionResponse");

                                list.Add(updatedItemIdsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "PerformReminderActionResponse");

                                list2.Add(ItemsChoiceType4.PerformReminderActionResponse);
                            }
                            break;

                        // RefreshSharingFolder is read by ElementPassThroughReader, whose
                        // CreateAndRead receives the same kind of subtree reader as every other
                        // branch.
                        case "RefreshSharingFolderResponseMessage":
                            {
                                elementPassThroughReader = ElementPassThroughReader.Create("RefreshSharingFolderResponseMessage");

                                list.Add(elementPassThroughReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "RefreshSharingFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.RefreshSharingFolderResponseMessage);
                            }
                            break;

                        // Name resolution results come from ResolutionSetReader, fetched through
                        // GetOrCreate.
                        case "ResolveNamesResponseMessage":
                            {
                                resolutionSetReader = ResolutionSetReader.GetOrCreate("ResolveNamesResponseMessage");

                                list.Add(resolutionSetReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "ResolveNamesResponseMessage");

                                list2.Add(ItemsChoiceType4.ResolveNamesResponseMessage);
                            }
                            break;

                        // SearchMailboxesResponseReader is distinct from the
                        // SearchMailboxesResultReader2 used for
                        // GetSearchableMailboxesResponseMessage; the similar names need care when
                        // editing either branch.
                        case "SearchMailboxesResponseMessage":
                            {
                                searchMailboxesResponseReader = SearchMailboxesResponseReader.GetOrCreate("SearchMailboxesResponseMessage");

                                list.Add(searchMailboxesResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SearchMailboxesResponseMessage");

                                list2.Add(ItemsChoiceType4.SearchMailboxesResponseMessage);
                            }
                            break;

                        // Send item uses ResponseMessageReader2 and records
                        // SendItemResponseMessage; SendNotificationResponseMessage next uses a
                        // different reader.
                        case "SendItemResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("SendItemResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SendItemResponseMessage");

                                list2.Add(ItemsChoiceType4.SendItemResponseMessage);
                            }
                            break;

                        // SendNotificationResponseMessage is read by NotificationEventReader via
                        // GetCachedReader, a third reader type among the notification-related
                        // kinds after GetEvents and GetStreamingEvents.
                        case "SendNotificationResponseMessage":
                            {
                                notificationEventReader = NotificationEventReader.GetCachedReader("SendNotificationResponseMessage");

                                list.Add(notificationEventReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SendNotificationResponseMessage");

                                list2.Add(ItemsChoiceType4.SendNotificationResponseMessage);
                            }
                            break;

                        // Set client extension pairs with get client extension above; both rely on
                        // ResponseMessageReader2 under their own names.
                        case "SetClientExtensionResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("SetClientExtensionResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SetClientExtensionResponseMessage");

                                list2.Add(ItemsChoiceType4.SetClientExtensionResponseMessage);
                            }
                            break;

                        // Set encryption configuration is read the same way as the get variant,
                        // through ResponseMessageReader2.
                        case "SetEncryptionConfigurationResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("SetEncryptionConfigurationResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SetEncryptionConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.SetEncryptionConfigurationResponseMessage);
                            }
                            break;

                        // Setting holds is read by MailboxHoldResponseReader, not by the
                        // HoldOnMailboxesResponseReader used for getting them.
                        case "SetHoldOnMailboxesResponseMessage":
                            {
                                mailboxHoldResponseReader = MailboxHoldResponseReader.GetOrCreate("SetHoldOnMailboxesResponseMessage");

                                list.Add(mailboxHoldResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SetHoldOnMailboxesResponseMessage");

                                list2.Add(ItemsChoiceType4.SetHoldOnMailboxesResponseMessage);
                            }
                            break;

                        // Subscribe results come from SubscriptionInfoReader, while Unsubscribe
                        // below is read by ResponseMessageReader2.
                        case "SubscribeResponseMessage":
                            {
                                subscriptionInfoReader = SubscriptionInfoReader.GetCachedReader("SubscribeResponseMessage");

                                list.Add(subscriptionInfoReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SubscribeResponseMessage");

                                list2.Add(ItemsChoiceType4.SubscribeResponseMessage);
                            }
                            break;

                        // Folder hierarchy sync uses SyncFolderHierarchyReader and folder item
                        // sync uses SyncStateResponseReader; each is fetched with GetOrCreate.
                        case "SyncFolderHierarchyResponseMessage":
                            {
                                syncFolderHierarchyReader = SyncFolderHierarchyReader.GetOrCreate("SyncFolderHierarchyResponseMessage");

                                list.Add(syncFolderHierarchyReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SyncFolderHierarchyResponseMessage");

                                list2.Add(ItemsChoiceType4.SyncFolderHierarchyResponseMessage);
                            }
                            break;

                        // SyncStateResponseReader reads folder item sync; its kind is recorded
                        // after the outer reader has been moved past the element.
                        case "SyncFolderItemsResponseMessage":
                            {
                                syncStateResponseReader = SyncStateResponseReader.GetOrCreate("SyncFolderItemsResponseMessage");

                                list.Add(syncStateResponseReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "SyncFolderItemsResponseMessage");

                                list2.Add(ItemsChoiceType4.SyncFolderItemsResponseMessage);
                            }
                            break;

                        // Unsubscribe is read with ResponseMessageReader2 under its own name.
                        case "UnsubscribeResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("UnsubscribeResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UnsubscribeResponseMessage");

                                list2.Add(ItemsChoiceType4.UnsubscribeResponseMessage);
                            }
                            break;

                        // Update folder is the last folder kind routed through FoldersReader.
                        case "UpdateFolderResponseMessage":
                            {
                                foldersReader = FoldersReader.GetInstance("UpdateFolderResponseMessage");

                                list.Add(foldersReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UpdateFolderResponseMessage");

                                list2.Add(ItemsChoiceType4.UpdateFolderResponseMessage);
                            }
                            break;

                        // The recoverable-items update and the plain item update use different
                        // readers: AttachmentsAndConflictsReader here,
                        // ConflictResultsContainerReader next.
                        case "UpdateItemInRecoverableItemsResponseMessage":
                            {
                                attachmentsAndConflictsReader = AttachmentsAndConflictsReader.GetInstance("UpdateItemInRecoverableItemsResponseMessage");

                                list.Add(attachmentsAndConflictsReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UpdateItemInRecoverableItemsResponseMessage");

                                list2.Add(ItemsChoiceType4.UpdateItemInRecoverableItemsResponseMessage);
                            }
                            break;

                        // UpdateItemResponseMessage and
                        // UpdateItemInRecoverableItemsResponseMessage never match each other's
                        // label, since a label must equal the whole local name.
                        case "UpdateItemResponseMessage":
                            {
                                conflictResultsContainerReader = ConflictResultsContainerReader.GetInstance("UpdateItemResponseMessage");

                                list.Add(conflictResultsContainerReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UpdateItemResponseMessage");

                                list2.Add(ItemsChoiceType4.UpdateItemResponseMessage);
                            }
                            break;

                        // Mailbox association updates also go through ResponseMessageReader2.
                        case "UpdateMailboxAssociationResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("UpdateMailboxAssociationResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UpdateMailboxAssociationResponseMessage");

                                list2.Add(ItemsChoiceType4.UpdateMailboxAssociationResponseMessage);
                            }
                            break;

                        // Update user configuration is the third user-configuration kind read with
                        // ResponseMessageReader2.
                        case "UpdateUserConfigurationResponseMessage":
                            {
                                responseMessageReader = ResponseMessageReader2.GetInstance("UpdateUserConfigurationResponseMessage");

                                list.Add(responseMessageReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UpdateUserConfigurationResponseMessage");

                                list2.Add(ItemsChoiceType4.UpdateUserConfigurationResponseMessage);
                            }
                            break;

                        // Upload items is read by ItemIdContainerReader2, held in a field named
                        // without the 2. The switch has no default branch, so a name matching none
                        // of these labels leaves both lists unchanged.
                        case "UploadItemsResponseMessage":
                            {
                                itemIdContainerReader = ItemIdContainerReader2.GetInstance("UploadItemsResponseMessage");

                                list.Add(itemIdContainerReader.CreateAndRead(reader.ReadSubtree()));

                                SkipAttributesOfElement(reader, "UploadItemsResponseMessage");

                                list2.Add(ItemsChoiceType4.UploadItemsResponseMessage);
                            }
                            // This break leaves only the switch; the enclosing while(true)
                            // continues to the advance and end checks below.
                            break;
                    }
                }

                // Advancing depends on HasElementName from the base class, not on whether a case
                // matched, so unknown elements are stepped over the same way as known ones.
                if (HasElementName)
                {
                    // For a matched element this runs after SkipAttributesOfElement, so the outer
                    // reader is moved twice in that pass; for an unmatched one it is the only
                    // AdvanceReader or skip call made for it.
                    AdvanceReader(reader);
                }

                // Stops at the end of the enclosing element or input; nothing read after this
                // point is added to the lists.
                if (!CanReadElement(reader))
                {
                    // The only normal exit from the while(true); without it the loop would never
                    // end, since every break above belongs to the switch.
                    break;
                }
            }

            // The arrays are written back only after the loop finishes, so choices keeps its
            // earlier arrays if reading throws partway through.
            choices.Responses = list.ToArray();
            // The kinds list goes back into ResponseKinds, the property it was copied from, so a
            // second call appends after these entries instead of starting over.
            choices.ResponseKinds = list2.ToArray();
        }
    }
}
