// EWS data types that the readers and writers of 005 name but no file declares: the fields
// are the ones they read and write, typed as they use them.
using System;
using System.Collections.Generic;

namespace AlsaVia.Exchange
{
	internal class AddressList2
	{
		public FolderIdentity Addresses;
	}
	internal class ContainsValue
	{
		public string Value;
	}
	internal class RestrictionHolder
	{
		public FilterBase Filter;
	}
	internal class FolderPermissionBase
	{
		public AliasEntry Delegate;
		public DistinguishedFolderIdNameType DistinguishedFolder;
		public ChangeRecord EndChange;
		public RuleCondition[] Flags;
		public ManagedFolderInfo Folder;
		public string Id;
		public bool IsDistinguishedSet;
		public bool IsMaximumSet;
		public bool IsMinimumSet;
		public int Maximum;
		public int Minimum;
		public string Name;
		public AliasEntry Owner;
		public FolderPermissionData Range;
		public ChangeRecord StartChange;
	}
	internal class UserConfiguration
	{
		public byte[] BinaryData;
		public DictionaryEntry[] Dictionary;
		public NamedAddressList Identity;
		public EmailAddress ItemId;
		public byte[] XmlData;
	}
	internal class NamedAddressList : AddressList2
	{
		public string Name;
	}
	internal class InboxRule
	{
		public RuleConditions Actions;
		public RuleConditions Conditions;
		public RuleExceptions Exceptions;
		public string Id;
		public bool IsActionsSet;
		public bool IsConditionsSet;
		public bool IsEnabled;
		public bool IsExceptionsSet;
		public bool IsStopProcessing;
		public string Name;
		public int Priority;
	}
	internal class FlagRecord
	{
		public System.DateTime CompleteTime;
		public System.DateTime DueTime;
		public FlagStatusType FlagStatus;
		public bool IsCompleteSet;
		public bool IsDueSet;
		public bool IsStartSet;
		public System.DateTime StartTime;
	}
	internal class DelegateUserId
	{
		public string DisplayName;
		public DistinguishedUserType DistinguishedUser;
		public bool IsDistinguishedSet;
		public string PrimarySmtpAddress;
		public string SecurityIdentifier;
		public string SidValue;
	}
	internal class DelegateUser
	{
		public bool IsCopyOnMeeting;
		public bool IsDelegate;
		public bool IsViewPrivate;
		public DelegatePermissions Permissions;
		public bool ReceivesCopies;
		public DelegateUserId UserId;
	}
	internal class ChangeRecord
	{
		public bool IsChanged;
		public string Value;
	}
	internal class AliasEntry2
	{
		public string Address;
		public string Alias;
	}
	internal class SearchProgress
	{
		public bool IsComplete;
		public string State;
	}
	internal class SearchMailboxResult
	{
		public string Address;
		public SearchLocation[] Locations;
	}
	internal class RightsManagementData
	{
		public string ContentExpiryDate;
		public string ContentOwner;
		public int DecryptionStatus;
		public bool EditAllowed;
		public bool ExportAllowed;
		public bool ExtractAllowed;
		public bool ForwardAllowed;
		public bool IsDecryptionStatusSet;
		public bool IsEditAllowedSet;
		public bool IsExportAllowedSet;
		public bool IsExtractAllowedSet;
		public bool IsForwardAllowedSet;
		public bool IsModifyRecipientsAllowedSet;
		public bool IsOwner;
		public bool IsOwnerSet;
		public bool IsPrintAllowedSet;
		public bool IsProgrammaticAccessAllowedSet;
		public bool IsReplyAllAllowedSet;
		public bool IsReplyAllowedSet;
		public bool ModifyRecipientsAllowed;
		public bool PrintAllowed;
		public bool ProgrammaticAccessAllowed;
		public bool ReplyAllAllowed;
		public bool ReplyAllowed;
		public string TemplateDescription;
		public string TemplateId;
		public string TemplateName;
		public bool IsOutgoingDecryptionStatusSet;
		public bool OutgoingEditAllowed;
		public bool IsOutgoingModifyRecipientsAllowedSet;
		public bool OutgoingExtractAllowed;
		public bool IsOutgoingExtractAllowedSet;
		public bool OutgoingPrintAllowed;
		public bool IsOutgoingPrintAllowedSet;
		public bool OutgoingExportAllowed;
		public bool IsOutgoingExportAllowedSet;
		public bool OutgoingProgrammaticAccessAllowed;
		public bool IsOutgoingProgrammaticAccessAllowedSet;
		public bool OutgoingIsOwner;
		public bool IsOutgoingEditAllowedSet;
		public bool IsOutgoingOwnerSet;
		public bool OutgoingReplyAllowed;
		public bool IsOutgoingReplyAllowedSet;
		public bool OutgoingReplyAllAllowed;
		public bool IsOutgoingReplyAllAllowedSet;
		public bool OutgoingForwardAllowed;
		public bool IsOutgoingForwardAllowedSet;
		public bool OutgoingModifyRecipientsAllowed;
		public int OutgoingDecryptionStatus;
		public string OutgoingTemplateId;
		public string OutgoingTemplateName;
		public string OutgoingTemplateDescription;
		public string OutgoingContentOwner;
		public string OutgoingContentExpiryDate;
	}
	internal class NameValuePair
	{
		public string Name;
		public string Value;
	}
	internal class FolderPermissionData
	{
		public bool CanCreateAssociated;
		public bool CanCreateContents;
		public bool CanCreateHierarchy;
		public bool CanDelete;
		public bool CanModify;
		public bool CanRead;
		public bool CanViewPrivateItems;
		public bool CreateAssociated;
		public bool CreateContent;
		public bool CreateHierarchy;
		public bool Delete;
		public bool HasViewPrivateItems;
		public bool Modify;
		public bool Read;
		public bool ViewPrivateItems;
		public bool ViewPrivateItemsSpecified;
	}
	internal class ContactDataSet
	{
		public BusinessEntry[] BusinessDetails;
		public EmailEntry[] EmailAddresses;
		public ImEntry[] ImAddresses;
		public NameEntry[] NameParts;
		public PhoneEntry[] PhoneNumbers;
		public AddressEntry[] PhysicalAddresses;
		public WebSiteEntry[] WebSites;
	}
	internal class WebSiteEntry : ContactEntryBase
	{
		public string Url;
	}
	internal class UserConfigurationResponse : ResponseBase
	{
		public UserConfiguration Configuration;
	}
	internal class UpdateResponse : ResponseBase { }
	internal class UpdateDelegateResponse : DelegateResponseBase { }
	internal class TimeSpanRecord
	{
		public System.DateTime EndTime;
		public bool IsEndSet;
		public bool IsStartSet;
		public System.DateTime StartTime;
	}
	internal class TentativelyAcceptItemData : ModifiedOccurrence { }
	internal class TaskRecord : ItemBase
	{
		public string Billing;
		public string Body5;
		public string[] Categories3;
		public System.DateTime CompleteTime;
		public TaskDelegateStateType DelegateState;
		public System.DateTime DueTime;
		public int Importance3;
		public bool IsBillingSet;
		public bool IsComplete;
		public bool IsCompleteSet;
		public bool IsDelegateStateSet;
		public bool IsDueSet;
		public bool IsImportanceSet;
		public bool IsMileageSet;
		public bool IsPercentCompleteSet;
		public bool IsPercentSet;
		public bool IsPrioritySet;
		public bool IsRecurring;
		public bool IsReminderSet;
		public bool IsReminderTimeSet;
		public bool IsSequenceSet;
		public bool IsStartSet;
		public bool IsStatusSet;
		public bool IsTotalWorkSet;
		public string Mileage;
		public string Owner;
		public string[] Owners;
		public double PercentComplete;
		public int Priority;
		public RecurrenceInfo2 Recurrence4;
		public System.DateTime ReminderTime;
		public int Sequence;
		public System.DateTime StartTime;
		public TaskStatusType Status;
		public string Subject6;
		public int TotalWork;
	}
	internal class SuppressReadReceiptData : ContactItem { }
	internal class StringList2
	{
		public string[] Items;
	}
	internal class StringCollection
	{
		public string[] Items;
	}
	internal class StatisticEntry
	{
		public long Count;
		public string Name;
		public string Type;
		public string Value;
	}
	internal class SourceInfo
	{
		public int Count;
		public string Name;
		public long Size;
	}
	internal class SearchValue
	{
		public string Key;
		public string Value;
	}
	internal class SearchResult
	{
		public IndexError[] Errors;
		public long IndexedItems;
		public SearchItem[] Items;
		public SearchMailboxResult[] Mailboxes;
		public int PageCount;
		public RangeEntry[] Ranges;
		public long Size;
		public SourceInfo[] Sources;
		public StatisticEntry[] Statistics;
		public SearchResultType Status;
		public long TotalItems;
	}
	internal class SearchResponse : ResponseBase
	{
		public SearchResult Result;
	}
	internal class SearchPreviewStatusResponse : ResponseBase
	{
		public SearchPreviewStatus Status;
	}
	internal class SearchPreviewStatus
	{
		public SearchProgress Progress;
		public SourceInfo Source;
	}
	internal class SearchPreviewResponse : ResponseBase
	{
		public IndexError[] Errors;
		public MailboxFolderEntry[] Folders;
	}
	internal class SearchLocation
	{
		public MailboxSearchLocationType LocationType;
		public string Name;
		public SearchValue[] Values;
	}
	internal class SearchItem
	{
		public string[] Attachments;
		public string Bcc;
		public string[] Categories;
		public string Cc;
		public System.DateTime CreatedTime;
		public RuleConditionList Flag;
		public bool HasAttachments;
		public string Importance;
		public ImportanceChoicesType ImportanceChoice;
		public bool IsCreatedSet;
		public bool IsDraft;
		public bool IsFlagged;
		public bool IsImportanceChoiceSet;
		public bool IsRead;
		public bool IsReceivedSet;
		public bool IsSentSet;
		public bool IsSizeSet;
		public EmailAddress ItemId;
		public string[] Keywords;
		public FolderInfo2 ParentFolder;
		public EmailAddress ParentId;
		public string Preview;
		public System.DateTime ReceivedTime;
		public string Sender;
		public System.DateTime SentTime;
		public long Size;
		public string Subject;
		public string To;
	}
	internal class SearchFolderQuery : SearchFolderBase
	{
		public SearchFolderCriteria Query;
	}
	internal class SearchFolderCriteria
	{
		public bool IsTraversalSet;
		public RestrictionHolder Restriction;
		public FolderIdentity[] Scopes;
		public SearchFolderTraversalType Traversal;
	}
	internal class SearchFolderBase : FolderPermissionBase
	{
		public int Depth;
		public bool IsDepthSet;
		public PermissionSet Permissions;
	}
	internal class SearchFolder : SearchFolderBase { }
	internal class RuleTarget
	{
		public string Address;
	}
	internal class RuleSet2
	{
		public RuleError[] Errors;
		public int Index;
	}
	internal class RuleResponse : ResponseBase
	{
		public RuleSet2[] Rules;
	}
	internal class RuleListResponse : ResponseBase
	{
		public bool IsComplete;
		public bool IsTruncated;
		public InboxRule[] Rules;
	}
	internal class RuleExceptions
	{
		public MailboxAddress[] Bcc;
		public MailboxAddress[] Cc;
		public AddressList2 FromAddresses;
		public ImportanceChoicesType Importance;
		public bool IsExcludeSet;
		public bool IsFromSet;
		public bool IsHasAttachmentsSet;
		public bool IsImportanceSet;
		public bool IsIncludeSet;
		public bool IsMeSet;
		public bool IsSensitivitySet;
		public bool IsSentToSet;
		public bool IsSubjectSet;
		public EmailAddress ItemId;
		public MailboxAddress[] Recipients;
		public MailboxAddress[] Senders;
		public AddressList2 SentTo;
		public string[] Words;
	}
	internal class RuleError
	{
		public RuleValidationErrorCodeType ErrorCode;
		public RuleFieldURIType FieldUri;
		public string Message;
		public string Value;
	}
	internal class RuleConditions
	{
		public string[] Categories;
		public string[] ContainsBodyStrings;
		public string[] ContainsHeaderStrings;
		public string[] ContainsRecipientStrings;
		public string[] ContainsSenderStrings;
		public string[] ContainsSubjectOrBodyStrings;
		public string[] ContainsSubjectStrings;
		public FlaggedForActionType FlaggedForAction;
		public bool FlaggedForActionSpecified;
		public MailboxAddress[] FromAddresses;
		public string[] FromConnectedAccounts;
		public bool HasAttachments;
		public bool HasAttachmentsSpecified;
		public ImportanceChoicesType Importance;
		public bool ImportanceSpecified;
		public bool IsApprovalRequest;
		public bool IsApprovalRequestSpecified;
		public bool IsAutomaticForward;
		public bool IsAutomaticForwardSpecified;
		public bool IsAutomaticReply;
		public bool IsAutomaticReplySpecified;
		public bool IsEncrypted;
		public bool IsEncryptedSpecified;
		public bool IsMeetingRequest;
		public bool IsMeetingRequestSpecified;
		public bool IsMeetingResponse;
		public bool IsMeetingResponseSpecified;
		public bool IsNDR;
		public bool IsNDRSpecified;
		public bool IsPermissionControlled;
		public bool IsPermissionControlledSpecified;
		public bool IsReadReceipt;
		public bool IsReadReceiptSpecified;
		public bool IsSigned;
		public bool IsSignedSpecified;
		public bool IsVoicemail;
		public bool IsVoicemailSpecified;
		public string[] ItemClasses;
		public string[] MessageClassifications;
		public bool NotSentToMe;
		public bool NotSentToMeSpecified;
		public SensitivityChoicesType Sensitivity;
		public bool SensitivitySpecified;
		public bool SentCcMe;
		public bool SentCcMeSpecified;
		public bool SentOnlyToMe;
		public bool SentOnlyToMeSpecified;
		public MailboxAddress[] SentToAddresses;
		public bool SentToMe;
		public bool SentToMeSpecified;
		public bool SentToOrCcMe;
		public bool SentToOrCcMeSpecified;
		public TimeSpanRecord WithinDateRange;
		public IntRangeRecord WithinSizeRange;
	}
	internal class RuleConditionList2
	{
		public ItemsChoiceType3[] ValueKinds;
		public object[] Values;
	}
	internal class RuleCondition2
	{
		public object Value;
		public ItemChoiceType ValueKind;
	}
	internal class RuleAction
	{
		public ProtectionRuleActionKindType Kind;
		public RuleTarget[] Targets;
	}
	internal class RoomResponse : ResponseBase
	{
		public MailboxAddress[] Rooms;
	}
	internal class RoomListResponse : ResponseBase
	{
		public RoomList[] RoomLists;
	}
	internal class RoomListBase
	{
		public MailboxAddress Mailbox;
	}
	internal class RoomList : RoomListBase { }
	internal class ResponseBase2 : OccurrenceBase { }
	internal class ResolutionResponse : ResponseBase
	{
		public InvalidRecipient2[] InvalidRecipients;
		public Resolution[] Resolutions;
	}
	internal class Resolution { }
	internal class ReplyToItemData : FolderBase { }
	internal class ReplyAllToItemData : FolderBase { }
	internal class RemoveItemData : OccurrenceBase { }
	internal class RemoveDelegateResponse : DelegateResponseBase { }
	internal class ReminderResponse : ResponseBase
	{
		public ReminderEntry[] Reminders;
	}
	internal class ReminderEntry
	{
		public System.DateTime EndTime;
		public EmailAddress FolderId;
		public ReminderGroupType Group;
		public bool IsDismissed;
		public EmailAddress ItemId;
		public string Location;
		public System.DateTime ReminderTime;
		public System.DateTime StartTime;
		public string Subject;
		public string Text;
	}
	internal class RecurrenceInfo2
	{
		public RecurrencePattern Pattern;
		public RecurrenceRange Range;
	}
	internal class RecipientResponse : ResponseBase
	{
		public AliasEntry Recipient;
	}
	internal class RecipientListResponse : ResponseBase
	{
		public AliasEntry2[] Aliases;
		public string[] Errors;
		public RecipientGroup Group;
		public AliasList[] Lists;
	}
	internal class RecipientGroup
	{
		public AliasEntry2[] Aliases;
		public System.DateTime CreatedTime;
		public string DisplayName;
		public RecipientEntry[] Entries;
		public bool IsCreatedSet;
		public MailboxAddress Manager;
		public MailboxAddress[] Members;
		public MailboxAddress Owner;
	}
	internal class RecipientEntry
	{
		public string Alias;
		public AliasEntry2[] Aliases;
		public System.DateTime CreatedTime;
		public string Department;
		public string DisplayName;
		public string[] Emails;
		public bool IsHidden;
		public bool IsMembersSet;
		public bool IsModerated;
		public bool IsOwnersSet;
		public string Language;
		public MailboxAddress Mailbox;
		public string Notes;
		public string Title;
	}
	internal class RecipientAliasResponse : ResponseBase
	{
		public AliasEntry2[] Aliases;
		public string Cursor;
		public RecipientAliasEntry[] Entries;
		public string[] Errors;
		public AliasList[] Lists;
	}
	internal class RecipientAliasEntry
	{
		public string Address;
		public string Alias;
		public AliasEntry2[] Aliases;
		public System.DateTime CreatedTime;
		public string Description;
		public MailboxAddress Mailbox;
		public MailboxAddress[] Members;
		public string Name;
		public MailboxAddress Owner;
	}
	internal class RangeEntry
	{
		public long Maximum;
		public long Minimum;
		public string Name;
		public string Value;
	}
	internal class ProtectionStatusList : ResponseBase
	{
		public ProtectionResponse[] Responses;
	}
	internal class ProtectionStatus : ProtectionBase
	{
		public bool IsEnabled;
		public bool IsStateSet;
		public string State;
	}
	internal class ProtectionSettings : ProtectionBase
	{
		public ExclusionEntry[] Exclusions;
		public bool IsEnabled;
		public bool IsExcludeSet;
		public bool IsThresholdSet;
		public int Maximum;
		public int Minimum;
		public int Threshold;
		public int Timeout;
	}
	internal class ProtectionRules2 : ProtectionBase
	{
		public int Count;
		public ExclusionEntry[] Exclusions;
		public ProtectionRule[] Rules;
	}
	internal class ProtectionRule
	{
		public RuleAction Action;
		public RuleCondition2 Condition;
		public bool IsEnabled;
		public string Name;
		public int Priority;
	}
	internal class ProtectionResponse : ResponseBase
	{
		public ProtectionPayload Payload;
		public ProtectionRules2 Rules;
		public ProtectionSettings Settings;
		public ProtectionStatus Status;
	}
	internal class ProtectionPayload { }
	internal class ProtectionBase { }
	internal class PostReplyItemData : ExtendedItemData
	{
		public TextContent Folder;
	}
	internal class PhoneEntry : ContactEntryBase
	{
		public KeyValueEntry[] Entries;
		public string Number;
	}
	internal class PermissionSet
	{
		public string[] Names;
		public PermissionEntry[] Permissions;
	}
	internal class PermissionFolder : FolderPermissionBase
	{
		public bool IsReadAccessSet;
		public PermissionSet Levels;
		public PermissionReadAccessType ReadAccess;
	}
	internal class PermissionEntry : PermissionBase
	{
		public bool IsCanCreateItemsSet;
		public bool IsCanCreateSubFoldersSet;
		public bool IsDeleteItemsSet;
		public bool IsEditItemsSet;
		public bool IsFolderContactSet;
		public bool IsFolderOwnerSet;
		public bool IsFolderVisibleSet;
		public bool IsReadAccessSet;
		public PermissionLevelType Level;
		public PermissionReadAccessType ReadAccess;
	}
	internal class NameEntry : ContactEntryBase
	{
		public string GivenName;
		public string MiddleName;
		public string Surname;
	}
	internal class MemberEntry
	{
		public bool IsStatusSet;
		public MailboxAddress Mailbox;
		public string Role;
		public MemberStatusType Status;
	}
	internal class ManagedFolderInfo
	{
		public bool CanDelete;
		public bool CanRenameOrMove;
		public string Comment;
		public int FolderSize;
		public bool HasQuota;
		public string HomePage;
		public bool IsCanDeleteSet;
		public bool IsCanRenameOrMoveSet;
		public bool IsFolderSizeSet;
		public bool IsHasQuotaSet;
		public bool IsManagedFoldersRoot;
		public bool IsManagedFoldersRootSet;
		public bool IsMustDisplayCommentSet;
		public bool IsStorageQuotaSet;
		public string ManagedFolderId;
		public bool MustDisplayComment;
		public int StorageQuota;
	}
	internal class MailboxSearchResponse2 : ResponseBase
	{
		public MailboxSearchEntry[] Mailboxes;
	}
	internal class MailboxSearchEntry
	{
		public string Address;
		public string DisplayName;
		public string Error;
		public MailboxFolderEntry[] Folders;
		public string Message;
		public string Status;
	}
	internal class MailboxFolderEntry
	{
		public string Id;
		public bool IsHidden;
		public bool IsIncluded;
		public string Name;
		public string ParentId;
		public string Path;
		public string Type;
	}
	internal class KeyValueEntry
	{
		public string Key;
		public string Value;
	}
	internal class ItemsResponse : ResponseBase
	{
		public string Cursor;
		public bool IsComplete;
		public bool IsTruncated;
		public ItemChoiceList Items;
	}
	internal class ItemSource
	{
		public ItemBase Item;
	}
	internal class ItemReferenceState
	{
		public bool IsPresent;
		public EmailAddress ItemId;
	}
	internal class ItemReference2
	{
		public EmailAddress ItemId;
	}
	internal class ItemIndexResult
	{
		public IndexError[] Errors;
		public IndexedItem[] Items;
	}
	internal class ItemIndexResponse : ResponseBase
	{
		public ItemIndexResult IndexResult;
	}
	internal class ItemIdResponse : ResponseBase
	{
		public EmailAddress[] ItemIds;
	}
	internal class ItemChoiceList
	{
		public ItemsChoiceType2[] ChoiceTypes;
		public object[] Values;
	}
	internal class ItemBase2 : OccurrenceBase { }
	internal class InvalidRecipient2
	{
		public string Address;
		public string Message;
		public InvalidRecipientResponseCodeType ResponseCode;
	}
	internal class IntRangeRecord
	{
		public bool IsMaximumSet;
		public bool IsMinimumSet;
		public int Maximum;
		public int Minimum;
	}
	internal class IndexedItem
	{
		public ItemIndexErrorType ErrorType;
		public System.DateTime IndexedTime;
		public bool IsIndexed;
		public bool IsIndexedTimeSet;
		public bool IsSearchable;
		public EmailAddress ItemId;
		public string Message;
		public string Name;
		public string Path;
		public int Size;
	}
	internal class IndexError
	{
		public string Code;
		public int Count;
		public string Description;
		public bool IsFatal;
	}
	internal class ImEntry : ContactEntryBase
	{
		public string Handle;
	}
	internal class IdFormatEntry : IdFormatBase
	{
		public string Id;
		public bool IsConverted;
		public bool IsEncoded;
		public string Mailbox;
	}
	internal class IdEntry : IdFormatBase
	{
		public string Id;
	}
	internal class HoldStatusResponse : ResponseBase
	{
		public HoldInfo HoldInfo;
	}
	internal class HoldResponse : ResponseBase
	{
		public HoldInfo HoldInfo;
	}
	internal class HoldMailbox
	{
		public string Address;
		public string Message;
		public HoldStatusType Status;
	}
	internal class HoldInfo
	{
		public string Id;
		public HoldMailbox[] Mailboxes;
		public string Name;
	}
	internal class ForwardItemData : FolderBase { }
	internal class FolderPermissionHolder
	{
		public FolderPermissionBase Permissions;
	}
	internal class FolderInfo2
	{
		public string Name;
		public string Path;
	}
	internal class FolderIdResponse : ResponseBase
	{
		public IdFormatBase FolderId;
	}
	internal class FolderBase : ItemBase2
	{
		public TextContent Folder;
	}
	internal class ExtendedItemData : OccurrenceBase { }
	internal class ExpiringDeferredItemState : ContactGroupItem
	{
		public System.DateTime EndTime;
		public System.DateTime ExpiryTime;
		public bool IsEndSet;
		public bool IsExpirySet;
		public bool IsReceivedSet;
		public bool IsStartSet;
		public string Location4;
		public RoomInfo Organizer3;
		public System.DateTime ReceivedTime;
		public RecurrenceInfo Recipient;
		public System.DateTime StartTime;
		public string Subject3;
	}
	internal class ExpandResponse : ResponseBase
	{
		public ExpandEntry[] Entries;
	}
	internal class ExpandEntry
	{
		public string Name;
		public string Path;
		public long Size;
	}
	internal class ExistsValue
	{
		public string Value;
	}
	internal class ExclusionEntry
	{
		public bool IsExcluded;
		public bool IsSet;
		public string Name;
	}
	internal class EmptyResponse : ResponseBase { }
	internal class EmailEntry : ContactEntryBase
	{
		public string Address;
	}
	internal class DictionaryValue
	{
		public UserConfigurationDictionaryObjectTypesType ValueType;
		public string[] Values;
	}
	internal class DictionaryEntry
	{
		public DictionaryValue Key;
		public DictionaryValue Value;
	}
	internal class DepartmentEntry
	{
		public string Code;
		public string Manager;
		public string Name;
	}
	internal class DeleteResponse : ResponseBase { }
	internal class DelegateUserEntry : ResponseBase
	{
		public DelegateUser DelegateUser;
	}
	internal class DelegatePermissions
	{
		public DelegateFolderPermissionLevelType CalendarLevel;
		public DelegateFolderPermissionLevelType ContactsLevel;
		public DelegateFolderPermissionLevelType InboxLevel;
		public bool IsCalendarSet;
		public bool IsContactsSet;
		public bool IsInboxSet;
		public bool IsJournalSet;
		public bool IsNotesSet;
		public bool IsTasksSet;
		public DelegateFolderPermissionLevelType JournalLevel;
		public DelegateFolderPermissionLevelType NotesLevel;
		public DelegateFolderPermissionLevelType TasksLevel;
	}
	internal class DelegateMeetingResponse : DelegateResponseBase
	{
		public DeliverMeetingRequestsType DeliverMeetingRequests;
		public bool IsDeliverSet;
	}
	internal class DeferredItemState : ContactGroupItem
	{
		public System.DateTime EndTime;
		public bool IsEndSet;
		public bool IsStartSet;
		public string Location3;
		public RoomInfo Organizer2;
		public RecurrenceInfo Recipient;
		public System.DateTime StartTime;
		public string Subject2;
	}
	internal class DeclineItemData : ModifiedOccurrence { }
	internal class ContactRecord : ItemBase
	{
		public string DisplayName;
		public string FileAs;
		public bool IsSourceSet;
		public MemberEntry[] Members;
		public ContactSourceType Source3;
	}
	internal class ContactItemData : OccurrenceBase { }
	internal class ContactItem : OccurrenceBase { }
	internal class ContactEntryBase
	{
		public EmailPositionType[] Positions;
	}
	internal class ChoiceResponse : ResponseBase
	{
		public ChoiceList Choices;
		public string Cursor;
		public bool IsComplete;
		public bool IsTruncated;
	}
	internal class ChoiceList
	{
		public ItemsChoiceType1[] ChoiceTypes;
		public object[] Values;
	}
	internal class ChangeKeyEntry : IdEntry
	{
		public string ChangeKey;
	}
	internal class CancelCalendarItemData : FolderBase { }
	internal class CalendarPermissionSet
	{
		public string[] Names;
		public CalendarPermissionEntry[] Permissions;
	}
	internal class CalendarPermissionEntry : PermissionEntry
	{
		public new CalendarPermissionLevelType Level;
		public new CalendarPermissionReadAccessType ReadAccess;
	}
	internal class CalendarPermission : FolderPermissionBase
	{
		public bool IsReadAccessSet;
		public CalendarPermissionSet Levels;
		public CalendarPermissionReadAccessType ReadAccess;
	}
	internal class CalendarEventRecord : ContactGroupItem
	{
		public TimePoint Body2;
		public string Categories2;
		public string ChangeKey;
		public System.DateTime CompletedTime;
		public string ConferenceUrl;
		public System.DateTime CreatedTime;
		public int Duration;
		public TimezoneDefinition EndRecurrence;
		public System.DateTime EndTime;
		public int Importance2;
		public bool IsAllDay;
		public bool IsCancelled2;
		public bool IsCompletedSet;
		public bool IsConflicting;
		public bool IsCreatedSet;
		public bool IsCreatedTimeSet;
		public bool IsDelegated2;
		public bool IsDurationSet;
		public bool IsEndDateSet;
		public bool IsEndSet;
		public bool IsForward;
		public bool IsImportanceSet;
		public bool IsInstanceSet;
		public bool IsItemTypeSet;
		public bool IsLastModifiedSet;
		public bool IsLegacyFreeBusySet;
		public bool IsMeeting2;
		public bool IsMeetingRequestTypeSet;
		public bool IsNewTimeAllowed;
		public bool IsOccurrencesSet;
		public bool IsOrganizerSet;
		public bool IsOriginalStartSet;
		public bool IsPrioritySet;
		public bool IsRecurring2;
		public bool IsRecurringSet;
		public bool IsReplyFreeBusySet;
		public bool IsResponseRequested2;
		public bool IsResponseTypeSet;
		public bool IsSequenceSet;
		public bool IsStartSet;
		public CalendarItemTypeType ItemType;
		public string JoinUrl;
		public System.DateTime LastModified;
		public LegacyFreeBusyType LegacyFreeBusy;
		public string Location5;
		public MeetingRequestTypeType MeetingRequestType;
		public string Notes;
		public int Occurrences2;
		public Attendee[] OptionalAttendees2;
		public SettingOptions Organizer4;
		public System.DateTime OriginalStartTime;
		public RoomInfo Owner2;
		public int Priority;
		public RecurrenceInfo Recipient;
		public OccurrenceInfo Recurrence2;
		public OccurrenceInfo RecurrenceException;
		public OccurrenceInfo[] RecurrenceExceptions;
		public DeletedOccurrenceInfo[] Reminders;
		public LegacyFreeBusyType ReplyFreeBusy;
		public Attendee[] RequiredAttendees2;
		public Attendee[] Resources;
		public ResponseTypeType ResponseType2;
		public AutoReplySettings Rights;
		public SettingOptions Sender3;
		public int Sequence;
		public TimezoneDefinition StartRecurrence;
		public System.DateTime StartTime;
		public string Subject4;
		public MeetingInfo TimeZone;
		public string Uid;
	}
	internal class BusinessEntry : ContactEntryBase
	{
		public string CompanyName;
		public DepartmentEntry[] Departments;
		public string[] Faxes;
		public string JobTitle;
		public string Office;
		public string[] Pagers;
		public string[] Phones;
	}
	internal class BinaryAttachmentRecord : ItemBase
	{
		public TimePoint Body4;
		public byte[] Content;
		public string ContentId;
		public string ContentType;
		public bool IsInline;
		public bool IsInlineSet;
		public bool IsLastModifiedSet;
		public System.DateTime LastModified;
		public string Name;
		public TimePoint Preview3;
	}
	internal class AutoReplySettings
	{
		public System.DateTime EndTime;
		public bool IsEndSet;
		public bool IsExternalEnabled;
		public bool IsExternalSet;
		public bool IsScheduleEnabled;
		public bool IsScheduleSet;
		public bool IsSendReplyEnabled;
		public bool IsSendReplySet;
		public bool IsStartSet;
		public string Message;
		public System.DateTime StartTime;
	}
	internal class AliasList
	{
		public AliasEntry2[] Aliases;
	}
	internal class AddressEntry : ContactEntryBase
	{
		public string City;
		public System.DateTime EndTime;
		public KeyValueEntry[] Entries;
		public bool IsEndSet;
		public bool IsStartSet;
		public string PostalCode;
		public System.DateTime StartTime;
		public string Street;
	}
	internal class AddDelegateResponse : DelegateResponseBase { }
	internal class AcceptSharingInvitationData : ContactItem { }
	internal class IdFormatBase
	{
		public IdFormatType Format;
	}
	internal class DelegateResponseBase : ResponseBase
	{
		public DelegateUserEntry[] Delegates;
	}
	internal class PermissionBase
	{
		public bool CanCreateItems;
		public bool CanCreateItemsSpecified;
		public bool CanCreateSubFolders;
		public bool CanCreateSubFoldersSpecified;
		public PermissionActionType DeleteItems;
		public bool DeleteItemsSpecified;
		public PermissionActionType EditItems;
		public bool EditItemsSpecified;
		public bool IsFolderContact;
		public bool IsFolderContactSpecified;
		public bool IsFolderOwner;
		public bool IsFolderOwnerSpecified;
		public bool IsFolderVisible;
		public bool IsFolderVisibleSpecified;
		public DelegateUserId UserId;
	}
	internal class FilterBase { }
	internal class ContainsFilter : FilterBase
	{
		public ContainmentComparisonType Comparison;
		public ContainsValue Constant;
		public bool IsComparisonSet;
		public bool IsModeSet;
		public ContainmentModeType Mode;
		public PropertyPath Property;
	}
	internal class AndFilter : CompositeFilter { }
	internal class NotFilter : FilterBase
	{
		public FilterBase Filter;
	}
	internal class ExistsFilter : FilterBase
	{
		public ExistsValue Constant;
		public PropertyPath Property;
	}
	internal class CompositeFilter : FilterBase
	{
		public FilterBase[] Filters;
	}
}
