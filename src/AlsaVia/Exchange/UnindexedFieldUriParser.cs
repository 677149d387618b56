/*
 * Converts a field-URI string of the form "prefix:Name", such as "item:Subject", into the matching
 * UnindexedFieldURIType enum value, and throws InvalidOperationException for null or for any
 * string not listed. The one static method walks a chain of exact, case-sensitive string
 * comparisons from top to bottom and returns at the first match. No state is kept between calls,
 * so calls can come in any order and from any caller. The strings are grouped by prefix: folder,
 * item, message, meeting, meetingRequest, calendar, task, contacts, distributionlist, postitem,
 * conversation and persona. In the branches shown, the enum member name is the string with its
 * colon removed.
 */
using System;


namespace AlsaVia.Exchange
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly. It has no fields and no
    /// instance members, only the static parser, so creating an instance gives nothing to use.
    /// Callers use the type name, for example
    /// UnindexedFieldUriParser.ParseUnindexedFieldUri("calendar:Start"), which yields
    /// calendarStart.
    /// </summary>
    class UnindexedFieldUriParser
    {
        /// <summary>
        /// Works as a long chain of guarded returns rather than a lookup table. An input reaches
        /// its result only after every earlier comparison has failed, so strings placed late cost
        /// more comparisons than early ones, but the result does not change. An input that matches
        /// none of the literals, including the empty string, ends at the final guard and throws.
        /// The exception carries the raw input text.
        /// </summary>
        public static UnindexedFieldURIType ParseUnindexedFieldUri(string fieldUri)
        {
            // Copies the parameter reference into a local that is compared throughout. The local
            // is never reassigned, so the comparisons and the error messages, which format
            // fieldUri, always refer to the same string the caller passed.
            string uri = fieldUri;
            // Sends null straight to the outer else, which throws. Without this test, C# string
            // equality against null would be false at every branch, and null would still reach the
            // final guard and throw there. An empty string is not null, so it passes this test,
            // fails every comparison and throws at the final guard.
            if (uri != null)
            {
                // The first entry is tested in inverted form. A match on "folder:FolderId" skips
                // the whole chain and lands in the else branch near the bottom, after only one
                // comparison. Any other string enters the chain. If this check is moved or
                // reordered, its else branch has to move with it, or that value would no longer be
                // returned.
                if (!(uri == "folder:FolderId"))
                {
                    // Folder-level strings start here. "folder:ParentFolderId" and the later
                    // "item:ParentFolderId" share the part after the colon but are different
                    // strings, so they map to different enum values. The prefix alone decides
                    // which one a caller gets.
                    if (uri == "folder:ParentFolderId")
                    {
                        return UnindexedFieldURIType.folderParentFolderId;
                    }
                    // The same short name appears under three prefixes: "folder:DisplayName",
                    // "contacts:DisplayName" and "persona:DisplayName", each with its own enum
                    // value. A bare "DisplayName" without a prefix equals none of them and throws
                    // at the end.
                    if (uri == "folder:DisplayName")
                    {
                        return UnindexedFieldURIType.folderDisplayName;
                    }
                    // "folder:UnreadCount" is separate from "conversation:UnreadCount" and
                    // "conversation:GlobalUnreadCount" further down. Each comparison checks the
                    // whole string, so a shared suffix never causes a match.
                    if (uri == "folder:UnreadCount")
                    {
                        return UnindexedFieldURIType.folderUnreadCount;
                    }
                    // A count of all items, kept separate from the unread count above. The two
                    // strings differ only in the word before "Count", so a caller who swaps them
                    // gets the other enum value without any error.
                    if (uri == "folder:TotalCount")
                    {
                        return UnindexedFieldURIType.folderTotalCount;
                    }
                    if (uri == "folder:ChildFolderCount")
                    {
                        return UnindexedFieldURIType.folderChildFolderCount;
                    }
                    // Only the exact spelling "folder:FolderClass" matches. "folder:folderclass"
                    // or "Folder:FolderClass" fail here, because C# string equality is ordinal and
                    // case-sensitive, and they throw at the end of the chain.
                    if (uri == "folder:FolderClass")
                    {
                        return UnindexedFieldURIType.folderFolderClass;
                    }
                    if (uri == "folder:SearchParameters")
                    {
                        return UnindexedFieldURIType.folderSearchParameters;
                    }
                    if (uri == "folder:ManagedFolderInformation")
                    {
                        return UnindexedFieldURIType.folderManagedFolderInformation;
                    }
                    if (uri == "folder:PermissionSet")
                    {
                        return UnindexedFieldURIType.folderPermissionSet;
                    }
                    // "folder:EffectiveRights" has a twin, "item:EffectiveRights", mapped to
                    // itemEffectiveRights. The next entry, "folder:SharingEffectiveRights", ends
                    // with the same text but is compared as a whole, so it never matches this
                    // branch.
                    if (uri == "folder:EffectiveRights")
                    {
                        return UnindexedFieldURIType.folderEffectiveRights;
                    }
                    if (uri == "folder:SharingEffectiveRights")
                    {
                        return UnindexedFieldURIType.folderSharingEffectiveRights;
                    }
                    // "folder:DistinguishedFolderId" is its own entry, separate from
                    // "folder:FolderId" handled at the top. Each comparison is a whole-string
                    // equality test, not a prefix or substring search.
                    if (uri == "folder:DistinguishedFolderId")
                    {
                        return UnindexedFieldURIType.folderDistinguishedFolderId;
                    }
                    // The folder tag strings have item twins, "item:PolicyTag" and
                    // "item:ArchiveTag", with their own enum values. Which one is returned depends
                    // only on the text before the colon.
                    if (uri == "folder:PolicyTag")
                    {
                        return UnindexedFieldURIType.folderPolicyTag;
                    }
                    if (uri == "folder:ArchiveTag")
                    {
                        return UnindexedFieldURIType.folderArchiveTag;
                    }
                    // Item strings start here. The enum name repeats the word when the field name
                    // begins with the prefix word: "item:ItemId" drops its colon to become
                    // itemItemId. The same rule gives itemItemClass two entries below.
                    if (uri == "item:ItemId")
                    {
                        return UnindexedFieldURIType.itemItemId;
                    }
                    // Same field name as "folder:ParentFolderId" near the top, but a separate enum
                    // value. A caller that builds the string from a type name plus a field name
                    // has to use "item" here, or it gets the folder value.
                    if (uri == "item:ParentFolderId")
                    {
                        return UnindexedFieldURIType.itemParentFolderId;
                    }
                    if (uri == "item:ItemClass")
                    {
                        return UnindexedFieldURIType.itemItemClass;
                    }
                    if (uri == "item:MimeContent")
                    {
                        return UnindexedFieldURIType.itemMimeContent;
                    }
                    if (uri == "item:Attachments")
                    {
                        return UnindexedFieldURIType.itemAttachments;
                    }
                    // Case matters in every branch. For "item:Subject" this branch returns
                    // itemSubject, while "item:subject" fails here and at every later branch and
                    // throws at the final guard, with the message quoting "item:subject".
                    if (uri == "item:Subject")
                    {
                        return UnindexedFieldURIType.itemSubject;
                    }
                    if (uri == "item:DateTimeReceived")
                    {
                        return UnindexedFieldURIType.itemDateTimeReceived;
                    }
                    if (uri == "item:Size")
                    {
                        return UnindexedFieldURIType.itemSize;
                    }
                    // "item:Categories" is separate from "conversation:Categories" and
                    // "conversation:GlobalCategories" further down, and each gets its own enum
                    // value.
                    if (uri == "item:Categories")
                    {
                        return UnindexedFieldURIType.itemCategories;
                    }
                    // Has a twin in "conversation:HasAttachments" and the Global variant of it.
                    // Several strings in this group start with "item:Is" or "item:Has". Each is
                    // tested in full, so a string that only shares a leading part, such as
                    // "item:Is", matches none of them.
                    if (uri == "item:HasAttachments")
                    {
                        return UnindexedFieldURIType.itemHasAttachments;
                    }
                    if (uri == "item:Importance")
                    {
                        return UnindexedFieldURIType.itemImportance;
                    }
                    if (uri == "item:InReplyTo")
                    {
                        return UnindexedFieldURIType.itemInReplyTo;
                    }
                    if (uri == "item:InternetMessageHeaders")
                    {
                        return UnindexedFieldURIType.itemInternetMessageHeaders;
                    }
                    // A run of boolean-named item fields follows: IsAssociated, IsDraft, IsFromMe,
                    // IsResend, IsSubmitted, IsUnmodified. Because only equality is tested, the
                    // order inside this run changes only how many comparisons a lookup takes, as
                    // long as no string appears twice.
                    if (uri == "item:IsAssociated")
                    {
                        return UnindexedFieldURIType.itemIsAssociated;
                    }
                    if (uri == "item:IsDraft")
                    {
                        return UnindexedFieldURIType.itemIsDraft;
                    }
                    if (uri == "item:IsFromMe")
                    {
                        return UnindexedFieldURIType.itemIsFromMe;
                    }
                    if (uri == "item:IsResend")
                    {
                        return UnindexedFieldURIType.itemIsResend;
                    }
                    if (uri == "item:IsSubmitted")
                    {
                        return UnindexedFieldURIType.itemIsSubmitted;
                    }
                    if (uri == "item:IsUnmodified")
                    {
                        return UnindexedFieldURIType.itemIsUnmodified;
                    }
                    // Three date strings sit close together: DateTimeReceived earlier, then
                    // DateTimeSent and DateTimeCreated here. They share the "item:DateTime" start
                    // but differ after it, so each needs its full spelling. "item:DateTime" by
                    // itself throws.
                    if (uri == "item:DateTimeSent")
                    {
                        return UnindexedFieldURIType.itemDateTimeSent;
                    }
                    if (uri == "item:DateTimeCreated")
                    {
                        return UnindexedFieldURIType.itemDateTimeCreated;
                    }
                    // "item:Body" matches only itself. It is not matched by "item:UniqueBody",
                    // "item:NormalizedBody" or "item:TextBody", which have their own later
                    // branches, nor by "persona:Bodies" in the persona group.
                    if (uri == "item:Body")
                    {
                        return UnindexedFieldURIType.itemBody;
                    }
                    if (uri == "item:ResponseObjects")
                    {
                        return UnindexedFieldURIType.itemResponseObjects;
                    }
                    if (uri == "item:Sensitivity")
                    {
                        return UnindexedFieldURIType.itemSensitivity;
                    }
                    // Four reminder strings follow in a row: ReminderDueBy, ReminderIsSet,
                    // ReminderNextTime and ReminderMinutesBeforeStart. All share the
                    // "item:Reminder" start, and only a full match on one of them returns a value.
                    if (uri == "item:ReminderDueBy")
                    {
                        return UnindexedFieldURIType.itemReminderDueBy;
                    }
                    if (uri == "item:ReminderIsSet")
                    {
                        return UnindexedFieldURIType.itemReminderIsSet;
                    }
                    if (uri == "item:ReminderNextTime")
                    {
                        return UnindexedFieldURIType.itemReminderNextTime;
                    }
                    if (uri == "item:ReminderMinutesBeforeStart")
                    {
                        return UnindexedFieldURIType.itemReminderMinutesBeforeStart;
                    }
                    // "item:DisplayTo" and "item:DisplayCc" are item fields, separate from the
                    // recipient lists "message:ToRecipients" and "message:CcRecipients" further
                    // down. Each has its own enum value.
                    if (uri == "item:DisplayTo")
                    {
                        return UnindexedFieldURIType.itemDisplayTo;
                    }
                    if (uri == "item:DisplayCc")
                    {
                        return UnindexedFieldURIType.itemDisplayCc;
                    }
                    // Has a twin under contacts, "contacts:Culture" mapped to contactsCulture.
                    // Neither prefix falls back to the other.
                    if (uri == "item:Culture")
                    {
                        return UnindexedFieldURIType.itemCulture;
                    }
                    if (uri == "item:EffectiveRights")
                    {
                        return UnindexedFieldURIType.itemEffectiveRights;
                    }
                    if (uri == "item:LastModifiedName")
                    {
                        return UnindexedFieldURIType.itemLastModifiedName;
                    }
                    // "item:LastModifiedTime" has a twin, "conversation:LastModifiedTime". The
                    // preceding "item:LastModifiedName" is a separate field that differs only in
                    // its last word.
                    if (uri == "item:LastModifiedTime")
                    {
                        return UnindexedFieldURIType.itemLastModifiedTime;
                    }
                    // "item:ConversationId" is distinct from "conversation:ConversationId" in the
                    // conversation group. The second string repeats the prefix word, so it maps to
                    // conversationConversationId.
                    if (uri == "item:ConversationId")
                    {
                        return UnindexedFieldURIType.itemConversationId;
                    }
                    if (uri == "item:UniqueBody")
                    {
                        return UnindexedFieldURIType.itemUniqueBody;
                    }
                    if (uri == "item:Flag")
                    {
                        return UnindexedFieldURIType.itemFlag;
                    }
                    if (uri == "item:StoreEntryId")
                    {
                        return UnindexedFieldURIType.itemStoreEntryId;
                    }
                    // "item:InstanceKey" has a twin, "conversation:InstanceKey". The strings
                    // differ only before the colon.
                    if (uri == "item:InstanceKey")
                    {
                        return UnindexedFieldURIType.itemInstanceKey;
                    }
                    if (uri == "item:NormalizedBody")
                    {
                        return UnindexedFieldURIType.itemNormalizedBody;
                    }
                    if (uri == "item:EntityExtractionResult")
                    {
                        return UnindexedFieldURIType.itemEntityExtractionResult;
                    }
                    if (uri == "item:PolicyTag")
                    {
                        return UnindexedFieldURIType.itemPolicyTag;
                    }
                    if (uri == "item:ArchiveTag")
                    {
                        return UnindexedFieldURIType.itemArchiveTag;
                    }
                    if (uri == "item:RetentionDate")
                    {
                        return UnindexedFieldURIType.itemRetentionDate;
                    }
                    // A run of item strings with conversation twins starts here: Preview,
                    // NextPredictedAction and GroupingAction also appear under "conversation:",
                    // each mapped to its own enum value. "item:PredictedActionReasons" has no
                    // conversation twin here.
                    if (uri == "item:Preview")
                    {
                        return UnindexedFieldURIType.itemPreview;
                    }
                    if (uri == "item:NextPredictedAction")
                    {
                        return UnindexedFieldURIType.itemNextPredictedAction;
                    }
                    if (uri == "item:GroupingAction")
                    {
                        return UnindexedFieldURIType.itemGroupingAction;
                    }
                    if (uri == "item:PredictedActionReasons")
                    {
                        return UnindexedFieldURIType.itemPredictedActionReasons;
                    }
                    // "item:IsClutter" is not the same string as "conversation:HasClutter" further
                    // down. Apart from the prefix, the two use different verbs, so swapping
                    // prefixes without changing the verb throws.
                    if (uri == "item:IsClutter")
                    {
                        return UnindexedFieldURIType.itemIsClutter;
                    }
                    if (uri == "item:RightsManagementLicenseData")
                    {
                        return UnindexedFieldURIType.itemRightsManagementLicenseData;
                    }
                    if (uri == "item:BlockStatus")
                    {
                        return UnindexedFieldURIType.itemBlockStatus;
                    }
                    if (uri == "item:HasBlockedImages")
                    {
                        return UnindexedFieldURIType.itemHasBlockedImages;
                    }
                    // The two web-client strings differ only in "Read" against "Edit" in the
                    // middle. They are compared in full, so each returns only its own enum value.
                    if (uri == "item:WebClientReadFormQueryString")
                    {
                        return UnindexedFieldURIType.itemWebClientReadFormQueryString;
                    }
                    if (uri == "item:WebClientEditFormQueryString")
                    {
                        return UnindexedFieldURIType.itemWebClientEditFormQueryString;
                    }
                    if (uri == "item:TextBody")
                    {
                        return UnindexedFieldURIType.itemTextBody;
                    }
                    // The last item entry. It has twins, "conversation:IconIndex" and
                    // "conversation:GlobalIconIndex", near the end of the conversation group.
                    if (uri == "item:IconIndex")
                    {
                        return UnindexedFieldURIType.itemIconIndex;
                    }
                    // Message strings start here. "message:ConversationTopic" a few lines down has
                    // a twin, "conversation:ConversationTopic", with a different enum value.
                    if (uri == "message:ConversationIndex")
                    {
                        return UnindexedFieldURIType.messageConversationIndex;
                    }
                    if (uri == "message:ConversationTopic")
                    {
                        return UnindexedFieldURIType.messageConversationTopic;
                    }
                    if (uri == "message:InternetMessageId")
                    {
                        return UnindexedFieldURIType.messageInternetMessageId;
                    }
                    // A message read state, distinct from the counters "folder:UnreadCount" and
                    // "conversation:UnreadCount".
                    if (uri == "message:IsRead")
                    {
                        return UnindexedFieldURIType.messageIsRead;
                    }
                    // "message:IsResponseRequested" has a twin, "calendar:IsResponseRequested", in
                    // the calendar group. It is followed by the two receipt strings, which differ
                    // only in "Read" against "Delivery".
                    if (uri == "message:IsResponseRequested")
                    {
                        return UnindexedFieldURIType.messageIsResponseRequested;
                    }
                    if (uri == "message:IsReadReceiptRequested")
                    {
                        return UnindexedFieldURIType.messageIsReadReceiptRequested;
                    }
                    if (uri == "message:IsDeliveryReceiptRequested")
                    {
                        return UnindexedFieldURIType.messageIsDeliveryReceiptRequested;
                    }
                    if (uri == "message:ReceivedBy")
                    {
                        return UnindexedFieldURIType.messageReceivedBy;
                    }
                    if (uri == "message:ReceivedRepresenting")
                    {
                        return UnindexedFieldURIType.messageReceivedRepresenting;
                    }
                    if (uri == "message:References")
                    {
                        return UnindexedFieldURIType.messageReferences;
                    }
                    if (uri == "message:ReplyTo")
                    {
                        return UnindexedFieldURIType.messageReplyTo;
                    }
                    // "message:From" and "message:Sender" are separate entries with separate enum
                    // values. Neither is treated as an alias for the other.
                    if (uri == "message:From")
                    {
                        return UnindexedFieldURIType.messageFrom;
                    }
                    if (uri == "message:Sender")
                    {
                        return UnindexedFieldURIType.messageSender;
                    }
                    // Three recipient lists, To, Cc and Bcc, each under the "message:" prefix.
                    // "item:DisplayTo" and "item:DisplayCc" are different strings and are handled
                    // in the item group.
                    if (uri == "message:ToRecipients")
                    {
                        return UnindexedFieldURIType.messageToRecipients;
                    }
                    if (uri == "message:CcRecipients")
                    {
                        return UnindexedFieldURIType.messageCcRecipients;
                    }
                    if (uri == "message:BccRecipients")
                    {
                        return UnindexedFieldURIType.messageBccRecipients;
                    }
                    if (uri == "message:ApprovalRequestData")
                    {
                        return UnindexedFieldURIType.messageApprovalRequestData;
                    }
                    if (uri == "message:VotingInformation")
                    {
                        return UnindexedFieldURIType.messageVotingInformation;
                    }
                    if (uri == "message:ReminderMessageData")
                    {
                        return UnindexedFieldURIType.messageReminderMessageData;
                    }
                    // Meeting strings start here. "meeting:" and "meetingRequest:" are two
                    // different prefixes. Since every test is a whole-string comparison, a
                    // "meeting:" entry never catches a "meetingRequest:" string, and the reverse
                    // is also true.
                    if (uri == "meeting:AssociatedCalendarItemId")
                    {
                        return UnindexedFieldURIType.meetingAssociatedCalendarItemId;
                    }
                    if (uri == "meeting:IsDelegated")
                    {
                        return UnindexedFieldURIType.meetingIsDelegated;
                    }
                    if (uri == "meeting:IsOutOfDate")
                    {
                        return UnindexedFieldURIType.meetingIsOutOfDate;
                    }
                    if (uri == "meeting:HasBeenProcessed")
                    {
                        return UnindexedFieldURIType.meetingHasBeenProcessed;
                    }
                    // "meeting:ResponseType" differs from "calendar:MyResponseType" in both prefix
                    // and name, and each has its own enum value.
                    if (uri == "meeting:ResponseType")
                    {
                        return UnindexedFieldURIType.meetingResponseType;
                    }
                    if (uri == "meeting:ProposedStart")
                    {
                        return UnindexedFieldURIType.meetingProposedStart;
                    }
                    if (uri == "meeting:ProposedEnd")
                    {
                        return UnindexedFieldURIType.meetingProposedEnd;
                    }
                    // The prefix is camel-cased as "meetingRequest", and the enum name keeps that
                    // case: meetingRequestMeetingRequestType. The lowercase spelling
                    // "meetingrequest:MeetingRequestType" fails every comparison and throws.
                    if (uri == "meetingRequest:MeetingRequestType")
                    {
                        return UnindexedFieldURIType.meetingRequestMeetingRequestType;
                    }
                    if (uri == "meetingRequest:IntendedFreeBusyStatus")
                    {
                        return UnindexedFieldURIType.meetingRequestIntendedFreeBusyStatus;
                    }
                    if (uri == "meetingRequest:ChangeHighlights")
                    {
                        return UnindexedFieldURIType.meetingRequestChangeHighlights;
                    }
                    // Calendar strings start here. Several start fields share a stem:
                    // "calendar:Start", "calendar:OriginalStart", "calendar:StartWallClock",
                    // "calendar:StartTimeZoneId" and later "calendar:StartTimeZone". Only an exact
                    // match picks one of them.
                    if (uri == "calendar:Start")
                    {
                        return UnindexedFieldURIType.calendarStart;
                    }
                    if (uri == "calendar:End")
                    {
                        return UnindexedFieldURIType.calendarEnd;
                    }
                    if (uri == "calendar:OriginalStart")
                    {
                        return UnindexedFieldURIType.calendarOriginalStart;
                    }
                    if (uri == "calendar:StartWallClock")
                    {
                        return UnindexedFieldURIType.calendarStartWallClock;
                    }
                    if (uri == "calendar:EndWallClock")
                    {
                        return UnindexedFieldURIType.calendarEndWallClock;
                    }
                    // "calendar:StartTimeZoneId" and "calendar:StartTimeZone" (further down) are
                    // separate strings with separate enum values. The same holds for the
                    // EndTimeZoneId and EndTimeZone pair, so dropping the "Id" suffix changes the
                    // result.
                    if (uri == "calendar:StartTimeZoneId")
                    {
                        return UnindexedFieldURIType.calendarStartTimeZoneId;
                    }
                    if (uri == "calendar:EndTimeZoneId")
                    {
                        return UnindexedFieldURIType.calendarEndTimeZoneId;
                    }
                    if (uri == "calendar:IsAllDayEvent")
                    {
                        return UnindexedFieldURIType.calendarIsAllDayEvent;
                    }
                    if (uri == "calendar:LegacyFreeBusyStatus")
                    {
                        return UnindexedFieldURIType.calendarLegacyFreeBusyStatus;
                    }
                    if (uri == "calendar:Location")
                    {
                        return UnindexedFieldURIType.calendarLocation;
                    }
                    if (uri == "calendar:EnhancedLocation")
                    {
                        return UnindexedFieldURIType.calendarEnhancedLocation;
                    }
                    if (uri == "calendar:When")
                    {
                        return UnindexedFieldURIType.calendarWhen;
                    }
                    if (uri == "calendar:IsMeeting")
                    {
                        return UnindexedFieldURIType.calendarIsMeeting;
                    }
                    if (uri == "calendar:IsCancelled")
                    {
                        return UnindexedFieldURIType.calendarIsCancelled;
                    }
                    // Has a twin, "task:IsRecurring", in the task group. The recurrence pattern
                    // strings pair up the same way, as "calendar:Recurrence" and
                    // "task:Recurrence".
                    if (uri == "calendar:IsRecurring")
                    {
                        return UnindexedFieldURIType.calendarIsRecurring;
                    }
                    if (uri == "calendar:MeetingRequestWasSent")
                    {
                        return UnindexedFieldURIType.calendarMeetingRequestWasSent;
                    }
                    if (uri == "calendar:IsResponseRequested")
                    {
                        return UnindexedFieldURIType.calendarIsResponseRequested;
                    }
                    if (uri == "calendar:CalendarItemType")
                    {
                        return UnindexedFieldURIType.calendarCalendarItemType;
                    }
                    if (uri == "calendar:MyResponseType")
                    {
                        return UnindexedFieldURIType.calendarMyResponseType;
                    }
                    if (uri == "calendar:Organizer")
                    {
                        return UnindexedFieldURIType.calendarOrganizer;
                    }
                    if (uri == "calendar:RequiredAttendees")
                    {
                        return UnindexedFieldURIType.calendarRequiredAttendees;
                    }
                    if (uri == "calendar:OptionalAttendees")
                    {
                        return UnindexedFieldURIType.calendarOptionalAttendees;
                    }
                    if (uri == "calendar:Resources")
                    {
                        return UnindexedFieldURIType.calendarResources;
                    }
                    // Counts and lists are separate entries: "calendar:ConflictingMeetingCount"
                    // against "calendar:ConflictingMeetings", and "calendar:AdjacentMeetingCount"
                    // against "calendar:AdjacentMeetings".
                    if (uri == "calendar:ConflictingMeetingCount")
                    {
                        return UnindexedFieldURIType.calendarConflictingMeetingCount;
                    }
                    if (uri == "calendar:AdjacentMeetingCount")
                    {
                        return UnindexedFieldURIType.calendarAdjacentMeetingCount;
                    }
                    if (uri == "calendar:ConflictingMeetings")
                    {
                        return UnindexedFieldURIType.calendarConflictingMeetings;
                    }
                    if (uri == "calendar:AdjacentMeetings")
                    {
                        return UnindexedFieldURIType.calendarAdjacentMeetings;
                    }
                    if (uri == "calendar:Duration")
                    {
                        return UnindexedFieldURIType.calendarDuration;
                    }
                    // "calendar:TimeZone" and "calendar:MeetingTimeZone" are two entries.
                    // "calendar:StartTimeZone" and "calendar:EndTimeZone" below are two more, four
                    // time-zone strings in all under this prefix.
                    if (uri == "calendar:TimeZone")
                    {
                        return UnindexedFieldURIType.calendarTimeZone;
                    }
                    if (uri == "calendar:AppointmentReplyTime")
                    {
                        return UnindexedFieldURIType.calendarAppointmentReplyTime;
                    }
                    if (uri == "calendar:AppointmentSequenceNumber")
                    {
                        return UnindexedFieldURIType.calendarAppointmentSequenceNumber;
                    }
                    if (uri == "calendar:AppointmentState")
                    {
                        return UnindexedFieldURIType.calendarAppointmentState;
                    }
                    // Has a twin, "task:Recurrence", mapped to taskRecurrence. The occurrence
                    // strings that follow (FirstOccurrence, LastOccurrence, ModifiedOccurrences,
                    // DeletedOccurrences) are whole-string matches as well.
                    if (uri == "calendar:Recurrence")
                    {
                        return UnindexedFieldURIType.calendarRecurrence;
                    }
                    if (uri == "calendar:FirstOccurrence")
                    {
                        return UnindexedFieldURIType.calendarFirstOccurrence;
                    }
                    if (uri == "calendar:LastOccurrence")
                    {
                        return UnindexedFieldURIType.calendarLastOccurrence;
                    }
                    if (uri == "calendar:ModifiedOccurrences")
                    {
                        return UnindexedFieldURIType.calendarModifiedOccurrences;
                    }
                    if (uri == "calendar:DeletedOccurrences")
                    {
                        return UnindexedFieldURIType.calendarDeletedOccurrences;
                    }
                    if (uri == "calendar:MeetingTimeZone")
                    {
                        return UnindexedFieldURIType.calendarMeetingTimeZone;
                    }
                    if (uri == "calendar:ConferenceType")
                    {
                        return UnindexedFieldURIType.calendarConferenceType;
                    }
                    if (uri == "calendar:AllowNewTimeProposal")
                    {
                        return UnindexedFieldURIType.calendarAllowNewTimeProposal;
                    }
                    if (uri == "calendar:IsOnlineMeeting")
                    {
                        return UnindexedFieldURIType.calendarIsOnlineMeeting;
                    }
                    if (uri == "calendar:MeetingWorkspaceUrl")
                    {
                        return UnindexedFieldURIType.calendarMeetingWorkspaceUrl;
                    }
                    if (uri == "calendar:NetShowUrl")
                    {
                        return UnindexedFieldURIType.calendarNetShowUrl;
                    }
                    // The name part is all capitals, and the enum name keeps it, giving
                    // calendarUID. "calendar:Uid" or "calendar:uid" fail every comparison and
                    // throw.
                    if (uri == "calendar:UID")
                    {
                        return UnindexedFieldURIType.calendarUID;
                    }
                    if (uri == "calendar:RecurrenceId")
                    {
                        return UnindexedFieldURIType.calendarRecurrenceId;
                    }
                    if (uri == "calendar:DateTimeStamp")
                    {
                        return UnindexedFieldURIType.calendarDateTimeStamp;
                    }
                    if (uri == "calendar:StartTimeZone")
                    {
                        return UnindexedFieldURIType.calendarStartTimeZone;
                    }
                    if (uri == "calendar:EndTimeZone")
                    {
                        return UnindexedFieldURIType.calendarEndTimeZone;
                    }
                    if (uri == "calendar:JoinOnlineMeetingUrl")
                    {
                        return UnindexedFieldURIType.calendarJoinOnlineMeetingUrl;
                    }
                    if (uri == "calendar:OnlineMeetingSettings")
                    {
                        return UnindexedFieldURIType.calendarOnlineMeetingSettings;
                    }
                    // The last calendar entry. The task group follows, and any new calendar string
                    // can go anywhere before the final guard without changing other results.
                    if (uri == "calendar:IsOrganizer")
                    {
                        return UnindexedFieldURIType.calendarIsOrganizer;
                    }
                    // Task strings start here. "task:Companies" and "task:Mileage" have twins
                    // under "contacts:", and "task:IsRecurring" and "task:Recurrence" have twins
                    // under "calendar:". Each of these maps to its own enum value.
                    if (uri == "task:ActualWork")
                    {
                        return UnindexedFieldURIType.taskActualWork;
                    }
                    if (uri == "task:AssignedTime")
                    {
                        return UnindexedFieldURIType.taskAssignedTime;
                    }
                    if (uri == "task:BillingInformation")
                    {
                        return UnindexedFieldURIType.taskBillingInformation;
                    }
                    if (uri == "task:ChangeCount")
                    {
                        return UnindexedFieldURIType.taskChangeCount;
                    }
                    if (uri == "task:Companies")
                    {
                        return UnindexedFieldURIType.taskCompanies;
                    }
                    if (uri == "task:CompleteDate")
                    {
                        return UnindexedFieldURIType.taskCompleteDate;
                    }
                    if (uri == "task:Contacts")
                    {
                        return UnindexedFieldURIType.taskContacts;
                    }
                    if (uri == "task:DelegationState")
                    {
                        return UnindexedFieldURIType.taskDelegationState;
                    }
                    if (uri == "task:Delegator")
                    {
                        return UnindexedFieldURIType.taskDelegator;
                    }
                    if (uri == "task:DueDate")
                    {
                        return UnindexedFieldURIType.taskDueDate;
                    }
                    if (uri == "task:IsAssignmentEditable")
                    {
                        return UnindexedFieldURIType.taskIsAssignmentEditable;
                    }
                    if (uri == "task:IsComplete")
                    {
                        return UnindexedFieldURIType.taskIsComplete;
                    }
                    // "task:IsRecurring" lies between IsComplete and IsTeamTask. It returns
                    // taskIsRecurring, never calendarIsRecurring, even though the two strings
                    // share everything after the colon.
                    if (uri == "task:IsRecurring")
                    {
                        return UnindexedFieldURIType.taskIsRecurring;
                    }
                    if (uri == "task:IsTeamTask")
                    {
                        return UnindexedFieldURIType.taskIsTeamTask;
                    }
                    if (uri == "task:Mileage")
                    {
                        return UnindexedFieldURIType.taskMileage;
                    }
                    if (uri == "task:Owner")
                    {
                        return UnindexedFieldURIType.taskOwner;
                    }
                    if (uri == "task:PercentComplete")
                    {
                        return UnindexedFieldURIType.taskPercentComplete;
                    }
                    if (uri == "task:Recurrence")
                    {
                        return UnindexedFieldURIType.taskRecurrence;
                    }
                    if (uri == "task:StartDate")
                    {
                        return UnindexedFieldURIType.taskStartDate;
                    }
                    if (uri == "task:Status")
                    {
                        return UnindexedFieldURIType.taskStatus;
                    }
                    if (uri == "task:StatusDescription")
                    {
                        return UnindexedFieldURIType.taskStatusDescription;
                    }
                    if (uri == "task:TotalWork")
                    {
                        return UnindexedFieldURIType.taskTotalWork;
                    }
                    // Contacts strings start here. The prefix is plural, "contacts:", so
                    // "contact:Alias" fails every comparison and throws.
                    if (uri == "contacts:Alias")
                    {
                        return UnindexedFieldURIType.contactsAlias;
                    }
                    if (uri == "contacts:AssistantName")
                    {
                        return UnindexedFieldURIType.contactsAssistantName;
                    }
                    if (uri == "contacts:Birthday")
                    {
                        return UnindexedFieldURIType.contactsBirthday;
                    }
                    if (uri == "contacts:BusinessHomePage")
                    {
                        return UnindexedFieldURIType.contactsBusinessHomePage;
                    }
                    // Has a twin, "persona:Children". Names that are plural in the persona group,
                    // such as Birthdays or Surnames, are singular here (Birthday, Surname), so the
                    // form of the name has to match the prefix.
                    if (uri == "contacts:Children")
                    {
                        return UnindexedFieldURIType.contactsChildren;
                    }
                    if (uri == "contacts:Companies")
                    {
                        return UnindexedFieldURIType.contactsCompanies;
                    }
                    if (uri == "contacts:CompanyName")
                    {
                        return UnindexedFieldURIType.contactsCompanyName;
                    }
                    if (uri == "contacts:CompleteName")
                    {
                        return UnindexedFieldURIType.contactsCompleteName;
                    }
                    if (uri == "contacts:ContactSource")
                    {
                        return UnindexedFieldURIType.contactsContactSource;
                    }
                    if (uri == "contacts:Culture")
                    {
                        return UnindexedFieldURIType.contactsCulture;
                    }
                    if (uri == "contacts:Department")
                    {
                        return UnindexedFieldURIType.contactsDepartment;
                    }
                    if (uri == "contacts:DisplayName")
                    {
                        return UnindexedFieldURIType.contactsDisplayName;
                    }
                    if (uri == "contacts:DirectoryId")
                    {
                        return UnindexedFieldURIType.contactsDirectoryId;
                    }
                    if (uri == "contacts:DirectReports")
                    {
                        return UnindexedFieldURIType.contactsDirectReports;
                    }
                    // The plural field "contacts:EmailAddresses" is the only email string under
                    // this prefix. The persona group has several email forms instead:
                    // EmailAddress, EmailAddresses and Emails1 to Emails3.
                    if (uri == "contacts:EmailAddresses")
                    {
                        return UnindexedFieldURIType.contactsEmailAddresses;
                    }
                    if (uri == "contacts:FileAs")
                    {
                        return UnindexedFieldURIType.contactsFileAs;
                    }
                    if (uri == "contacts:FileAsMapping")
                    {
                        return UnindexedFieldURIType.contactsFileAsMapping;
                    }
                    if (uri == "contacts:Generation")
                    {
                        return UnindexedFieldURIType.contactsGeneration;
                    }
                    if (uri == "contacts:GivenName")
                    {
                        return UnindexedFieldURIType.contactsGivenName;
                    }
                    if (uri == "contacts:ImAddresses")
                    {
                        return UnindexedFieldURIType.contactsImAddresses;
                    }
                    if (uri == "contacts:Initials")
                    {
                        return UnindexedFieldURIType.contactsInitials;
                    }
                    if (uri == "contacts:JobTitle")
                    {
                        return UnindexedFieldURIType.contactsJobTitle;
                    }
                    if (uri == "contacts:Manager")
                    {
                        return UnindexedFieldURIType.contactsManager;
                    }
                    if (uri == "contacts:ManagerMailbox")
                    {
                        return UnindexedFieldURIType.contactsManagerMailbox;
                    }
                    if (uri == "contacts:MiddleName")
                    {
                        return UnindexedFieldURIType.contactsMiddleName;
                    }
                    if (uri == "contacts:Mileage")
                    {
                        return UnindexedFieldURIType.contactsMileage;
                    }
                    // The enum name keeps the capitals after the prefix, giving
                    // contactsMSExchangeCertificate. The case rule applies here as it does in
                    // every other branch.
                    if (uri == "contacts:MSExchangeCertificate")
                    {
                        return UnindexedFieldURIType.contactsMSExchangeCertificate;
                    }
                    if (uri == "contacts:Nickname")
                    {
                        return UnindexedFieldURIType.contactsNickname;
                    }
                    if (uri == "contacts:Notes")
                    {
                        return UnindexedFieldURIType.contactsNotes;
                    }
                    if (uri == "contacts:OfficeLocation")
                    {
                        return UnindexedFieldURIType.contactsOfficeLocation;
                    }
                    if (uri == "contacts:PhoneNumbers")
                    {
                        return UnindexedFieldURIType.contactsPhoneNumbers;
                    }
                    if (uri == "contacts:PhoneticFullName")
                    {
                        return UnindexedFieldURIType.contactsPhoneticFullName;
                    }
                    if (uri == "contacts:PhoneticFirstName")
                    {
                        return UnindexedFieldURIType.contactsPhoneticFirstName;
                    }
                    if (uri == "contacts:PhoneticLastName")
                    {
                        return UnindexedFieldURIType.contactsPhoneticLastName;
                    }
                    if (uri == "contacts:Photo")
                    {
                        return UnindexedFieldURIType.contactsPhoto;
                    }
                    if (uri == "contacts:PhysicalAddresses")
                    {
                        return UnindexedFieldURIType.contactsPhysicalAddresses;
                    }
                    if (uri == "contacts:PostalAddressIndex")
                    {
                        return UnindexedFieldURIType.contactsPostalAddressIndex;
                    }
                    if (uri == "contacts:Profession")
                    {
                        return UnindexedFieldURIType.contactsProfession;
                    }
                    if (uri == "contacts:SpouseName")
                    {
                        return UnindexedFieldURIType.contactsSpouseName;
                    }
                    // "contacts:Surname" has two persona relatives, "persona:Surname" and
                    // "persona:Surnames". All three map to different enum values.
                    if (uri == "contacts:Surname")
                    {
                        return UnindexedFieldURIType.contactsSurname;
                    }
                    if (uri == "contacts:WeddingAnniversary")
                    {
                        return UnindexedFieldURIType.contactsWeddingAnniversary;
                    }
                    if (uri == "contacts:UserSMIMECertificate")
                    {
                        return UnindexedFieldURIType.contactsUserSMIMECertificate;
                    }
                    if (uri == "contacts:HasPicture")
                    {
                        return UnindexedFieldURIType.contactsHasPicture;
                    }
                    // The prefix is all lowercase, "distributionlist", and so is the enum name,
                    // distributionlistMembers. A camel-cased "distributionList:Members" does not
                    // match and throws.
                    if (uri == "distributionlist:Members")
                    {
                        return UnindexedFieldURIType.distributionlistMembers;
                    }
                    // The prefix "postitem" is also all lowercase, which gives postitemPostedTime.
                    // It is the only entry under this prefix.
                    if (uri == "postitem:PostedTime")
                    {
                        return UnindexedFieldURIType.postitemPostedTime;
                    }
                    // Conversation strings start here. Many fields come as a pair of a plain name
                    // and a "Global" name, such as UniqueRecipients and GlobalUniqueRecipients.
                    // Each member of a pair is its own entry with its own enum value.
                    if (uri == "conversation:ConversationId")
                    {
                        return UnindexedFieldURIType.conversationConversationId;
                    }
                    if (uri == "conversation:ConversationTopic")
                    {
                        return UnindexedFieldURIType.conversationConversationTopic;
                    }
                    if (uri == "conversation:UniqueRecipients")
                    {
                        return UnindexedFieldURIType.conversationUniqueRecipients;
                    }
                    if (uri == "conversation:GlobalUniqueRecipients")
                    {
                        return UnindexedFieldURIType.conversationGlobalUniqueRecipients;
                    }
                    if (uri == "conversation:UniqueUnreadSenders")
                    {
                        return UnindexedFieldURIType.conversationUniqueUnreadSenders;
                    }
                    if (uri == "conversation:GlobalUniqueUnreadSenders")
                    {
                        return UnindexedFieldURIType.conversationGlobalUniqueUnreadSenders;
                    }
                    if (uri == "conversation:UniqueSenders")
                    {
                        return UnindexedFieldURIType.conversationUniqueSenders;
                    }
                    if (uri == "conversation:GlobalUniqueSenders")
                    {
                        return UnindexedFieldURIType.conversationGlobalUniqueSenders;
                    }
                    if (uri == "conversation:LastDeliveryTime")
                    {
                        return UnindexedFieldURIType.conversationLastDeliveryTime;
                    }
                    if (uri == "conversation:GlobalLastDeliveryTime")
                    {
                        return UnindexedFieldURIType.conversationGlobalLastDeliveryTime;
                    }
                    if (uri == "conversation:Categories")
                    {
                        return UnindexedFieldURIType.conversationCategories;
                    }
                    if (uri == "conversation:GlobalCategories")
                    {
                        return UnindexedFieldURIType.conversationGlobalCategories;
                    }
                    if (uri == "conversation:FlagStatus")
                    {
                        return UnindexedFieldURIType.conversationFlagStatus;
                    }
                    if (uri == "conversation:GlobalFlagStatus")
                    {
                        return UnindexedFieldURIType.conversationGlobalFlagStatus;
                    }
                    // "conversation:HasAttachments" and its Global variant are separate from
                    // "item:HasAttachments". The same pattern follows for HasIrm, MessageCount,
                    // UnreadCount, Size, ItemClasses, Importance and ItemIds.
                    if (uri == "conversation:HasAttachments")
                    {
                        return UnindexedFieldURIType.conversationHasAttachments;
                    }
                    if (uri == "conversation:GlobalHasAttachments")
                    {
                        return UnindexedFieldURIType.conversationGlobalHasAttachments;
                    }
                    if (uri == "conversation:HasIrm")
                    {
                        return UnindexedFieldURIType.conversationHasIrm;
                    }
                    if (uri == "conversation:GlobalHasIrm")
                    {
                        return UnindexedFieldURIType.conversationGlobalHasIrm;
                    }
                    if (uri == "conversation:MessageCount")
                    {
                        return UnindexedFieldURIType.conversationMessageCount;
                    }
                    if (uri == "conversation:GlobalMessageCount")
                    {
                        return UnindexedFieldURIType.conversationGlobalMessageCount;
                    }
                    if (uri == "conversation:UnreadCount")
                    {
                        return UnindexedFieldURIType.conversationUnreadCount;
                    }
                    if (uri == "conversation:GlobalUnreadCount")
                    {
                        return UnindexedFieldURIType.conversationGlobalUnreadCount;
                    }
                    // "conversation:Size" and "conversation:GlobalSize" are separate from
                    // "item:Size". An input of "conversation:size" in lower case throws.
                    if (uri == "conversation:Size")
                    {
                        return UnindexedFieldURIType.conversationSize;
                    }
                    if (uri == "conversation:GlobalSize")
                    {
                        return UnindexedFieldURIType.conversationGlobalSize;
                    }
                    if (uri == "conversation:ItemClasses")
                    {
                        return UnindexedFieldURIType.conversationItemClasses;
                    }
                    if (uri == "conversation:GlobalItemClasses")
                    {
                        return UnindexedFieldURIType.conversationGlobalItemClasses;
                    }
                    if (uri == "conversation:Importance")
                    {
                        return UnindexedFieldURIType.conversationImportance;
                    }
                    if (uri == "conversation:GlobalImportance")
                    {
                        return UnindexedFieldURIType.conversationGlobalImportance;
                    }
                    if (uri == "conversation:ItemIds")
                    {
                        return UnindexedFieldURIType.conversationItemIds;
                    }
                    if (uri == "conversation:GlobalItemIds")
                    {
                        return UnindexedFieldURIType.conversationGlobalItemIds;
                    }
                    // Unlike most entries above, "conversation:LastModifiedTime" and
                    // "conversation:InstanceKey" have no "Global" twin here. A string like
                    // "conversation:GlobalInstanceKey" therefore falls through and throws.
                    if (uri == "conversation:LastModifiedTime")
                    {
                        return UnindexedFieldURIType.conversationLastModifiedTime;
                    }
                    if (uri == "conversation:InstanceKey")
                    {
                        return UnindexedFieldURIType.conversationInstanceKey;
                    }
                    if (uri == "conversation:Preview")
                    {
                        return UnindexedFieldURIType.conversationPreview;
                    }
                    if (uri == "conversation:NextPredictedAction")
                    {
                        return UnindexedFieldURIType.conversationNextPredictedAction;
                    }
                    if (uri == "conversation:GroupingAction")
                    {
                        return UnindexedFieldURIType.conversationGroupingAction;
                    }
                    if (uri == "conversation:IconIndex")
                    {
                        return UnindexedFieldURIType.conversationIconIndex;
                    }
                    if (uri == "conversation:GlobalIconIndex")
                    {
                        return UnindexedFieldURIType.conversationGlobalIconIndex;
                    }
                    if (uri == "conversation:DraftItemIds")
                    {
                        return UnindexedFieldURIType.conversationDraftItemIds;
                    }
                    // The last conversation entry. It reads "HasClutter", while the item field
                    // above reads "IsClutter", so the two are not interchangeable across prefixes.
                    if (uri == "conversation:HasClutter")
                    {
                        return UnindexedFieldURIType.conversationHasClutter;
                    }
                    // Persona strings start here. This group is the longest and sits last in the
                    // chain, so each persona lookup first fails every comparison from the folder
                    // group onward.
                    if (uri == "persona:PersonaId")
                    {
                        return UnindexedFieldURIType.personaPersonaId;
                    }
                    if (uri == "persona:PersonaType")
                    {
                        return UnindexedFieldURIType.personaPersonaType;
                    }
                    if (uri == "persona:GivenName")
                    {
                        return UnindexedFieldURIType.personaGivenName;
                    }
                    if (uri == "persona:CompanyName")
                    {
                        return UnindexedFieldURIType.personaCompanyName;
                    }
                    if (uri == "persona:Surname")
                    {
                        return UnindexedFieldURIType.personaSurname;
                    }
                    if (uri == "persona:DisplayName")
                    {
                        return UnindexedFieldURIType.personaDisplayName;
                    }
                    // The singular "persona:EmailAddress", the plural "persona:EmailAddresses" and
                    // the numbered "persona:Emails1", "persona:Emails2" and "persona:Emails3" are
                    // five separate entries. A caller must use the exact form to get the matching
                    // value.
                    if (uri == "persona:EmailAddress")
                    {
                        return UnindexedFieldURIType.personaEmailAddress;
                    }
                    // Four related strings sit in this group: FileAs, FileAsId, and further down
                    // the plurals FileAses and FileAsIds. Each is an exact match, so
                    // "persona:FileAsIDs" with capital "ID" throws.
                    if (uri == "persona:FileAs")
                    {
                        return UnindexedFieldURIType.personaFileAs;
                    }
                    if (uri == "persona:HomeCity")
                    {
                        return UnindexedFieldURIType.personaHomeCity;
                    }
                    if (uri == "persona:CreationTime")
                    {
                        return UnindexedFieldURIType.personaCreationTime;
                    }
                    if (uri == "persona:RelevanceScore")
                    {
                        return UnindexedFieldURIType.personaRelevanceScore;
                    }
                    if (uri == "persona:WorkCity")
                    {
                        return UnindexedFieldURIType.personaWorkCity;
                    }
                    if (uri == "persona:PersonaObjectStatus")
                    {
                        return UnindexedFieldURIType.personaPersonaObjectStatus;
                    }
                    if (uri == "persona:FileAsId")
                    {
                        return UnindexedFieldURIType.personaFileAsId;
                    }
                    if (uri == "persona:DisplayNamePrefix")
                    {
                        return UnindexedFieldURIType.personaDisplayNamePrefix;
                    }
                    if (uri == "persona:YomiCompanyName")
                    {
                        return UnindexedFieldURIType.personaYomiCompanyName;
                    }
                    if (uri == "persona:YomiFirstName")
                    {
                        return UnindexedFieldURIType.personaYomiFirstName;
                    }
                    if (uri == "persona:YomiLastName")
                    {
                        return UnindexedFieldURIType.personaYomiLastName;
                    }
                    if (uri == "persona:Title")
                    {
                        return UnindexedFieldURIType.personaTitle;
                    }
                    if (uri == "persona:EmailAddresses")
                    {
                        return UnindexedFieldURIType.personaEmailAddresses;
                    }
                    if (uri == "persona:PhoneNumber")
                    {
                        return UnindexedFieldURIType.personaPhoneNumber;
                    }
                    // The IM address entries are "persona:ImAddress", "persona:ImAddresses",
                    // "persona:ImAddresses2" and "persona:ImAddresses3". There is no
                    // "ImAddresses1", so that string throws.
                    if (uri == "persona:ImAddress")
                    {
                        return UnindexedFieldURIType.personaImAddress;
                    }
                    if (uri == "persona:ImAddresses")
                    {
                        return UnindexedFieldURIType.personaImAddresses;
                    }
                    if (uri == "persona:ImAddresses2")
                    {
                        return UnindexedFieldURIType.personaImAddresses2;
                    }
                    if (uri == "persona:ImAddresses3")
                    {
                        return UnindexedFieldURIType.personaImAddresses3;
                    }
                    if (uri == "persona:FolderIds")
                    {
                        return UnindexedFieldURIType.personaFolderIds;
                    }
                    if (uri == "persona:Attributions")
                    {
                        return UnindexedFieldURIType.personaAttributions;
                    }
                    if (uri == "persona:DisplayNames")
                    {
                        return UnindexedFieldURIType.personaDisplayNames;
                    }
                    if (uri == "persona:Initials")
                    {
                        return UnindexedFieldURIType.personaInitials;
                    }
                    if (uri == "persona:FileAses")
                    {
                        return UnindexedFieldURIType.personaFileAses;
                    }
                    if (uri == "persona:FileAsIds")
                    {
                        return UnindexedFieldURIType.personaFileAsIds;
                    }
                    if (uri == "persona:DisplayNamePrefixes")
                    {
                        return UnindexedFieldURIType.personaDisplayNamePrefixes;
                    }
                    if (uri == "persona:GivenNames")
                    {
                        return UnindexedFieldURIType.personaGivenNames;
                    }
                    if (uri == "persona:MiddleNames")
                    {
                        return UnindexedFieldURIType.personaMiddleNames;
                    }
                    if (uri == "persona:Surnames")
                    {
                        return UnindexedFieldURIType.personaSurnames;
                    }
                    if (uri == "persona:Generations")
                    {
                        return UnindexedFieldURIType.personaGenerations;
                    }
                    if (uri == "persona:Nicknames")
                    {
                        return UnindexedFieldURIType.personaNicknames;
                    }
                    if (uri == "persona:YomiCompanyNames")
                    {
                        return UnindexedFieldURIType.personaYomiCompanyNames;
                    }
                    if (uri == "persona:YomiFirstNames")
                    {
                        return UnindexedFieldURIType.personaYomiFirstNames;
                    }
                    if (uri == "persona:YomiLastNames")
                    {
                        return UnindexedFieldURIType.personaYomiLastNames;
                    }
                    // Numbered variants keep their digit in both the string and the enum name:
                    // "persona:BusinessPhoneNumbers2" gives personaBusinessPhoneNumbers2. The same
                    // pattern covers HomePhones2 and MobilePhones2 below.
                    if (uri == "persona:BusinessPhoneNumbers")
                    {
                        return UnindexedFieldURIType.personaBusinessPhoneNumbers;
                    }
                    if (uri == "persona:BusinessPhoneNumbers2")
                    {
                        return UnindexedFieldURIType.personaBusinessPhoneNumbers2;
                    }
                    if (uri == "persona:HomePhones")
                    {
                        return UnindexedFieldURIType.personaHomePhones;
                    }
                    if (uri == "persona:HomePhones2")
                    {
                        return UnindexedFieldURIType.personaHomePhones2;
                    }
                    if (uri == "persona:MobilePhones")
                    {
                        return UnindexedFieldURIType.personaMobilePhones;
                    }
                    if (uri == "persona:MobilePhones2")
                    {
                        return UnindexedFieldURIType.personaMobilePhones2;
                    }
                    if (uri == "persona:AssistantPhoneNumbers")
                    {
                        return UnindexedFieldURIType.personaAssistantPhoneNumbers;
                    }
                    if (uri == "persona:CallbackPhones")
                    {
                        return UnindexedFieldURIType.personaCallbackPhones;
                    }
                    if (uri == "persona:CarPhones")
                    {
                        return UnindexedFieldURIType.personaCarPhones;
                    }
                    if (uri == "persona:HomeFaxes")
                    {
                        return UnindexedFieldURIType.personaHomeFaxes;
                    }
                    if (uri == "persona:OrganizationMainPhones")
                    {
                        return UnindexedFieldURIType.personaOrganizationMainPhones;
                    }
                    if (uri == "persona:OtherFaxes")
                    {
                        return UnindexedFieldURIType.personaOtherFaxes;
                    }
                    // "persona:OtherTelephones" and "persona:OtherPhones2" use different words,
                    // not a base name plus a digit. "persona:OtherTelephones2" and
                    // "persona:OtherPhones" match no entry and throw.
                    if (uri == "persona:OtherTelephones")
                    {
                        return UnindexedFieldURIType.personaOtherTelephones;
                    }
                    if (uri == "persona:OtherPhones2")
                    {
                        return UnindexedFieldURIType.personaOtherPhones2;
                    }
                    if (uri == "persona:Pagers")
                    {
                        return UnindexedFieldURIType.personaPagers;
                    }
                    if (uri == "persona:RadioPhones")
                    {
                        return UnindexedFieldURIType.personaRadioPhones;
                    }
                    if (uri == "persona:TelexNumbers")
                    {
                        return UnindexedFieldURIType.personaTelexNumbers;
                    }
                    if (uri == "persona:WorkFaxes")
                    {
                        return UnindexedFieldURIType.personaWorkFaxes;
                    }
                    if (uri == "persona:Emails1")
                    {
                        return UnindexedFieldURIType.personaEmails1;
                    }
                    if (uri == "persona:Emails2")
                    {
                        return UnindexedFieldURIType.personaEmails2;
                    }
                    if (uri == "persona:Emails3")
                    {
                        return UnindexedFieldURIType.personaEmails3;
                    }
                    if (uri == "persona:BusinessHomePages")
                    {
                        return UnindexedFieldURIType.personaBusinessHomePages;
                    }
                    if (uri == "persona:School")
                    {
                        return UnindexedFieldURIType.personaSchool;
                    }
                    if (uri == "persona:PersonalHomePages")
                    {
                        return UnindexedFieldURIType.personaPersonalHomePages;
                    }
                    if (uri == "persona:OfficeLocations")
                    {
                        return UnindexedFieldURIType.personaOfficeLocations;
                    }
                    if (uri == "persona:BusinessAddresses")
                    {
                        return UnindexedFieldURIType.personaBusinessAddresses;
                    }
                    if (uri == "persona:HomeAddresses")
                    {
                        return UnindexedFieldURIType.personaHomeAddresses;
                    }
                    if (uri == "persona:OtherAddresses")
                    {
                        return UnindexedFieldURIType.personaOtherAddresses;
                    }
                    if (uri == "persona:Titles")
                    {
                        return UnindexedFieldURIType.personaTitles;
                    }
                    if (uri == "persona:Departments")
                    {
                        return UnindexedFieldURIType.personaDepartments;
                    }
                    if (uri == "persona:CompanyNames")
                    {
                        return UnindexedFieldURIType.personaCompanyNames;
                    }
                    if (uri == "persona:Managers")
                    {
                        return UnindexedFieldURIType.personaManagers;
                    }
                    if (uri == "persona:AssistantNames")
                    {
                        return UnindexedFieldURIType.personaAssistantNames;
                    }
                    if (uri == "persona:Professions")
                    {
                        return UnindexedFieldURIType.personaProfessions;
                    }
                    if (uri == "persona:SpouseNames")
                    {
                        return UnindexedFieldURIType.personaSpouseNames;
                    }
                    if (uri == "persona:Hobbies")
                    {
                        return UnindexedFieldURIType.personaHobbies;
                    }
                    if (uri == "persona:WeddingAnniversaries")
                    {
                        return UnindexedFieldURIType.personaWeddingAnniversaries;
                    }
                    if (uri == "persona:Birthdays")
                    {
                        return UnindexedFieldURIType.personaBirthdays;
                    }
                    if (uri == "persona:Children")
                    {
                        return UnindexedFieldURIType.personaChildren;
                    }
                    if (uri == "persona:Locations")
                    {
                        return UnindexedFieldURIType.personaLocations;
                    }
                    if (uri == "persona:ExtendedProperties")
                    {
                        return UnindexedFieldURIType.personaExtendedProperties;
                    }
                    // "persona:Bodies" is the plural persona form, separate from "item:Body" and
                    // the other item body strings.
                    if (uri == "persona:Bodies")
                    {
                        return UnindexedFieldURIType.personaBodies;
                    }
                    // The last entry is tested in inverted form: any string still unmatched here
                    // throws, and only "persona:PostalAddress" reaches the return below. A new
                    // mapping has to be added above this guard, because any branch placed after it
                    // could never be reached.
                    if (!(uri == "persona:PostalAddress"))
                    {
                        // The message quotes the caller's original input. For example,
                        // "persona:Postal" gives "Could not parse string enum value
                        // 'persona:Postal' to enum type 'UnindexedFieldURIType'." The same text is
                        // used for null in the outer else.
                        throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UnindexedFieldURIType'.", fieldUri));
                    }
                    // Reached only after every earlier comparison has failed, so this input runs
                    // the most comparisons of any valid string.
                    return UnindexedFieldURIType.personaPostalAddress;
                }
                else
                {
                    // Reached from the inverted check at the top of the chain, after a single
                    // comparison. It is the cheapest valid input to resolve.
                    return UnindexedFieldURIType.folderFolderId;
                }
            }
            else
            {
                // Handles null input. string.Format renders a null argument as an empty string, so
                // the message reads "value ''", the same text an empty-string input produces at
                // the final guard. The message alone cannot tell the two inputs apart.
                throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UnindexedFieldURIType'.", fieldUri));
            }
        }
    }
}
