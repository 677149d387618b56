/*
 * Declares request classes that are plain public-field holders with no methods or constructors:
 * callers set the fields and hand the object on as an ExchangeOperation, the base type every
 * request here derives from directly or through a shared base. Three small hierarchies reuse
 * fields: MeetingRequestBase supplies Organizer to four meeting requests, DeleteItemsRequest is
 * extended by two subclasses that add nothing, and EmptyFolderRequestBase is extended the same
 * way, so in those cases only the runtime type tells the variants apart. Unassigned fields keep
 * the language defaults (null, 0, false, first enum member); ResolveNamesRequest.SearchScope is
 * the only field in this file with an initializer. The trailing Error* classes do not derive from
 * ExchangeOperation and each wrap a single field.
 */
using System;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Source and target are both typed EmailAddress and nothing here checks that they differ or
	/// are non-null.
	/// </summary>
	internal class CopyItemRequest : ExchangeOperation
	{
		public EmailAddress SourceItem;
		public EmailAddress TargetItem;
	}

	/// <summary>
	/// Same shape as CopyItemRequest; only the class type separates a move from a copy.
	/// </summary>
	internal class MoveItemRequest : ExchangeOperation
	{
		public EmailAddress SourceItem;
		public EmailAddress TargetItem;
	}

	/// <summary>
	/// Carries the parent both as a string id and as an EmailAddress object; nothing in this class
	/// decides which one wins if both are set.
	/// </summary>
	internal class CreateFolderRequest : ExchangeOperation
	{
		public string DisplayName;
		public string FolderClass;
		public string ParentFolderId;
		public EmailAddress ParentFolder;
	}
	
	/// <summary>
	/// FolderId and Folder are independent fields, so a caller may fill either or both.
	/// </summary>
	internal class UpdateFolderRequest : ExchangeOperation
	{
		public string FolderId;
		public string DisplayName;
		public EmailAddress Folder;
	}

	internal class DisableAppRequest : ExchangeOperation
	{
		public string AppId;
		/// <summary>
		/// Left unassigned, this holds the first declared member of DisableReasonType.
		/// </summary>
		public DisableReasonType DisableReason;
	}

	internal class GetAppManifestRequest : ExchangeOperation
	{
		public string AppId;
	}

	internal class UploadAttachmentRequest : ExchangeOperation
	{
		/// <summary>
		/// A null array and an empty array are distinct values here; neither is rejected by this
		/// class.
		/// </summary>
		public byte[] Content;
	}

	/// <summary>
	/// Both flags default to false, so a request built without setting them asks for neither MIME
	/// content nor body.
	/// </summary>
	internal class GetItemRequest : ExchangeOperation
	{
		public ItemIdentity[] ItemIds;
		public bool IncludeMimeContent;
		public bool IncludeBody;
	}

	/// <summary>
	/// Has no fields, so the request is identified by its type alone.
	/// </summary>
	internal class GetRoomListsRequest : ExchangeOperation
	{
	}

	internal class GetRoomsRequest : ExchangeOperation
	{
	}

	internal class FindPeopleRequest : ExchangeOperation
	{
		public string Query;
		public string MailboxAddress;
		public string ContactFolderId;
		/// <summary>
		/// Stays null until a caller sets it, which is the state of a first-page request that has
		/// no cursor yet.
		/// </summary>
		public string PagingCursor;
	}

	internal class GetSharingFolderRequest : ExchangeOperation
	{
		/// <summary>
		/// The element type of this array is ClientExtensionAction even though the class name
		/// refers to sharing folders; use the types as they stand.
		/// </summary>
		public ClientExtensionAction[] FolderRequests;
	}

	/// <summary>
	/// Another field-less request identified by its type alone.
	/// </summary>
	internal class GetSearchableMailboxesRequest : ExchangeOperation
	{
	}

	internal class FindConversationRequest : ExchangeOperation
	{
		public string[] ConversationIds;
		/// <summary>
		/// Paging is typed PermissionSet2; take the field types as declared rather than by their
		/// names.
		/// </summary>
		public PermissionSet2 Paging;
		public bool IncludeHiddenItems;
		public bool SortByLastDelivery;
	}

	internal class FindItemRequest : ExchangeOperation
	{
		public ItemDisplayOptions ItemParentFolder;
		public FolderIdentity[] ItemShape;
		/// <summary>
		/// An unassigned int is 0; this class gives no other default for the result cap.
		/// </summary>
		public int MaxResults;
		public bool IncludeDuplicates;
		public ConversationNodeSortOrder SortOrder;
		public bool IncludeArchive;
		public MailboxSearchLocationType SearchLocation;
		public bool IncludeHidden;
		/// <summary>
		/// SortFields is a RawContent array and is independent of the single SortOrder value
		/// declared above it.
		/// </summary>
		public RawContent[] SortFields;
	}

	/// <summary>
	/// Both include flags default to false, so subfolders and deleted items are left out unless
	/// set.
	/// </summary>
	internal class FindMailboxItemsRequest : ExchangeOperation
	{
		public bool IncludeSubfolders;
		public bool IncludeDeleted;
		public FolderIdentity[] ItemShape;
	}

	internal class FindPagedItemRequest : ExchangeOperation
	{
		public string[] FolderIds;
		/// <summary>
		/// PageSize defaults to 0 when not assigned, and PagingCursor to null.
		/// </summary>
		public int PageSize;
		public bool IncludeTotalCount;
		public string PagingCursor;
		/// <summary>
		/// Unset, PageDirection holds the first declared member of SearchPageDirectionType.
		/// </summary>
		public SearchPageDirectionType PageDirection;
		public bool IncludeLastItem;
		public bool IncludeArchive;
		public bool IncludeHidden;
	}
	
	internal class GetMailboxItemsRequest : ExchangeOperation
	{
		public string[] MailboxIds;
		public bool IncludeSubfolders;
		public bool IncludeDeleted;
	}

	/// <summary>
	/// Holds every hold setting as an independent field; Action selects the operation and the
	/// remaining fields are not validated here against it.
	/// </summary>
	internal class SetHoldRequest : ExchangeOperation
	{
		public HoldActionType Action;
		public string HoldId;
		public string Query;
		public string[] Mailboxes;
		public string Language;
		public bool IncludeNonIndexable;
		/// <summary>
		/// Like the other bools in this class, AllowEmptyHold is false unless a caller sets it.
		/// </summary>
		public bool AllowEmptyHold;
		public bool IncludeArchive;
		public bool IncludeRecoverable;
		public string Description;
		public string Comment;
	}

	internal class GetHoldStatusRequest : ExchangeOperation
	{
		public string HoldId;
	}

	internal class GetDiscoverySearchRequest : ExchangeOperation
	{
		public string SearchId;
		public bool IncludeStatistics;
		public bool IncludeQuery;
		public bool IncludeMailboxes;
		public bool IncludeHoldStatus;
	}

	/// <summary>
	/// Combines a query, paging cursor, page size and direction, so a caller pages through results
	/// by copying the returned cursor into PagingCursor on the next request.
	/// </summary>
	internal class SearchMailboxesRequest : ExchangeOperation
	{
		public SearchMailboxResult[] Mailboxes;

		/// <summary>
		/// Unset enum fields here take the first declared member of their type.
		/// </summary>
		public SearchResultType ResultType;

		public PreviewShape Preview;

		public SortOrder SearchScope;

		public string Query;

		public bool PreviewItemResponse;

		public bool IncludeStatistics;

		public int PageSize;

		public bool IncludeDuplicates;

		public string PagingCursor;

		public SearchPageDirectionType PageDirection;

		public bool SortResults;
	}

	internal class GetSearchKeyRequest : ExchangeOperation
	{
		public string SearchKey;
		public bool IncludeDeleted;
		public bool IncludeArchive;
	}
	
	/// <summary>
	/// Filters by ids, mailboxes, folders, senders, a date range and item kinds, with one bool per
	/// content category.
	/// </summary>
	internal class ExportItemsRequest : ExchangeOperation
	{
		public SearchProgress[] ItemIds;
		public string[] MailboxIds;

		public string Query;

		public string[] FolderIds;

		public string[] SenderAddresses;

		/// <summary>
		/// DateTime is a value type, so an unassigned StartDate is DateTime.MinValue rather than
		/// null; IncludeStart is a separate flag that defaults to false.
		/// </summary>
		public System.DateTime StartDate;

		public bool IncludeStart;

		/// <summary>
		/// EndDate follows the same rule: unassigned it is DateTime.MinValue, and IncludeEnd
		/// defaults to false.
		/// </summary>
		public System.DateTime EndDate;

		public bool IncludeEnd;

		public SearchItemKindType[] ItemKinds;

		public bool IncludeMessages;

		public bool IncludeCalendar;

		public bool IncludeContacts;

		public bool IncludeTasks;

		public bool IncludeNotes;

		/// <summary>
		/// All six Include* content flags default to false, so a request built without setting them
		/// selects none of those categories.
		/// </summary>
		public bool IncludeAttachments;
	}

	/// <summary>
	/// ExportId is a string that a caller supplies to query an export by id.
	/// </summary>
	internal class GetExportStatusRequest : ExchangeOperation
	{
		public string ExportId;
		public bool IncludeItemCount;
		public bool IncludeErrors;

		public AvailabilityBase[] Tags;
	}

	internal class DeleteDiscoverySearchRequest : ExchangeOperation
	{
		public string SearchId;
	}

	/// <summary>
	/// Recipient uses MailboxAddress while MessageId, Domain and Subject are plain strings.
	/// </summary>
	internal class GetMessageTrackingReportRequest : ExchangeOperation
	{
		public string MessageId;

		public MessageTrackingReportTemplateType ReportTemplate;

		public MailboxAddress Recipient;

		public string Domain;

		public bool IncludeDetails;

		public bool IncludeHeaders;

		public string Subject;

		public AliasEntry2[] Attachments;
	}

	/// <summary>
	/// Sender is a plain string, while the recipient and server fields are MailboxAddress objects.
	/// </summary>
	internal class FindMessageTrackingRequest : ExchangeOperation
	{
		public string Sender;

		public string MessageId;

		public MailboxAddress FromRecipient;

		public MailboxAddress ToRecipient;

		public MailboxAddress OriginalRecipient;

		public string Subject;

		/// <summary>
		/// StartDate and EndDate use the same DateTime.MinValue-when-unset rule as the export
		/// request, each paired with its own Include flag.
		/// </summary>
		public System.DateTime StartDate;

		public bool IncludeStart;

		public System.DateTime EndDate;

		public bool IncludeEnd;

		/// <summary>
		/// Status, EventType and Direction are free strings; no enum constrains their values here.
		/// </summary>
		public string Status;

		public MailboxAddress Server;

		public string EventType;

		public string Direction;

		public AliasEntry2[] Attachments;
	}

	/// <summary>
	/// ConfigurationTypes is an array, so one request can name several configuration types at once.
	/// </summary>
	internal class GetServiceConfigurationRequest : ExchangeOperation
	{
		public MailboxAddress Mailbox;
		public ServiceConfigurationType[] ConfigurationTypes;
		public XmlPayload ConfigurationFilter;
	}
	
	internal class GetPasswordPolicyRequest : ExchangeOperation
	{
		public ReminderAction[] PolicyScopes;
	}

	/// <summary>
	/// Date-range fields follow the same pattern: DateTime.MinValue when unassigned, plus a bool
	/// that defaults to false.
	/// </summary>
	internal class GetRemindersRequest : ExchangeOperation
	{
		public System.DateTime StartDate;

		public bool IncludeStart;

		public System.DateTime EndDate;

		public bool IncludeEnd;

		/// <summary>
		/// MaxItems is 0 unless set.
		/// </summary>
		public int MaxItems;

		public bool IncludeCompleted;

		public GetRemindersTypeReminderType ReminderType;

		public bool IncludeRecurring;
	}

	internal class GetUserPhotoRequest : ExchangeOperation
	{
		public MailboxAddress User;
	}

	/// <summary>
	/// Field-less; the type alone identifies the request.
	/// </summary>
	internal class GetTeamMailboxesRequest : ExchangeOperation
	{
	}

	internal class GetTeamMailboxRequest : ExchangeOperation
	{
		public MailboxAddress Mailbox;
	}

	internal class SetTeamMailboxLifecycleRequest : ExchangeOperation
	{
		public MailboxAddress Mailbox;

		public string Comment;

		/// <summary>
		/// Unset, LifecycleState holds the first declared member of TeamMailboxLifecycleStateType.
		/// </summary>
		public TeamMailboxLifecycleStateType LifecycleState;
	}

	internal class GetUserConfigurationNamesRequest : ExchangeOperation
	{
		public UserConfiguration ConfigurationFolder;
	}

	/// <summary>
	/// ConfigurationName is typed NamedAddressList, shared with DeleteUserConfigurationRequest.
	/// </summary>
	internal class GetUserConfigurationRequest : ExchangeOperation
	{
		public NamedAddressList ConfigurationName;

		public UserConfigurationPropertyType Properties;
	}
	
	internal class DeleteUserConfigurationRequest : ExchangeOperation
	{
		public NamedAddressList ConfigurationName;
	}
	
	internal class CreateUserConfigurationRequest : ExchangeOperation
	{
		public UserConfiguration ConfigurationFolder;
	}

	internal class ShareFolderRequest : ExchangeOperation
	{
		public string FolderId;
		public SharingDataType SharingData;
		public bool IncludeSubfolders;
		public string RecipientAddress;
	}

	internal class GetSharingMetadataRequest : ExchangeOperation
	{
		public AliasEntry Folder;
	}

	internal class GetSharingInvitationRequest : ExchangeOperation
	{
		public AliasEntry Folder;
		public string Message;
		public string[] Recipients;
	}

	/// <summary>
	/// Abstract, so it is never created directly; it only passes the Organizer field to the four
	/// meeting requests below.
	/// </summary>
	internal abstract class MeetingRequestBase : ExchangeOperation
	{
		public MailboxAddress Organizer;
	}

	/// <summary>
	/// SendMeetingResponseRequest and SendMeetingUpdateRequest declare identical fields, so only
	/// the class type separates them.
	/// </summary>
	internal class SendMeetingResponseRequest : MeetingRequestBase
	{
		public DelegateUser[] Attendees;

		public DeliverMeetingRequestsType DeliveryMode;

		public bool SaveCopy;
	}

	/// <summary>
	/// CancelMeetingRequest and ForwardMeetingRequest both list occurrences; forwarding adds a
	/// SaveCopy flag.
	/// </summary>
	internal class CancelMeetingRequest : MeetingRequestBase
	{
		public DelegateUserId[] Occurrences;
	}

	internal class SendMeetingUpdateRequest : MeetingRequestBase
	{
		public DelegateUser[] Attendees;

		public DeliverMeetingRequestsType DeliveryMode;

		public bool SaveCopy;
	}

	internal class ForwardMeetingRequest : MeetingRequestBase
	{
		public DelegateUserId[] Occurrences;

		public bool SaveCopy;
	}

	/// <summary>
	/// Holds several ids at once, all converted to the single TargetFormat.
	/// </summary>
	internal class ConvertIdRequest : ExchangeOperation
	{
		public IdFormatBase[] Ids;

		public IdFormatType TargetFormat;
	}

	/// <summary>
	/// GetEventsRequest reuses the same SubscriptionRequest type as SubscribeRequest and adds a
	/// Watermark.
	/// </summary>
	internal class GetEventsRequest : ExchangeOperation
	{
		public AttendeeName SubscriptionRequest;
		public OofConfiguration Watermark;
	}

	internal class SubscribeRequest : ExchangeOperation
	{
		public AttendeeName SubscriptionRequest;
	}

	internal class SyncFolderHierarchyRequest : ExchangeOperation
	{
		public TimeZoneRules SyncState;

		public MeetingAttendee[] FolderShape;

		public FreeBusyQuery SyncScope;

		public SuggestionOptions Paging;
	}

	/// <summary>
	/// SyncState is a string here, unlike SyncFolderHierarchyRequest, which types it as
	/// TimeZoneRules.
	/// </summary>
	internal class SyncFolderItemsRequest : ExchangeOperation
	{
		public ItemDisplayOptions ItemParentFolder;
		public AddressList2 SyncFolderId;
		public string SyncState;
		public EmailAddress[] ItemShape;
		/// <summary>
		/// MaxChanges is 0 unless set.
		/// </summary>
		public int MaxChanges;
		public SyncFolderItemsScopeType SyncScope;
		public bool IgnoreExtendedProperties;
	}
	
	internal class GetRoutingInfoRequest : ExchangeOperation
	{
		public ShapeBundle Recipient;
		public AddressList2 FolderId;
		public string Scope;
	}

	/// <summary>
	/// MaxSize defaults to 0 when not assigned.
	/// </summary>
	internal class GetAttachmentsRequest : ExchangeOperation
	{
		public string[] AttachmentIds;
		public int MaxSize;
	}

	internal class GetDelegateRequest : ExchangeOperation
	{
		public string Mailbox;

		public string Delegate;
	}

	internal class GetMailboxSettingsRequest : ExchangeOperation
	{
		public string Mailbox;
	}
	
	internal class GetCustomDataRequest : ExchangeOperation
	{
		/// <summary>
		/// Typed object, so any value, including null, can be stored without conversion.
		/// </summary>
		public object Payload;
	}

	internal class ResolveRecipientsRequest : ExchangeOperation
	{
		public string[] Names;

		public MailboxAddress Recipient;
	}

	/// <summary>
	/// Both bools default to false: no details and no merging unless requested.
	/// </summary>
	internal class GetFreeBusyRequest : ExchangeOperation
	{
		public string[] MailboxAddresses;

		public bool IncludeDetails;

		public bool MergeOverlapping;
	}

	internal class GetOofSettingsRequest : ExchangeOperation
	{
		public MailboxAddress Mailbox;
	}

	internal class GetInboxRulesRequest : ExchangeOperation
	{
		public string Mailbox;

		public string RuleId;
	}

	internal class GetPhoneCallInfoRequest : ExchangeOperation
	{
		public string CallId;

		/// <summary>
		/// Timeout is an int with default 0; its unit is not defined in this class.
		/// </summary>
		public int Timeout;
	}

	/// <summary>
	/// Item data can travel as the ItemData string, the Content bytes, or both; the class does not
	/// choose between them.
	/// </summary>
	internal class UploadItemRequest : ExchangeOperation
	{
		public string FolderId;

		public string ItemData;

		public byte[] Content;
	}

	internal class GetGroupMembersRequest : ExchangeOperation
	{
		public string GroupAddress;

		public string[] Members;
	}

	internal class GetClientExtensionRequest : ExchangeOperation
	{
		public UserProfile Extension;
	}

	internal class SetClientExtensionRequest : ExchangeOperation
	{
		public UserProfile Extension;
	}

	internal class GetAttachmentContentRequest : ExchangeOperation
	{
		public EmailAddress Attachment;

		public string ContentType;
	}
	
	internal class GetMailTipsRequest : ExchangeOperation
	{
		public MailboxAddress Sender;

		public MailboxAddress[] Recipients;

		public MailTipTypes MailTipTypes;
	}

	internal class GetPersonaRequest : ExchangeOperation
	{
		public string PersonaId;
	}

	internal class ResolveNamesRequest : ExchangeOperation
	{
		public FolderIdentity[] ItemShape;

		public string UnresolvedName;

		public bool ReturnFullContactData;

		/// <summary>
		/// The only initializer in this file: a new instance starts at ActiveDirectoryContacts
		/// instead of the enum's first member.
		/// </summary>
		public ResolveNamesSearchScopeType SearchScope = ResolveNamesSearchScopeType.ActiveDirectoryContacts;

		public DefaultShapeNamesType ShapeNames;

		public bool ReturnResolutionCount;
	}

	internal class GetServiceOwnerRequest : ExchangeOperation
	{
		public TokenRequest[] Owners;
	}

	internal class FindCategoryRequest : ExchangeOperation
	{
		public BodyOptions Paging;

		public OccurrenceReference[] Categories;
	}

	internal class GetCategoryRequest : ExchangeOperation
	{
		public OccurrenceReference[] Categories;
	}

	internal class GetItemInfoRequest : ExchangeOperation
	{
		public EmailAddress ItemShape;

		public AttachmentBase[] ItemIds;
	}

	internal class GetRoleRequest : ExchangeOperation
	{
		public string[] RoleNames;

		public string Mailbox;
	}

	internal class GetAvailabilityRequest : ExchangeOperation
	{
		public string Mailbox;
	}
	
	internal class GetAppSubscriptionRequest : ExchangeOperation
	{
		public ContactAddressInfo Subscription;

		public GroupInfo Filter;
	}

	internal class GetMailboxPolicyRequest : ExchangeOperation
	{
		public EmailAddress PolicyShape;

		public MailboxAddress Mailbox;
	}

	/// <summary>
	/// StartFolder and EndFolder share the RestrictionHolder type.
	/// </summary>
	internal class FindInsightsRequest : ExchangeOperation
	{
		public ShapeSet Paging;
		public IndexRange Filter;
		public RestrictionHolder StartFolder;
		public RestrictionHolder EndFolder;
		public SortOrder[] SearchScope;
		public AddressList2 FolderId;
		public string Query;
	}

	internal class GetStatisticsRequest : ExchangeOperation
	{
		public ConversationAction[] Statistics;
	}

	/// <summary>
	/// Combines a folder, sort scope, traversal, filter and paging; each unset enum takes its
	/// type's first declared member.
	/// </summary>
	internal class FindConversationsRequest : ExchangeOperation
	{
		public RangeBase ParentFolder;
		public SortOrder[] SearchScope;
		public AddressList2 FolderId;
		public MailboxSearchLocationType SearchLocation;
		public bool IncludeHidden;
		public ConversationFlags Paging;
		
		public ShapeCollection ConversationShape;

		public ConversationQueryTraversalType Traversal;

		public bool IncludeArchive;

		public ViewFilterType Filter;

		public bool IncludeDuplicates;
	}

	/// <summary>
	/// Declares both ParentFolder and ItemParentFolder with different types; they are set
	/// independently.
	/// </summary>
	internal class FindItemsInFolderRequest : ExchangeOperation
	{
		public ItemDisplayOptions ParentFolder;

		public RangeBase ItemParentFolder;

		public GroupByBase ItemShape;

		public RestrictionHolder StartFolder;

		public SortOrder[] SearchScope;

		public FolderIdentity[] Items;

		public ConversationFlags Paging;

		public ItemQueryTraversalType Traversal;
	}

	/// <summary>
	/// ReturnNewIds defaults to false.
	/// </summary>
	internal class MoveItemsRequest : ExchangeOperation
	{
		public ItemIdentity[] ItemIds;

		public AddressList2 DestinationFolder;

		public bool ReturnNewIds;
	}

	internal class CopyItemsRequest : ExchangeOperation
	{
		public AddressList2 DestinationFolder;

		public ItemIdentity[] ItemIds;
	}

	/// <summary>
	/// Base for the hard and soft delete requests; SoftDelete is an ordinary field and is not set
	/// by either subclass.
	/// </summary>
	internal class DeleteItemsRequest : ExchangeOperation
	{
		public AddressList2 ParentFolder;
		public ItemIdentity[] ItemIds;
		public bool SuppressReadReceipts;
		public bool SoftDelete;
	}

	/// <summary>
	/// Adds no members; only its type differs from DeleteItemsRequest.
	/// </summary>
	internal class HardDeleteItemsRequest : DeleteItemsRequest
	{
	}

	/// <summary>
	/// Adds no members; SoftDelete stays false unless a caller sets it, even on this type.
	/// </summary>
	internal class SoftDeleteItemsRequest : DeleteItemsRequest
	{
	}

	/// <summary>
	/// Separate from DeleteItemsRequest, with calendar-specific fields for cancellations and
	/// affected occurrences.
	/// </summary>
	internal class DeleteCalendarItemsRequest : ExchangeOperation
	{
		public ItemIdentity[] ItemIds;

		public DisposalType DisposalType;

		public CalendarItemCreateOrDeleteOperationType SendCancellations;

		public bool SuppressReadReceipts;

		public AffectedTaskOccurrencesType AffectedOccurrences;

		public bool IncludeOccurrences;

		public bool SaveCopy;

		public bool ShowDialog;
	}

	/// <summary>
	/// UpdateItemsRequest (plural) and UpdateItemRequest (singular) share no base beyond
	/// ExchangeOperation and have different fields.
	/// </summary>
	internal class UpdateItemsRequest : ExchangeOperation
	{
		public EmailAddress ItemChanges;
		public GroupingBase[] ItemIds;
		public AttachmentBase[] ItemShape;
		public bool ConflictCheck;
		public bool SuppressReadReceipts;
	}

	internal class UpdateItemRequest : ExchangeOperation
	{
		public AddressList2 ParentFolder;

		public GroupingSpec[] ItemChanges;

		public ConflictResolutionType ConflictResolution;

		public MessageDispositionType MessageDisposition;

		public bool SuppressReadReceipts;

		public CalendarItemUpdateOperationType SendUpdates;

		public bool SaveCopy;

		public bool ShowDialog;

		public bool AutoResolve;
	}

	/// <summary>
	/// SendInvitations uses the same enum type as DeleteCalendarItemsRequest.SendCancellations.
	/// </summary>
	internal class CreateItemRequest : ExchangeOperation
	{
		public AddressList2 SavedItemFolder;

		public SettingOptions Items;

		public MessageDispositionType MessageDisposition;

		public bool SuppressReadReceipts;

		public CalendarItemCreateOrDeleteOperationType SendInvitations;

		public bool ShowDialog;
	}

	internal class GetEffectiveRightsRequest : ExchangeOperation
	{
		public ItemDisplayOptions ParentFolder;

		public ItemIdentity[] ItemIds;
	}

	internal class CreateFolderPathRequest : ExchangeOperation
	{
		public AddressList2 ParentFolder;

		public FolderPermissionBase[] FolderPath;
	}

	internal class GetFolderRequest : ExchangeOperation
	{
		public FilterSpec[] FolderIds;
	}

	/// <summary>
	/// A concrete base, not abstract, so it can also be created directly; its two subclasses add
	/// nothing.
	/// </summary>
	internal class EmptyFolderRequestBase : ExchangeOperation
	{
		public AddressList2 FolderId;
		public FolderIdentity[] Items;
	}

	internal class EmptyFolderRequest : EmptyFolderRequestBase
	{
	}

	internal class EmptyFolderAsyncRequest : EmptyFolderRequestBase
	{
	}

	/// <summary>
	/// RecursiveDelete defaults to false; DeleteFolderPathRequest has no such flag.
	/// </summary>
	internal class DeleteFolderRequest : ExchangeOperation
	{
		public FolderIdentity[] Folders;

		public DisposalType DisposalType;

		public bool RecursiveDelete;
	}

	internal class DeleteFolderPathRequest : ExchangeOperation
	{
		public FolderIdentity[] Folders;

		public DisposalType DisposalType;
	}
	
	internal class FindFolderRequest : ExchangeOperation
	{
		public ShapeBundle Paging;
		
		public RangeBase ParentFolder;

		public RestrictionHolder StartFolder;

		public FolderIdentity[] FolderShape;

		public FolderQueryTraversalType Traversal;
	}

	/// <summary>
	/// ItemIds uses FolderPermissionBase elements; take the types as declared.
	/// </summary>
	internal class MarkAsReadRequest : ExchangeOperation
	{
		public AddressList2 FolderId;

		public FolderPermissionBase[] ItemIds;
	}
	
	internal class GetUnreadCountRequest : ExchangeOperation
	{
		public EmailAddress[] Folders;
	}

	internal class GetFolderPermissionsRequest : ExchangeOperation
	{
		public CreateActionRequest[] Permissions;
	}

	internal class FindFolderPathRequest : ExchangeOperation
	{
		public ShapeBundle Paging;

		public FolderIdentity[] FolderShape;
	}

    /// <summary>
    /// The five Error* classes each wrap one value and, unlike the requests, do not derive from
    /// ExchangeOperation.
    /// </summary>
    internal class ErrorDetail
    {
        public string Message;
    }

    internal class ErrorCode
    {
        public string Code;
    }

    internal class ErrorSource
    {
        public string Source;
    }

    internal class ErrorContext
    {
        public string Context;
    }

    /// <summary>
    /// Data is typed object, so it can carry a value of any type or null.
    /// </summary>
    internal class ErrorPayload
    {
        public object Data;
    }
}
