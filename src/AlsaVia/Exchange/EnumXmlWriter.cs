/*
 * Turns a value of any of a fixed set of service enumeration types into XML text by handing it to
 * the one helper written for that exact type. The single static method is the whole path. The
 * caller passes an XmlWriter and a boxed enum, and the method compares the runtime type against
 * each known type in turn. On the first match it unboxes the value and forwards both arguments to
 * that type's helper. The method keeps no state and never touches the writer itself, so where the
 * text lands depends only on what the caller opened on the writer before the call.
 */
using System;
using System.Xml;
#pragma warning disable CS1591
namespace AlsaVia.Exchange;
/// <summary>
/// Maps each enumeration type the service uses to the helper that writes its XML text form, so
/// callers can pass any of them as a plain Enum.
/// </summary>
internal class EnumXmlWriter
{
  /// <summary>
  /// The type must match exactly, since each test compares GetType() with a single type. A null
  /// value throws NullReferenceException at the first test. A value of a type not listed here
  /// writes nothing and raises no error, so a new enumeration must get its own branch here or it is
  /// silently left out of the request.
  /// </summary>
  public static void WriteEnumValue(XmlWriter writer, Enum value)
  {
    // Only one branch can match a given value, so the order of the tests changes nothing about the
    // output. It only decides how many comparisons run before a match, and common types near the
    // top match sooner.
    if (value.GetType() == typeof (ResponseCodeType))
    {
      // The cast unboxes the Enum back to ResponseCodeType, and it cannot fail because GetType()
      // has just reported exactly that type. A nullable ResponseCodeType that holds a value also
      // boxes to plain ResponseCodeType, so it matches here too. This branch needs no return,
      // since every other test lives in the else.
      ResponseCodeWriter.WriteResponseCode(writer, (ResponseCodeType) value);
    }
    else
    {
      // The remaining tests sit inside this else block. Each one returns after writing, so at most
      // one helper ever writes for a given call.
      if (value.GetType() == typeof (ResponseClassType))
      {
        // Trace: a ResponseClassType value fails the ResponseCodeType test and enters the else. It
        // matches here on the second comparison overall and is written by ResponseClassTypeWriter
        // without reaching any later test.
        ResponseClassTypeWriter.WriteEnumValue(writer, (ResponseClassType) value);
        // Every tested type is distinct, so leaving out this return would not cause a second
        // write, because all the later tests would fail. The return only skips the remaining
        // GetType() comparisons, which number more than a hundred for a type tested early.
        return;
      }
      // UMMailboxTranscriptionEnabledSetting has no Type suffix, and neither do OofState,
      // ExternalAudience, SuggestionQuality, MailTipTypes and ConversationNodeSortOrder further
      // down. Each test uses the type name exactly as declared.
      if (value.GetType() == typeof (UMMailboxTranscriptionEnabledSetting))
      {
        // In every branch the cast must name the same type as its test. If the two ever differ,
        // the test still matches, but the unboxing throws InvalidCastException for every value of
        // that type.
        UMMailboxTranscriptionEnabledSettingWriter.WriteEnumValue(writer, (UMMailboxTranscriptionEnabledSetting) value);
        // If a type is ever tested twice, the first test wins and the later branch can never run.
        // A new enumeration can be added at any position, as long as its type is not already
        // tested above or below.
        return;
      }
      if (value.GetType() == typeof (ClientIntentMeetingInquiryActionType))
      {
        ClientIntentMeetingInquiryActionTypeWriter.WriteEnumValue(writer, (ClientIntentMeetingInquiryActionType) value);
        return;
      }
      if (value.GetType() == typeof (ElcFolderType))
      {
        ElcFolderTypeWriter.WriteEnumValue(writer, (ElcFolderType) value);
        return;
      }
      if (value.GetType() == typeof (RetentionActionType))
      {
        RetentionActionTypeWriter.WriteEnumValue(writer, (RetentionActionType) value);
        return;
      }
      if (value.GetType() == typeof (DistinguishedPropertySetType))
      {
        DistinguishedPropertySetTypeWriter.WriteEnumValue(writer, (DistinguishedPropertySetType) value);
        return;
      }
      if (value.GetType() == typeof (MapiPropertyTypeType))
      {
        MapiPropertyTypeTypeWriter.WriteEnumValue(writer, (MapiPropertyTypeType) value);
        return;
      }
      // ExceptionPropertyURIType, DictionaryURIType and the UnindexedFieldURIType tested below are
      // three unrelated types with three helpers. A field URI is written by whichever helper
      // matches its declared enum type, and this class shares no URI logic between them.
      if (value.GetType() == typeof (ExceptionPropertyURIType))
      {
        ExceptionPropertyURITypeWriter.WriteEnumValue(writer, (ExceptionPropertyURIType) value);
        return;
      }
      if (value.GetType() == typeof (DictionaryURIType))
      {
        DictionaryURITypeWriter.WriteEnumValue(writer, (DictionaryURIType) value);
        return;
      }
      // From here on the helper method names differ per type, such as WriteFieldUri or
      // WriteBodyType. Each branch must call the method its helper actually exposes, not a shared
      // name.
      if (value.GetType() == typeof (UnindexedFieldURIType))
      {
        // Neither FieldUriWriter nor WriteFieldUri repeats the full type name. To find the helper
        // for a given type, search for its typeof test rather than for a helper named after it.
        FieldUriWriter.WriteFieldUri(writer, (UnindexedFieldURIType) value);
        return;
      }
      if (value.GetType() == typeof (BodyTypeType))
      {
        // BodyTypeType and BodyTypeResponseType, which is tested much further down, are distinct
        // enum types. Each keeps its own branch and its own helper even though their names
        // overlap.
        BodyTypeWriter.WriteBodyType(writer, (BodyTypeType) value);
        return;
      }
      if (value.GetType() == typeof (MailboxTypeType))
      {
        MailboxTypeWriter.WriteMailboxType(writer, (MailboxTypeType) value);
        return;
      }
      if (value.GetType() == typeof (DistinguishedFolderIdNameType))
      {
        // DistinguishedFolderIdNameType goes to DistinguishedFolderIdNameWriter, whose class and
        // method names both drop the Type suffix, as most helpers in this group do.
        DistinguishedFolderIdNameWriter.WriteDistinguishedFolderIdName(writer, (DistinguishedFolderIdNameType) value);
        return;
      }
      if (value.GetType() == typeof (LocationSourceType))
      {
        LocationSourceWriter.WriteLocationSource(writer, (LocationSourceType) value);
        return;
      }
      if (value.GetType() == typeof (ClientExtensionProvidedToType))
      {
        ClientExtensionProvidedToWriter.WriteClientExtensionProvidedTo(writer, (ClientExtensionProvidedToType) value);
        return;
      }
      if (value.GetType() == typeof (ClientExtensionTypeType))
      {
        ClientExtensionTypeWriter.WriteClientExtensionType(writer, (ClientExtensionTypeType) value);
        return;
      }
      if (value.GetType() == typeof (ClientExtensionScopeType))
      {
        ClientExtensionScopeWriter.WriteClientExtensionScope(writer, (ClientExtensionScopeType) value);
        return;
      }
      if (value.GetType() == typeof (SendPromptType))
      {
        SendPromptWriter.WriteSendPrompt(writer, (SendPromptType) value);
        return;
      }
      if (value.GetType() == typeof (SensitivityChoicesType))
      {
        SensitivityChoicesWriter.WriteSensitivityChoices(writer, (SensitivityChoicesType) value);
        return;
      }
      if (value.GetType() == typeof (LegacyFreeBusyType))
      {
        LegacyFreeBusyWriter.WriteLegacyFreeBusy(writer, (LegacyFreeBusyType) value);
        return;
      }
      if (value.GetType() == typeof (CalendarItemTypeType))
      {
        CalendarItemTypeWriter.WriteCalendarItemType(writer, (CalendarItemTypeType) value);
        return;
      }
      if (value.GetType() == typeof (ResponseTypeType))
      {
        ResponseTypeWriter.WriteResponseType(writer, (ResponseTypeType) value);
        return;
      }
      if (value.GetType() == typeof (MonthNamesType))
      {
        // MonthNamesType, DayOfWeekIndexType and DayOfWeekType each have their own test. Enum
        // types cannot derive from one another, so an exact runtime-type comparison never lets a
        // value of one reach another's helper.
        MonthNamesWriter.WriteMonthNames(writer, (MonthNamesType) value);
        return;
      }
      if (value.GetType() == typeof (DayOfWeekIndexType))
      {
        DayOfWeekIndexWriter.WriteDayOfWeekIndex(writer, (DayOfWeekIndexType) value);
        return;
      }
      if (value.GetType() == typeof (DayOfWeekType))
      {
        DayOfWeekWriter.WriteDayOfWeek(writer, (DayOfWeekType) value);
        return;
      }
      if (value.GetType() == typeof (TransitionTargetKindType))
      {
        TransitionTargetKindWriter.WriteTransitionTargetKind(writer, (TransitionTargetKindType) value);
        return;
      }
      if (value.GetType() == typeof (LobbyBypassType))
      {
        LobbyBypassWriter.WriteLobbyBypass(writer, (LobbyBypassType) value);
        return;
      }
      if (value.GetType() == typeof (OnlineMeetingAccessLevelType))
      {
        OnlineMeetingAccessLevelWriter.WriteOnlineMeetingAccessLevel(writer, (OnlineMeetingAccessLevelType) value);
        return;
      }
      if (value.GetType() == typeof (PresentersType))
      {
        PresentersWriter.WritePresenters(writer, (PresentersType) value);
        return;
      }
      if (value.GetType() == typeof (FileAsMappingType))
      {
        FileAsMappingWriter.WriteFileAsMapping(writer, (FileAsMappingType) value);
        return;
      }
      if (value.GetType() == typeof (EmailAddressKeyType))
      {
        // EmailAddressKeyType, PhysicalAddressKeyType, PhoneNumberKeyType and ImAddressKeyType are
        // separate types, each with its own helper. PhysicalAddressIndexType, tested a little
        // later, is likewise separate from PhysicalAddressKeyType.
        EmailAddressKeyWriter.WriteEmailAddressKey(writer, (EmailAddressKeyType) value);
        return;
      }
      if (value.GetType() == typeof (PhysicalAddressKeyType))
      {
        PhysicalAddressKeyWriter.WritePhysicalAddressKey(writer, (PhysicalAddressKeyType) value);
        return;
      }
      if (value.GetType() == typeof (PhoneNumberKeyType))
      {
        PhoneNumberKeyWriter.WritePhoneNumberKey(writer, (PhoneNumberKeyType) value);
        return;
      }
      if (value.GetType() == typeof (ContactSourceType))
      {
        ContactSourceWriter.WriteContactSource(writer, (ContactSourceType) value);
        return;
      }
      if (value.GetType() == typeof (ImAddressKeyType))
      {
        ImAddressKeyWriter.WriteImAddressKey(writer, (ImAddressKeyType) value);
        return;
      }
      if (value.GetType() == typeof (PhysicalAddressIndexType))
      {
        PhysicalAddressIndexWriter.WritePhysicalAddressIndex(writer, (PhysicalAddressIndexType) value);
        return;
      }
      if (value.GetType() == typeof (MeetingRequestTypeType))
      {
        MeetingRequestTypeWriter.WriteMeetingRequestType(writer, (MeetingRequestTypeType) value);
        return;
      }
      if (value.GetType() == typeof (TaskDelegateStateType))
      {
        TaskDelegateStateWriter.WriteTaskDelegateState(writer, (TaskDelegateStateType) value);
        return;
      }
      if (value.GetType() == typeof (TaskStatusType))
      {
        TaskStatusWriter.WriteTaskStatus(writer, (TaskStatusType) value);
        return;
      }
      if (value.GetType() == typeof (ImportanceChoicesType))
      {
        ImportanceChoicesWriter.WriteImportanceChoices(writer, (ImportanceChoicesType) value);
        return;
      }
      if (value.GetType() == typeof (FlagStatusType))
      {
        FlagStatusWriter.WriteFlagStatus(writer, (FlagStatusType) value);
        return;
      }
      if (value.GetType() == typeof (EmailPositionType))
      {
        // The helper class is EmailPositionWriter2, and the name is used exactly as it stands.
        EmailPositionWriter2.WriteEmailPosition(writer, (EmailPositionType) value);
        return;
      }
      if (value.GetType() == typeof (PredictedMessageActionType))
      {
        PredictedMessageActionWriter.WritePredictedMessageAction(writer, (PredictedMessageActionType) value);
        return;
      }
      if (value.GetType() == typeof (PredictedActionReasonType))
      {
        PredictedActionReasonWriter.WritePredictedActionReason(writer, (PredictedActionReasonType) value);
        return;
      }
      if (value.GetType() == typeof (IconIndexType))
      {
        IconIndexWriter.WriteIconIndex(writer, (IconIndexType) value);
        return;
      }
      if (value.GetType() == typeof (MemberStatusType))
      {
        MemberStatusWriter.WriteMemberStatus(writer, (MemberStatusType) value);
        return;
      }
      if (value.GetType() == typeof (ItemIndexErrorType))
      {
        ItemIndexErrorWriter.WriteItemIndexError(writer, (ItemIndexErrorType) value);
        return;
      }
      if (value.GetType() == typeof (HoldStatusType))
      {
        HoldStatusWriter.WriteHoldStatus(writer, (HoldStatusType) value);
        return;
      }
      if (value.GetType() == typeof (MailboxSearchLocationType))
      {
        MailboxSearchLocationWriter.WriteMailboxSearchLocation(writer, (MailboxSearchLocationType) value);
        return;
      }
      if (value.GetType() == typeof (SearchResultType))
      {
        SearchResultWriter.WriteSearchResult(writer, (SearchResultType) value);
        return;
      }
      if (value.GetType() == typeof (RuleFieldURIType))
      {
        RuleFieldURIWriter.WriteRuleFieldURI(writer, (RuleFieldURIType) value);
        return;
      }
      if (value.GetType() == typeof (RuleValidationErrorCodeType))
      {
        RuleValidationErrorCodeWriter.WriteRuleValidationErrorCode(writer, (RuleValidationErrorCodeType) value);
        return;
      }
      if (value.GetType() == typeof (FlaggedForActionType))
      {
        // This helper's method name ends in Value, as do several later ones such as
        // WriteReminderGroupValue and WriteIdFormatValue. Each branch calls the exact name its
        // helper exposes.
        FlaggedForActionWriter.WriteFlaggedForActionValue(writer, (FlaggedForActionType) value);
        return;
      }
      // The numbered ItemsChoiceType enums are distinct types, each with its own writer.
      // ItemsChoiceType3 goes to rule conditions here, while ItemChoiceType, ItemsChoiceType2,
      // ItemsChoiceType1, ItemsChoiceType and ItemsChoiceType4 go to other writers further down. A
      // value cast to the wrong one of these would be written with the wrong set of names.
      if (value.GetType() == typeof (ItemsChoiceType3))
      {
        RuleConditionChoiceWriter.WriteRuleConditionChoice(writer, (ItemsChoiceType3) value);
        return;
      }
      // ItemChoiceType, without the "s", is a separate type from the ItemsChoiceType family.
      if (value.GetType() == typeof (ItemChoiceType))
      {
        RuleExceptionChoiceWriter.WriteRuleExceptionChoice(writer, (ItemChoiceType) value);
        return;
      }
      if (value.GetType() == typeof (ProtectionRuleActionKindType))
      {
        // The class name RightsProtectActionWriter does not carry the type name, but its method
        // WriteProtectionRuleActionKind does. The pairing of ProtectionRuleActionKindType with
        // this helper exists only in this branch.
        RightsProtectActionWriter.WriteProtectionRuleActionKind(writer, (ProtectionRuleActionKindType) value);
        return;
      }
      if (value.GetType() == typeof (ReminderGroupType))
      {
        ReminderGroupWriter.WriteReminderGroupValue(writer, (ReminderGroupType) value);
        return;
      }
      if (value.GetType() == typeof (UserConfigurationDictionaryObjectTypesType))
      {
        // UserConfigurationDictionaryObjectTypesType goes to UserConfigurationObjectTypeWriter.
        // UserConfigurationPropertyType, tested near the end, is a different type with its own
        // serializer.
        UserConfigurationObjectTypeWriter.WriteUserConfigurationObjectType(writer, (UserConfigurationDictionaryObjectTypesType) value);
        return;
      }
      if (value.GetType() == typeof (InvalidRecipientResponseCodeType))
      {
        InvalidRecipientResponseWriter.WriteInvalidRecipientResponseCode(writer, (InvalidRecipientResponseCodeType) value);
        return;
      }
      if (value.GetType() == typeof (DistinguishedUserType))
      {
        DistinguishedUserWriter.WriteDistinguishedUserValue(writer, (DistinguishedUserType) value);
        return;
      }
      if (value.GetType() == typeof (DelegateFolderPermissionLevelType))
      {
        DelegateFolderPermissionWriter.WriteDelegateFolderPermissionLevel(writer, (DelegateFolderPermissionLevelType) value);
        return;
      }
      if (value.GetType() == typeof (DeliverMeetingRequestsType))
      {
        DeliverMeetingRequestsWriter.WriteDeliverMeetingRequestsValue(writer, (DeliverMeetingRequestsType) value);
        return;
      }
      if (value.GetType() == typeof (IdFormatType))
      {
        IdFormatWriter.WriteIdFormatValue(writer, (IdFormatType) value);
        return;
      }
      if (value.GetType() == typeof (ItemsChoiceType2))
      {
        // ItemsChoiceType2 goes to ItemEventKindWriter. The numbered choice types differ only by
        // their digit, so a value must carry exactly this type for this helper to be chosen.
        ItemEventKindWriter.WriteItemEventKind(writer, (ItemsChoiceType2) value);
        return;
      }
      if (value.GetType() == typeof (CalendarPermissionReadAccessType))
      {
        // CalendarPermissionReadAccessType and CalendarPermissionLevelType are separate from
        // PermissionReadAccessType and PermissionLevelType, which are tested a few lines later.
        // Each of the four has its own helper.
        CalendarReadAccessWriter.WriteCalendarReadAccessValue(writer, (CalendarPermissionReadAccessType) value);
        return;
      }
      if (value.GetType() == typeof (CalendarPermissionLevelType))
      {
        CalendarPermissionLevelWriter.WriteCalendarPermissionLevel(writer, (CalendarPermissionLevelType) value);
        return;
      }
      if (value.GetType() == typeof (PermissionActionType))
      {
        PermissionActionWriter.WritePermissionActionValue(writer, (PermissionActionType) value);
        return;
      }
      if (value.GetType() == typeof (PermissionReadAccessType))
      {
        // A calendar permission value has already matched one of the Calendar tests above, so it
        // never reaches this helper or the permission level helper that follows.
        PermissionReadAccessWriter.WritePermissionReadAccessValue(writer, (PermissionReadAccessType) value);
        return;
      }
      if (value.GetType() == typeof (PermissionLevelType))
      {
        PermissionLevelWriter.WritePermissionLevelValue(writer, (PermissionLevelType) value);
        return;
      }
      if (value.GetType() == typeof (ContainmentModeType))
      {
        ContainmentModeWriter.WriteContainmentModeValue(writer, (ContainmentModeType) value);
        return;
      }
      if (value.GetType() == typeof (ContainmentComparisonType))
      {
        ContainmentComparisonWriter.WriteContainmentComparisonValue(writer, (ContainmentComparisonType) value);
        return;
      }
      if (value.GetType() == typeof (SearchFolderTraversalType))
      {
        // SearchFolderTraversalType is separate from the item, folder and conversation traversal
        // types tested near the end, and it is written by its own helper.
        SearchFolderTraversalWriter.WriteSearchFolderTraversalValue(writer, (SearchFolderTraversalType) value);
        return;
      }
      if (value.GetType() == typeof (ItemsChoiceType1))
      {
        // ItemsChoiceType1 goes to ItemChangeKindWriter and not to ItemEventKindWriter, which
        // handles ItemsChoiceType2 above.
        ItemChangeKindWriter.WriteItemChangeKind(writer, (ItemsChoiceType1) value);
        return;
      }
      if (value.GetType() == typeof (ItemsChoiceType))
      {
        // The unnumbered ItemsChoiceType is its own type, written as a folder event kind. It is
        // not a base or alias of the numbered ones.
        FolderEventKindWriter.WriteFolderEventKind(writer, (ItemsChoiceType) value);
        return;
      }
      if (value.GetType() == typeof (ConnectionStatusType))
      {
        ConnectionStatusWriter.WriteConnectionStatusValue(writer, (ConnectionStatusType) value);
        return;
      }
      if (value.GetType() == typeof (PhoneCallStateType))
      {
        PhoneCallStateWriter.WritePhoneCallStateValue(writer, (PhoneCallStateType) value);
        return;
      }
      if (value.GetType() == typeof (ConnectionFailureCauseType))
      {
        ConnectionFailureCauseWriter.WriteConnectionFailureCauseValue(writer, (ConnectionFailureCauseType) value);
        return;
      }
      if (value.GetType() == typeof (MailTipTypes))
      {
        // The test compares the type, not the numeric value. Any MailTipTypes value reaches this
        // helper, including a number that matches no declared member, and what is written for such
        // a value is left to MailTipTypeWriter.
        MailTipTypeWriter.WriteMailTipTypes(writer, (MailTipTypes) value);
        return;
      }
      if (value.GetType() == typeof (ClientAccessTokenTypeType))
      {
        ClientAccessTokenTypeWriter.WriteClientAccessTokenType(writer, (ClientAccessTokenTypeType) value);
        return;
      }
      if (value.GetType() == typeof (FederatedDirectoryGroupTypeType))
      {
        FederatedDirectoryGroupTypeWriter.WriteFederatedDirectoryGroupType(writer, (FederatedDirectoryGroupTypeType) value);
        return;
      }
      if (value.GetType() == typeof (OofState))
      {
        OofStateWriter.WriteOofState(writer, (OofState) value);
        return;
      }
      if (value.GetType() == typeof (ExternalAudience))
      {
        ExternalAudienceWriter.WriteExternalAudience(writer, (ExternalAudience) value);
        return;
      }
      if (value.GetType() == typeof (SuggestionQuality))
      {
        SuggestionQualityWriter.WriteSuggestionQuality(writer, (SuggestionQuality) value);
        return;
      }
      if (value.GetType() == typeof (FreeBusyViewType))
      {
        FreeBusyViewTypeWriter.WriteFreeBusyViewType(writer, (FreeBusyViewType) value);
        return;
      }
      if (value.GetType() == typeof (ItemsChoiceType4))
      {
        // ItemsChoiceType4 is the last of the numbered choice types and goes to
        // ResponseMessageChoiceWriter.
        ResponseMessageChoiceWriter.WriteResponseMessageChoice(writer, (ItemsChoiceType4) value);
        return;
      }
      if (value.GetType() == typeof (SetClientExtensionActionIdType))
      {
        SetClientExtensionActionIdWriter.WriteSetClientExtensionActionId(writer, (SetClientExtensionActionIdType) value);
        return;
      }
      if (value.GetType() == typeof (PreviewItemBaseShapeType))
      {
        PreviewItemBaseShapeWriter.WritePreviewItemBaseShape(writer, (PreviewItemBaseShapeType) value);
        return;
      }
      if (value.GetType() == typeof (ReminderActionType))
      {
        ReminderActionWriter.WriteReminderAction(writer, (ReminderActionType) value);
        return;
      }
      if (value.GetType() == typeof (MeetingAttendeeType))
      {
        MeetingAttendeeWriter.WriteMeetingAttendee(writer, (MeetingAttendeeType) value);
        return;
      }
      if (value.GetType() == typeof (NotificationEventTypeType))
      {
        NotificationEventWriter.WriteNotificationEvent(writer, (NotificationEventTypeType) value);
        return;
      }
      if (value.GetType() == typeof (BodyTypeResponseType))
      {
        // BodyTypeResponseType matches only here and never reaches the BodyTypeType helper tested
        // much earlier, because the runtime types differ.
        BodyTypeResponseWriter.WriteBodyTypeResponse(writer, (BodyTypeResponseType) value);
        return;
      }
      if (value.GetType() == typeof (ModernGroupTypeType))
      {
        ModernGroupTypeWriter.WriteModernGroupType(writer, (ModernGroupTypeType) value);
        return;
      }
      if (value.GetType() == typeof (DefaultShapeNamesType))
      {
        DefaultShapeNamesWriter.WriteDefaultShapeNames(writer, (DefaultShapeNamesType) value);
        return;
      }
      if (value.GetType() == typeof (ConversationActionTypeType))
      {
        ConversationActionTypeWriter.WriteConversationActionType(writer, (ConversationActionTypeType) value);
        return;
      }
      if (value.GetType() == typeof (DisposalType))
      {
        DisposalWriter.WriteDisposal(writer, (DisposalType) value);
        return;
      }
      if (value.GetType() == typeof (RetentionType))
      {
        RetentionWriter.WriteRetention(writer, (RetentionType) value);
        return;
      }
      if (value.GetType() == typeof (SortDirectionType))
      {
        SortDirectionWriter.WriteSortDirection(writer, (SortDirectionType) value);
        return;
      }
      if (value.GetType() == typeof (AggregateType))
      {
        AggregateWriter.WriteAggregate(writer, (AggregateType) value);
        return;
      }
      if (value.GetType() == typeof (StandardGroupByType))
      {
        StandardGroupByWriter.WriteStandardGroupBy(writer, (StandardGroupByType) value);
        return;
      }
      if (value.GetType() == typeof (IndexBasePointType))
      {
        IndexBasePointWriter.WriteIndexBasePoint(writer, (IndexBasePointType) value);
        return;
      }
      if (value.GetType() == typeof (CreateActionType))
      {
        CreateActionWriter.WriteCreateAction(writer, (CreateActionType) value);
        return;
      }
      // The last group of helpers are called Serializer rather than Writer, but they are
      // dispatched in the same way.
      if (value.GetType() == typeof (UMCDRGroupByType))
      {
        // UMCDRGroupByType keeps its upper-case spelling while the helper class is spelled
        // UmcdrGroupByTypeSerializer, and both are used exactly as declared. These serializers
        // also shorten the method name, as WriteGroupByType shows here.
        UmcdrGroupByTypeSerializer.WriteGroupByType(writer, (UMCDRGroupByType) value);
        return;
      }
      if (value.GetType() == typeof (UMCDRFilterByType))
      {
        // UMCDRFilterByType is separate from UMCDRGroupByType just above, and each is sent to its
        // own serializer.
        UmcdrFilterByTypeSerializer.WriteFilterByType(writer, (UMCDRFilterByType) value);
        return;
      }
      if (value.GetType() == typeof (UserPhotoSizeType))
      {
        UserPhotoSizeTypeSerializer.WritePhotoSizeType(writer, (UserPhotoSizeType) value);
        return;
      }
      if (value.GetType() == typeof (DisableReasonType))
      {
        DisableReasonTypeSerializer.WriteDisableReason(writer, (DisableReasonType) value);
        return;
      }
      if (value.GetType() == typeof (ConversationNodeSortOrder))
      {
        ConversationNodeSortOrderSerializer.WriteNodeSortOrder(writer, (ConversationNodeSortOrder) value);
        return;
      }
      if (value.GetType() == typeof (SearchPageDirectionType))
      {
        SearchPageDirectionTypeSerializer.WritePageDirection(writer, (SearchPageDirectionType) value);
        return;
      }
      if (value.GetType() == typeof (HoldActionType))
      {
        HoldActionTypeSerializer.WriteHoldAction(writer, (HoldActionType) value);
        return;
      }
      if (value.GetType() == typeof (SearchItemKindType))
      {
        SearchItemKindTypeSerializer.WriteSearchItemKind(writer, (SearchItemKindType) value);
        return;
      }
      if (value.GetType() == typeof (MessageTrackingReportTemplateType))
      {
        MessageTrackingReportTemplateTypeSerializer.WriteReportTemplate(writer, (MessageTrackingReportTemplateType) value);
        return;
      }
      if (value.GetType() == typeof (ServiceConfigurationType))
      {
        ServiceConfigurationTypeSerializer.WriteServiceConfiguration(writer, (ServiceConfigurationType) value);
        return;
      }
      if (value.GetType() == typeof (GetRemindersTypeReminderType))
      {
        // GetRemindersTypeReminderType goes to WriteReminderType. It is a different type from
        // ReminderGroupType and ReminderActionType tested earlier, and each of the three has its
        // own helper.
        GetRemindersTypeReminderTypeSerializer.WriteReminderType(writer, (GetRemindersTypeReminderType) value);
        return;
      }
      if (value.GetType() == typeof (TeamMailboxLifecycleStateType))
      {
        TeamMailboxLifecycleStateTypeSerializer.WriteLifecycleState(writer, (TeamMailboxLifecycleStateType) value);
        return;
      }
      if (value.GetType() == typeof (UserConfigurationPropertyType))
      {
        // UserConfigurationPropertyType is unrelated to
        // UserConfigurationDictionaryObjectTypesType, so the two are written by different helpers.
        UserConfigurationPropertyTypeSerializer.WriteConfigurationProperty(writer, (UserConfigurationPropertyType) value);
        return;
      }
      if (value.GetType() == typeof (SharingDataType))
      {
        SharingDataTypeSerializer.WriteSharingData(writer, (SharingDataType) value);
        return;
      }
      if (value.GetType() == typeof (SyncFolderItemsScopeType))
      {
        // SyncFolderItemsScopeType and ResolveNamesSearchScopeType, which follows, are both scope
        // types but distinct, and each is matched by its own test.
        SyncFolderItemsScopeTypeSerializer.WriteSyncItemsScope(writer, (SyncFolderItemsScopeType) value);
        return;
      }
      if (value.GetType() == typeof (ResolveNamesSearchScopeType))
      {
        ResolveNamesSearchScopeTypeSerializer.WriteResolveNamesScope(writer, (ResolveNamesSearchScopeType) value);
        return;
      }
      if (value.GetType() == typeof (ConversationQueryTraversalType))
      {
        // ConversationQueryTraversalType, ItemQueryTraversalType and FolderQueryTraversalType are
        // three separate traversal types with three serializers. Changing which type a request
        // uses changes which helper writes it.
        ConversationQueryTraversalTypeSerializer.WriteConversationTraversal(writer, (ConversationQueryTraversalType) value);
        return;
      }
      if (value.GetType() == typeof (ViewFilterType))
      {
        ViewFilterTypeSerializer.WriteViewFilter(writer, (ViewFilterType) value);
        return;
      }
      if (value.GetType() == typeof (ItemQueryTraversalType))
      {
        ItemQueryTraversalTypeSerializer.WriteItemTraversal(writer, (ItemQueryTraversalType) value);
        return;
      }
      if (value.GetType() == typeof (CalendarItemCreateOrDeleteOperationType))
      {
        // CalendarItemCreateOrDeleteOperationType and the CalendarItemUpdateOperationType tested
        // below are distinct types, so the create or delete helper and the update helper never
        // receive each other's values.
        CalendarItemCreateOrDeleteOperationTypeSerializer.WriteCalendarItemCreateOrDelete(writer, (CalendarItemCreateOrDeleteOperationType) value);
        return;
      }
      if (value.GetType() == typeof (AffectedTaskOccurrencesType))
      {
        AffectedTaskOccurrencesTypeSerializer.WriteAffectedTaskOccurrences(writer, (AffectedTaskOccurrencesType) value);
        return;
      }
      if (value.GetType() == typeof (ConflictResolutionType))
      {
        // ConflictResolutionType and MessageDispositionType, which follows, are unrelated to each
        // other and to the calendar operation types around them, and each has a dedicated
        // serializer.
        ConflictResolutionTypeSerializer.WriteConflictResolution(writer, (ConflictResolutionType) value);
        return;
      }
      if (value.GetType() == typeof (MessageDispositionType))
      {
        MessageDispositionTypeSerializer.WriteMessageDisposition(writer, (MessageDispositionType) value);
        return;
      }
      if (value.GetType() == typeof (CalendarItemUpdateOperationType))
      {
        CalendarItemUpdateOperationTypeSerializer.WriteCalendarItemUpdate(writer, (CalendarItemUpdateOperationType) value);
        return;
      }
      if (value.GetType() == typeof (FolderQueryTraversalType))
      {
        FolderQueryTraversalTypeSerializer.WriteFolderTraversal(writer, (FolderQueryTraversalType) value);
        // A FolderQueryTraversalType value has already failed every earlier comparison before
        // matching here. Only ExchangeVersionType, tested after it, takes a longer path.
        return;
      }
      // This is the last test and has no return, because nothing follows it. An unmatched value
      // leaves the method here with nothing written.
      if (value.GetType() == typeof (ExchangeVersionType))
        ExchangeVersionTypeSerializer.WriteExchangeVersion(writer, (ExchangeVersionType) value);
    }
  }
}
