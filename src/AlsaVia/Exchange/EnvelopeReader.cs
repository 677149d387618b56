/*
 * Turns a SOAP-style XML response envelope into a typed result object, either from a raw stream or
 * from an already open XmlReader. The constructor builds one table that maps each expected result
 * type to a reader object set up with a response element name, plus readers for header parts.
 * ReadFromXmlReader walks the envelope's top-level nodes, sends the Header subtree to the
 * server-version reader, and sends the Body subtree to the reader registered under the requested
 * type T. ReadFaultString scans a separate stream for the first faultstring element and returns
 * its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange{
    /// <summary>
    /// Reads an envelope by dispatching on the caller's requested result type, so one instance
    /// serves every registered response kind.
    /// </summary>
    internal class EnvelopeReader : XmlElementObject {
        /// <summary>
        /// Keyed by the CLR result type that callers pass as T; the value is the reader whose
        /// ReadValue or CreateAndRead produces that type. Filled once in the constructor and only
        /// read afterwards.
        /// </summary>
        Dictionary<Type, XmlElementObject> readers;

        /// <summary>
        /// Every entry pairs a result type with a reader from a factory method, passing the
        /// response element name that reader is set up for. Dictionary.Add throws ArgumentException
        /// on a duplicate key, so each result type can be registered only once, and adding a second
        /// mapping for an existing type fails at construction.
        /// </summary>
        public EnvelopeReader() : base("Envelope") {
            readers = new Dictionary<Type, XmlElementObject>();

            readers.Add(typeof(GetRulesSetResponse), ImItemListReader.GetOrCreate("GetImItemListResponse"));
            readers.Add(typeof(GetRulesResponse), ImItemListPropertyReader.GetOrCreate("GetImItemsResponse"));
            readers.Add(typeof(ArchiveItemsResponse), PassThroughPropertyReaderE.GetOrCreate("RemoveContactFromImListResponse"));
            readers.Add(typeof(MoveItemsResponse), PassThroughPropertyReaderD.GetOrCreate("RemoveDistributionGroupFromImListResponse"));
            readers.Add(typeof(CopyItemsResponse), PassThroughPropertyReaderC.GetOrCreate("RemoveImGroupResponse"));
            readers.Add(typeof(SyncItemsResponse), PassThroughPropertyReaderB.GetOrCreate("SetImGroupResponse"));
            readers.Add(typeof(SyncFolderResponse), PassThroughPropertyReader.GetOrCreate("SetImListMigrationCompletedResponse"));

            readers.Add(typeof(FindRetentionPoliciesResponse), RetentionPolicyReader.GetOrCreate("GetUserRetentionPolicyTagsResponse"));

            readers.Add(typeof(SearchMailboxResponse), PassThroughElementReader.GetOrCreate("InstallAppResponse"));
            readers.Add(typeof(ImportItemsResponse), NoopElementReader.GetOrCreate("UninstallAppResponse"));
            readers.Add(typeof(ExportItemsResponse), EmptyElementReader.GetOrCreate("DisableAppResponse"));

            readers.Add(typeof(AttachmentDataResponse), AppMarketplaceUrlReader.GetOrCreate("GetAppMarketplaceUrlResponse"));

            readers.Add(typeof(DownloadItemsResponse), PictureDataReader.GetOrCreate("GetUserPhotoResponse"));

            readers.Add(typeof(RoomResponse), RoomListsReader.Create("GetRoomListsResponse"));
            readers.Add(typeof(RoomListResponse), RoomsReader.Create("GetRoomsResponse"));

            readers.Add(typeof(RecipientAliasResponse), MessageTrackingResponseReader2.GetReader("FindMessageTrackingReportResponse"));
            readers.Add(typeof(RecipientListResponse), MessageTrackingResponseReader.GetCached("GetMessageTrackingReportResponse"));

            readers.Add(typeof(MessageListResponse), ConversationViewReader.GetConversationViewReader("FindConversationResponse"));
            readers.Add(typeof(ResponseKindXXXVIII), HandleReader.Instance("ApplyConversationActionResponse"));
            readers.Add(typeof(ResponseKindIV), ExchangeFooterReader.GetOrCreate("GetConversationItemsResponse"));

            readers.Add(typeof(ItemIdListResponse), PeopleViewReader.GetPeopleViewReader("FindPeopleResponse"));
            readers.Add(typeof(ItemIdResponse2), PersonaHolderReader.GetOrCreate("GetPersonaResponseMessage"));

            readers.Add(typeof(RuleListResponse), InboxRulesParser.GetOrCreate("GetInboxRulesResponse"));
            readers.Add(typeof(RuleResponse), RuleOperationErrorsResultReader.GetOrCreate("UpdateInboxRulesResponse"));

            readers.Add(typeof(TimeStampResponse), PasswordExpirationReader.Create("GetPasswordExpirationDateResponse"));

            readers.Add(typeof(SearchPreviewResponse), SearchMailboxesResultReader2.GetOrCreate("GetSearchableMailboxesResponse"));
            readers.Add(typeof(ResponseKindVI), ExchangeContactReader.GetOrCreate("SearchMailboxesResponse"));
            readers.Add(typeof(MailboxSearchResponse2), DiscoverySearchConfigurationsResponseReader.GetOrCreate("GetDiscoverySearchConfigurationResponse"));
            readers.Add(typeof(HoldStatusResponse), HoldOnMailboxesResponseReader.GetOrCreate("GetHoldOnMailboxesResponse"));
            readers.Add(typeof(HoldResponse), MailboxHoldResponseReader.GetOrCreate("SetHoldOnMailboxesResponse"));
            readers.Add(typeof(ExpandResponse), ItemStatisticsResultReader.GetOrCreate("GetNonIndexableItemStatisticsResponse"));
            readers.Add(typeof(ItemIndexResponse), SearchResultReader.GetOrCreate("GetNonIndexableItemDetailsResponse"));
            readers.Add(typeof(ResponseKindV), ExchangeAddressReader.GetOrCreate("MarkAllItemsAsReadResponse"));

            readers.Add(typeof(ResponseKindII), ExchangeHeaderReader.GetOrCreate("MarkAsJunkResponse"));

            readers.Add(typeof(ChunkedDataResponse), ManifestsReader.GetOrCreate("GetAppManifestsResponse"));

            readers.Add(typeof(SetFolderRulesResponse), PersonaUpdateReader.GetOrCreate("AddNewImContactToGroupResponse"));
            readers.Add(typeof(GetFolderRulesResponse), PersonaReader2.GetOrCreate("AddNewTelUriContactToGroupResponse"));
            readers.Add(typeof(ApplyRulesResponse), SkippedElementReader.GetOrCreate("AddImContactToGroupResponse"));
            readers.Add(typeof(DeleteRuleResponse), IgnoredElementReader.GetOrCreate("RemoveImContactFromGroupResponse"));
            readers.Add(typeof(UpdateRuleResponse), ImGroupUpdateReader.GetOrCreate("AddImGroupResponse"));
            readers.Add(typeof(CreateRuleResponse), ImGroupReader2.GetOrCreate("AddDistributionGroupToImListResponse"));

            readers.Add(typeof(ResponseKindXXXIX), LinkReader.Instance("SendItemResponse"));
            readers.Add(typeof(ResponseKindXXIX), AttachmentReader2.Instance("MoveItemResponse"));
            readers.Add(typeof(ResponseKindXXVIII), AliasReader.Instance("CopyItemResponse"));
            readers.Add(typeof(ResponseKindXXV), ExchangeEventReader.GetOrCreate("ArchiveItemResponse"));

            readers.Add(typeof(ResponseKindXXXVI), FolderReader.Instance("CreateAttachmentResponse"));
            readers.Add(typeof(ResponseKindXXXV), EventReader.Instance("DeleteAttachmentResponse"));
            readers.Add(typeof(ResponseKindXXXIV), DomainReader2.Instance("GetAttachmentResponse"));

            readers.Add(typeof(ResponseKindXXIV), ExchangeQuotaReader.GetOrCreate("GetClientAccessTokenResponse"));

            readers.Add(typeof(DelegateMeetingResponse), DeliverMeetingRequestsReader.Create("GetDelegateResponse"));
            readers.Add(typeof(UpdateDelegateResponse), DelegateUpdateResultReader.Create("AddDelegateResponse"));
            readers.Add(typeof(RemoveDelegateResponse), DelegateRemoveResultReader.Create("RemoveDelegateResponse"));
            readers.Add(typeof(AddDelegateResponse), DelegateAddResultReader.Create("UpdateDelegateResponse"));

            readers.Add(typeof(ResponseKindXI), ExchangeRuleReader.GetOrCreate("CreateUserConfigurationResponse"));
            readers.Add(typeof(ResponseKindX), ExchangeFolderReader.GetOrCreate("DeleteUserConfigurationResponse"));
            readers.Add(typeof(ResponseKindIX), ExchangeRecipientReader.GetOrCreate("GetUserConfigurationResponse"));
            readers.Add(typeof(ResponseKindVIII), ExchangeAttachmentReader.GetOrCreate("UpdateUserConfigurationResponse"));

            readers.Add(typeof(MultiFreeBusyResponse), UserAvailabilityResponseReader.GetInstance("GetUserAvailabilityResponse"));

            readers.Add(typeof(OutOfOfficeWrapper), OofSettingsResponseReader.GetInstance("GetUserOofSettingsResponse"));
            readers.Add(typeof(ResponseEnvelope), ResponseMessageReader.GetInstance("SetUserOofSettingsResponse"));

            readers.Add(typeof(ProtectionStatusList), ServiceConfigurationResponsesReader.Create("GetServiceConfigurationResponse"));

            readers.Add(typeof(MailTipsResponse), MailTipsResponsesReader.Create("GetMailTipsResponse"));

            readers.Add(typeof(ProfileRequest), PhoneCallIdHolderReader.Create("PlayOnPhoneResponse"));
            readers.Add(typeof(ConnectionStateResponse), PhoneCallInformationReader.Create("GetPhoneCallInformationResponse"));
            readers.Add(typeof(FlushResponse), DelegatingElementReader.Create("DisconnectPhoneCallResponse"));

            readers.Add(typeof(ResolutionResponse), SharingResultReader.Create("GetSharingMetadataResponse"));
            readers.Add(typeof(EmptyResponse), ElementPassThroughReader.Create("RefreshSharingFolderResponse"));
            readers.Add(typeof(RecipientResponse), SharingFolderReader.Create("GetSharingFolderResponse"));

            readers.Add(typeof(UpdateResponse), IgnoredElementReaderAlt.Create("SetTeamMailboxResponse"));
            readers.Add(typeof(DeleteResponse), IgnoredElementReader2.Create("UnpinTeamMailboxResponse"));

            readers.Add(typeof(ResponseKindXXIII), ExchangeLabelReader.GetOrCreate("ResolveNamesResponse"));
            readers.Add(typeof(ResponseKindXXII), ExchangeGroupReader.GetOrCreate("ExpandDLResponse"));

            readers.Add(typeof(ResponseKindXXI), ExchangeDomainReader.GetOrCreate("GetServerTimeZonesResponse"));

            readers.Add(typeof(ResponseKindXLVIII), UserReader.Instance("FindFolderResponse"));
            readers.Add(typeof(ResponseKindXXVI), AccountReader.Instance("FindItemResponse"));

            readers.Add(typeof(ResponseKindXLIV), QuotaReader.Instance("GetFolderResponse"));

            readers.Add(typeof(ResponseKindL), ItemCollectionReader.GetOrCreate("UploadItemsResponse"));
            readers.Add(typeof(ResponseKindXLIX), ItemReaderBase.GetOrCreate("ExportItemsResponse"));

            readers.Add(typeof(ResponseKindXII), ExchangeCalendarReader.GetOrCreate("ConvertIdResponse"));

            readers.Add(typeof(ResponseKindXLV), RuleReader2.Instance("CreateFolderResponse"));
            readers.Add(typeof(ResponseKindXL), MailboxReader2.Instance("CreateFolderPathResponse"));
            readers.Add(typeof(ResponseKindXLVII), TaskReader2.Instance("DeleteFolderResponse"));
            readers.Add(typeof(ResponseKindXLVI), SettingReader.Instance("EmptyFolderResponse"));
            readers.Add(typeof(ResponseKindXLIII), PermissionReader2.Instance("UpdateFolderResponse"));
            readers.Add(typeof(ResponseKindXLII), OwnerReader.Instance("MoveFolderResponse"));
            readers.Add(typeof(ResponseKindXLI), NoteReader.Instance("CopyFolderResponse"));

            readers.Add(typeof(ResponseKindXIX), ExchangeServerReader.GetOrCreate("SubscribeResponse"));
            readers.Add(typeof(ResponseKindXVIII), ExchangeAccountReader.GetOrCreate("UnsubscribeResponse"));
            readers.Add(typeof(ResponseKindXVII), ExchangeSignatureReader.GetOrCreate("GetEventsResponse"));
            readers.Add(typeof(ResponseKindXVI), ExchangeTemplateReader.GetOrCreate("GetStreamingEventsResponse"));
            readers.Add(typeof(ResponseKindXIV), ExchangeNoteReader.GetOrCreate("SyncFolderHierarchyResponse"));
            readers.Add(typeof(ResponseKindXIII), ExchangeTaskReader.GetOrCreate("SyncFolderItemsResponse"));

            readers.Add(typeof(ResponseKindXX), ExchangeMailboxReader.GetOrCreate("CreateManagedFolderResponse"));

            readers.Add(typeof(ResponseKindXXX), BindingReader.Instance("GetItemResponse"));
            readers.Add(typeof(ResponseKindXXXIII), DelegateReader.Instance("CreateItemResponse"));
            readers.Add(typeof(ResponseKindXXVII), AddressReader.Instance("DeleteItemResponse"));
            readers.Add(typeof(ResponseKindXXXII), ContactReader4.Instance("UpdateItemResponse"));
            readers.Add(typeof(ResponseKindXXXI), CalendarReader.Instance("UpdateItemInRecoverableItemsResponse"));

            // These last three entries cover header content rather than body responses;
            // ReadFromXmlReader looks up the SerializedOptions entry by type and casts it to
            // ServerVersionInfoReader, so that key must keep mapping to that reader class.
            readers.Add(typeof(ExtensibleElement), MailboxCultureReader.GetInstance("MailboxCultureType"));
            readers.Add(typeof(SerializedOptions), ServerVersionInfoReader.GetInstance("ServerVersionInfo"));
            readers.Add(typeof(SerializedVersionedElement), ExchangeVersionReader.GetInstance("RequestServerVersion"));
            // The time zone context, impersonation, management role and date-time precision
            // headers go only from client to server; no reader for them exists.
        }

        /// <summary>
        /// Wraps the stream for XML reading and delegates to ReadFromXmlReader. Disposing the
        /// StreamReader also closes the caller's stream by default, so the stream cannot be reused
        /// after this returns.
        /// </summary>
        public T ReadFromStream<T>(Stream stream, out SerializedOptions header) {
            using (StreamReader streamReader = new StreamReader(stream)) {
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                // With Ignore, a DOCTYPE declaration in the response is skipped instead of raising
                // an XmlException, as the default Prohibit setting would.
                xmlReaderSettings.DtdProcessing = DtdProcessing.Ignore;

                using (XmlReader xmlReader = XmlReader.Create(streamReader, xmlReaderSettings)) {
                    return ReadFromXmlReader<T>(xmlReader, out header);
                }
            }
        }

        /// <summary>
        /// Returns default(T) if no Body element is met, and leaves header null if no Header
        /// element is met. If Body occurs more than once, each later one overwrites the earlier
        /// result. T must be a key in the readers table, otherwise the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public T ReadFromXmlReader<T>(XmlReader reader, out SerializedOptions header) {
            // When ReadUntilElement returns true, the reader is advanced once more before the loop
            // starts inspecting nodes.
            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            // The out parameter must be assigned on every path, so it starts as null and changes
            // only when a Header element is found.
            header = null;
            T result = default(T);

            do {
                // LocalName ignores the namespace prefix, so a prefixed name such as soap:Body or
                // s:Body matches the same case. Nodes of any other type, such as whitespace or end
                // tags, fall through to the advance step.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Header":
                            // ReadSubtree gives the header reader a view limited to the Header
                            // element and its descendants, so it cannot consume the Body that
                            // follows.
                            header = ((ServerVersionInfoReader)readers[typeof(SerializedOptions)]).CreateAndRead(reader.ReadSubtree());
                            break;

                        case "Body":
                            // Example: a call with T = MailTipsResponse finds the
                            // MailTipsResponsesReader created with "GetMailTipsResponse" and
                            // returns its ReadValue output cast to MailTipsResponse. If ReadValue
                            // returns an object of another type, the cast throws
                            // InvalidCastException.
                            result = (T)readers[typeof(T)].ReadValue(reader.ReadSubtree());
                            break;
                    }
                }

                // The advance depends on the inherited HasElementName state, and the loop keeps
                // going for as long as CanReadElement allows on this reader.
                if (HasElementName)
                    AdvanceReader(reader);
            } while (CanReadElement(reader));

            return result;
        }

        /// <summary>
        /// Used for error responses: returns the text of the first element whose local name is
        /// faultstring. It returns an empty string when no such element exists, and an empty string
        /// also when the element is present but empty, so callers cannot tell the two cases apart.
        /// </summary>
        public string ReadFaultString(Stream stream) {
            // The empty default is what the method returns when the scan ends without finding
            // faultstring.
            string text = "";

            using (StreamReader streamReader = new StreamReader(stream)) {
                // The XmlReader here is created straight from the stream with default settings,
                // and the StreamReader in the enclosing using is only disposed, which closes the
                // stream when the block exits.
                using (XmlReader xmlReader = XmlReader.Create(stream)) {
                    if (ReadUntilElement(xmlReader))
                        AdvanceReader(xmlReader);

                    // The scan uses the same positioning and loop pattern as ReadFromXmlReader,
                    // but it matches a single element name instead of switching between Header and
                    // Body.
                    do {
                        if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
                            if (xmlReader.LocalName == "faultstring") {
                                // ReadElementContentAsString returns the element's text content
                                // and moves the reader past its end tag. The break then leaves the
                                // do-while at once, so any later faultstring elements are ignored.
                                text = xmlReader.ReadElementContentAsString();
                                break;
                            }
                        }

                        if (HasElementName)
                            AdvanceReader(xmlReader);
                    } while (CanReadElement(xmlReader));
                }
            }

            // Reached either after the break or when CanReadElement ends the loop; in the second
            // case the text is still the empty default.
            return text;
        }
    }
}
