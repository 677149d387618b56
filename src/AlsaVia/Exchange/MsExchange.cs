/*
 * Plain data holders for a mail service's responses, items, folders, rules, calendar entries and
 * contacts, built only from public fields with no methods or constructors. A reply is reached
 * through ResponseEnvelope, whose Response field is typed as ResponseBase and may hold any derived
 * response class, so readers test or cast to the concrete type to reach its payload. Payloads nest
 * by reference: items carry attachments that may wrap further items, calendar occurrences are
 * items themselves, and rule folders gather many lists. Nothing here validates or initializes
 * anything, so every reference and array starts null and every number, flag and date starts at its
 * default.
 */
namespace AlsaVia.Exchange {

    /// <summary>
    /// Carries no fields; within this namespace its only subclass is ExtensibleElement.
    /// </summary>
    internal class ExchangeObjectBase {
    }

    /// <summary>
    /// Keeps an element's attributes as System.Xml.XmlAttribute objects next to its text in Value;
    /// neither is parsed into typed fields, so readers inspect the attributes themselves.
    /// </summary>
    internal class ExtensibleElement : ExchangeObjectBase {

        public System.Xml.XmlAttribute[] XmlAttributes;

        public string Value;
    }

    internal class ResponseEnvelope {

        /// <summary>
        /// Typed as the base class so one envelope fits every response kind; callers pattern-match
        /// or cast, and a failed cast with the as operator yields null rather than throwing.
        /// </summary>
        public ResponseBase Response;
    }

    /// <summary>
    /// Shared status block of every response. IsSuccess, ResponseCode, ResponseClass and
    /// HasWarnings are set independently, so a reader should rely on one of them rather than assume
    /// they agree.
    /// </summary>
    internal class ResponseBase {

        public string MessageText;

        public ResponseCodeType ResponseCode;

        public bool IsSuccess;

        public int Index;

        public bool HasWarnings;

        /// <summary>
        /// Null unless extra XML elements were attached; check for null before reading XmlElements,
        /// which may itself be null.
        /// </summary>
        public ResponseDetails Details;

        public ResponseClassType ResponseClass;
    }

    internal class ResponseDetails {

        public System.Xml.XmlElement[] XmlElements;
    }

    /// <summary>
    /// AudioData is raw bytes with no format field beside it, and a null array and an empty array
    /// are distinct states a reader may meet.
    /// </summary>
    internal class VoiceMailResponse : ResponseBase {

        public bool IsEnabled;

        public UMMailboxTranscriptionEnabledSetting TranscriptionSetting;

        public bool IsLocked;

        public byte[] AudioData;

        public string Greeting;

        public bool IsDefault;
    }

    internal class MeetingInquiryResponse : ResponseBase {

        public MeetingInquiry Inquiry;
    }

    /// <summary>
    /// StartOffset and EndOffset are bare integers; the type records no unit or reference point,
    /// and nothing checks that EndOffset is not below StartOffset.
    /// </summary>
    internal class MeetingInquiry {

        public EmailAddress Organizer;

        public int StartOffset;

        public int EndOffset;

        public bool IsAllDay;

        public ClientIntentMeetingInquiryActionType ActionType;

        public bool IsCancelled;
    }

    /// <summary>
    /// Abstract marker with no fields; its five direct subclasses share nothing but this base, so
    /// code holding an ItemIdentity must test the concrete type to read any value.
    /// </summary>
    internal abstract class ItemIdentity {
    }

    internal class EmailAddress : ItemIdentity {

        public string Name;

        public string Address;
    }

    internal class ItemReference : ItemIdentity {

        public string Id;

        public string ChangeKey;
    }

    internal class AttachmentReference : ItemIdentity {

        public string Id;

        public string ContentType;

        /// <summary>
        /// A signed 32-bit int, so the largest size it can hold is 2,147,483,647; anything bigger
        /// does not fit.
        /// </summary>
        public int Size;
    }

    internal class FolderReference : ItemIdentity {

        public string Id;

        public string ChangeKey;
    }

    internal class OccurrenceReference : ItemIdentity {

        public string Id;
    }

    /// <summary>
    /// Extends OccurrenceReference, so it is accepted wherever an OccurrenceReference or
    /// ItemIdentity is, such as AttachmentBase.Occurrence, and a type test for OccurrenceReference
    /// also matches it.
    /// </summary>
    internal class RecurringOccurrenceReference : OccurrenceReference {

        public string Title;

        public string Location;
    }

    /// <summary>
    /// Derives from EmailAddress, so a ContactAddressBook can sit in any EmailAddress field, such
    /// as MeetingInquiry.Organizer, carrying its free/busy Entries along; code that copies only
    /// Name and Address drops them.
    /// </summary>
    internal class ContactAddressBook : EmailAddress {

        public FreeBusyEntry[] Entries;
    }

    /// <summary>
    /// Start and End are value types and cannot be null, so IsStartSet and IsEndSet record whether
    /// each was supplied; an unset DateTime reads as 0001-01-01 00:00, which would otherwise pass
    /// for a real time.
    /// </summary>
    internal class FreeBusyEntry {

        public System.DateTime Start;

        public bool IsStartSet;

        public System.DateTime End;

        public bool IsEndSet;

        public int Status;

        /// <summary>
        /// IsTentative, IsBusy and IsOutOfOffice are separate flags beside the numeric Status; any
        /// combination, including all three true, can be stored.
        /// </summary>
        public bool IsTentative;

        public bool IsBusy;

        public bool IsOutOfOffice;
    }

    internal class FindFolderResponse : ResponseBase {

        public FolderInfo Folder;
    }

    /// <summary>
    /// The four Can flags default to false, so a FolderInfo built without setting them reports no
    /// rights at all.
    /// </summary>
    internal class FolderInfo {

        public string DisplayName;

        public bool CanCreate;

        public bool CanDelete;

        public bool CanRead;

        public bool CanWrite;
    }

    /// <summary>
    /// Adds no fields, so it carries only the shared status; its type alone separates it from the
    /// other empty response classes.
    /// </summary>
    internal class GetFolderResponse : ResponseBase {
    }

    internal class CreateFolderResponse : ResponseBase {

        public FolderInfo Folder;
    }

    internal class DeleteFolderResponse : ResponseBase {
    }

    internal class MoveFolderResponse : ResponseBase {
    }

    internal class GetItemsResponse : ResponseBase {

        public StorageUsageEntry[] Items;
    }

    /// <summary>
    /// Sizes and limits use long, so totals beyond the int ceiling of 2,147,483,647 still fit;
    /// nothing relates QuotaLimit, WarningLimit, SendLimit and ReceiveLimit to each other or to
    /// TotalSize.
    /// </summary>
    internal class StorageUsageEntry {

        public long TotalSize;

        public long ItemCount;

        public long DeletedCount;

        public long ArchiveSize;

        public long RecoverableSize;

        public long QuotaLimit;

        public long WarningLimit;

        public long SendLimit;

        public long ReceiveLimit;

        public System.DateTime LastUpdated;

        public StorageBreakdown Breakdown;
    }

    /// <summary>
    /// Six folders get a SizeMetric of doubles while OtherSize is a long, so summing the breakdown
    /// mixes the two types, and any of the six references may be null.
    /// </summary>
    internal class StorageBreakdown {

        public SizeMetric Inbox;

        public SizeMetric Sent;

        public SizeMetric Drafts;

        public SizeMetric Deleted;

        public SizeMetric Calendar;

        public SizeMetric Contacts;

        public long OtherSize;
    }

    /// <summary>
    /// Percent is stored, not derived from Bytes, and nothing bounds it, so a reader cannot assume
    /// either a 0 to 100 or a 0 to 1 scale.
    /// </summary>
    internal class SizeMetric {

        public double Bytes;

        public double Percent;
    }

    internal class GetAttachmentsResponse : ResponseBase {

        public MessageDetails[] Attachments;
    }

    /// <summary>
    /// Recipients, categories and references are single strings rather than arrays, so any list
    /// they hold is packed into one string in a form this type does not define.
    /// </summary>
    internal class MessageDetails {

        /// <summary>
        /// Unlike the dates on ItemBase, DateSent and DateReceived have no Has flag, so an unset
        /// value is only recognizable as DateTime's default.
        /// </summary>
        public System.DateTime DateSent;

        public string Subject;

        public string Body;

        public string Categories;

        public string Importance;

        public string Sensitivity;

        public string ConversationTopic;

        public int Size;

        public string From;

        public string Sender;

        public string ToRecipients;

        public string CcRecipients;

        public string BccRecipients;

        public string ReplyTo;

        public string InternetMessageId;

        public string References;

        public string InReplyTo;

        public string ParentFolderId;

        public string ItemClass;

        public string Culture;

        public string EffectiveRights;

        public string Flag;

        public string Preview;

        public ImageMetrics Thumbnail;

        public System.DateTime DateReceived;
    }

    /// <summary>
    /// Width and Height are stored beside Left, Top, Right and Bottom rather than computed, so
    /// nothing keeps Width equal to Right minus Left; Format is free text.
    /// </summary>
    internal class ImageMetrics {

        public float Left;

        public float Top;

        public float Right;

        public float Bottom;

        public float Width;

        public float Height;

        public float OffsetX;

        public float OffsetY;

        public float Scale;

        public string Format;
    }

    internal class GetUserAvailabilityResponse : ResponseBase {
    }

    internal class ResolveNamesResponse : ResponseBase {

        /// <summary>
        /// A single ResolvedName rather than an array, so one response carries at most one
        /// resolution.
        /// </summary>
        public ResolvedName Resolution;
    }

    internal class ResolvedName {

        public string Mailbox;
    }

    internal class ExpandDlResponse : ResponseBase {

        public DistributionGroup Group;
    }

    internal class DistributionGroup {

        public string GroupName;
    }

    internal class DownloadItemsResponse : ResponseBase {

        public bool IsComplete;

        public byte[] Content;
    }

    internal class FindRetentionPoliciesResponse : ResponseBase {

        public RetentionPolicy[] Policies;
    }

    /// <summary>
    /// RetentionDays is an int with no lower bound, so zero or negative values pass through;
    /// IsVisible, IsOptional and IsArchive are independent flags.
    /// </summary>
    internal class RetentionPolicy {

        public string PolicyId;

        public string PolicyName;

        public int RetentionDays;

        public ElcFolderType FolderType;

        public RetentionActionType Action;

        public string Comment;

        public bool IsVisible;

        public bool IsOptional;

        public bool IsArchive;
    }

    internal class SyncFolderResponse : ResponseBase {
    }

    internal class SyncItemsResponse : ResponseBase {
    }

    internal class CopyItemsResponse : ResponseBase {
    }

    internal class MoveItemsResponse : ResponseBase {
    }

    internal class ArchiveItemsResponse : ResponseBase {
    }

    internal class GetRulesResponse : ResponseBase {

        /// <summary>
        /// Same payload shape as GetRulesSetResponse; only the concrete response type differs.
        /// </summary>
        public RuleSet RuleSet;
    }

    /// <summary>
    /// Rules and Folders are separate arrays with no index link between them; each RuleFolder has
    /// its own Rules array of RuleDefinition, a different type from Rule.
    /// </summary>
    internal class RuleSet {

        public Rule[] Rules;

        public RuleFolder[] Folders;
    }

    /// <summary>
    /// Action is free text here, unlike the boolean action flags on RuleDefinition, and Recipients
    /// may be null or empty independently of Sender.
    /// </summary>
    internal class Rule {

        public string RuleId;

        public string RuleName;

        public EmailAddress Sender;

        public EmailAddress[] Recipients;

        public RuleConditionList Conditions;

        public string Action;
    }

    internal class RuleConditionList {

        public RuleCondition[] Conditions;
    }

    internal class RuleCondition {

        /// <summary>
        /// Typed as the extended path, so the other PropertyPath subclasses cannot be stored here
        /// even though they share the base.
        /// </summary>
        public ExtendedPropertyPath Property;

        /// <summary>
        /// Typed as object, so it may hold anything, including boxed numbers or arrays; readers
        /// must check the runtime type before casting, and a boxed value type can only be unboxed
        /// to its exact type.
        /// </summary>
        public object Value;
    }

    internal abstract class PropertyPath {
    }

    /// <summary>
    /// A property can be named by PropertyName, PropertyTag, PropertyId or the numeric
    /// PropertyIdValue; all sit side by side and IsNamed is a separate flag, so nothing enforces
    /// that exactly one identification is filled.
    /// </summary>
    internal class ExtendedPropertyPath : PropertyPath {

        public DistinguishedPropertySetType PropertySet;

        public bool IsNamed;

        public string PropertyName;

        public string PropertyTag;

        public string PropertyId;

        public int PropertyIdValue;

        public bool IsArray;

        public MapiPropertyTypeType PropertyType;
    }

    internal class ExceptionPropertyPath : PropertyPath {

        public ExceptionPropertyURIType PropertyUri;
    }

    internal class DictionaryPropertyPath : PropertyPath {

        public DictionaryURIType DictionaryUri;

        public string DictionaryKey;
    }

    internal class UnindexedFieldPropertyPath : PropertyPath {

        public UnindexedFieldURIType FieldUri;
    }

    internal class StringList {

        public string[] Items;
    }

    /// <summary>
    /// A wide metadata record; most list fields are arrays of NameList, AddressList, GroupList,
    /// PlaceList, RangeList or ConditionList, each pairing one qualifier with a Values or similar
    /// string array, and every array starts null.
    /// </summary>
    internal class RuleFolder {

        public EmailAddress Owner;

        public string FolderId;

        public string ParentId;

        public System.DateTime Modified;

        public bool IsHidden;

        public FolderPermission[] Permissions;

        public string FolderClass;

        public string Title;

        public string Subtitle;

        public string Description;

        public string Comments2;

        public string Notes2;

        public string Keywords;

        public string Language;

        public string Country;

        public string TimeZone;

        public string Region;

        public string Category;

        public string Label;

        public string Color;

        public string Icon;

        public string Image;

        public string Link;

        public string Reference;

        public string Source;

        public string Origin;

        public string Version;

        public string Revision;

        public string Signature;

        public string Hash;

        public string Token;

        public MailboxAddress PrimaryContact;

        public MailboxAddress[] Contacts;

        public PostalLocation Location;

        public string Street;

        public string City;

        public string PostalCode;

        public int Priority;

        public bool IsEnabled;

        public AliasEntry[] Aliases;

        public RuleDefinition[] Rules;

        public NameList[] Flags;

        public NameList[] Categories;

        public NameList[] Tags;

        public NameList[] Scopes;

        public NameList[] Roles;

        public NameList[] Members;

        public NameList[] Owners;

        public NameList[] Readers;

        public NameList[] Writers;

        public NameList[] Editors;

        public NameList[] Reviewers;

        public NameList[] Approvers;

        public NameList[] Delegates;

        public AddressList[] Addresses;

        public AddressList[] Phones;

        public AddressList[] Emails;

        public AddressList[] Websites;

        public AddressList[] SocialLinks;

        public AddressList[] Attachments;

        public AddressList[] Documents;

        public AddressList[] Images;

        public AddressList[] Videos;

        public AddressList[] Audios;

        public AddressList[] Links;

        public AddressList[] Notes;

        public AddressList[] Comments;

        public AddressList[] Reactions;

        public AddressList[] Mentions;

        public AddressList[] Replies;

        public AddressList[] Forwards;

        public AddressList[] Drafts;

        public AddressList[] Archives;

        public GroupList[] Groups;

        public GroupList[] Teams;

        public GroupList[] Departments;

        public NameList[] Schedules;

        public NameList[] Timelines;

        public NameList[] Milestones;

        public NameList[] Phases;

        public NameList[] Stages;

        public NameList[] Steps;

        public PlaceList[] Places;

        public PlaceList[] Routes;

        public PlaceList[] Regions;

        public NameList[] Zones;

        public NameList[] Areas;

        public NameList[] Levels;

        public NameList[] Grades;

        public NameList[] Ranks;

        public NameList[] Scores;

        public NameList[] Weights;

        public RangeList[] Ranges;

        public NameList[] Limits;

        public NameList[] Quotas;

        public NameList[] Thresholds;

        public NameList[] Budgets;

        public NameList[] Allowances;

        public ConditionList[] Conditions;
    }

    /// <summary>
    /// Rights is a bare string array; duplicates and unrecognized names are kept as given.
    /// </summary>
    internal class FolderPermission {

        public PermissionPrincipal Principal;

        public string[] Rights;
    }

    internal class PermissionPrincipal {

        public string Name;

        public BodyTypeType BodyType;
    }

    internal class MailboxBase {
    }

    /// <summary>
    /// Gains nothing from the empty MailboxBase; Name and DisplayName are separate fields, and
    /// Owner is an EmailAddress distinct from this record's own Email.
    /// </summary>
    internal class MailboxAddress : MailboxBase {

        public string Name;

        public string Email;

        public string RoutingType;

        public MailboxTypeType MailboxType;

        public bool IsResolved;

        public EmailAddress Owner;

        public string DisplayName;
    }

    internal class PostalLocation {

        public string Label;

        public string Value;
    }

    /// <summary>
    /// Abstract with no fields; AliasEntry also derives from it, so an AliasEntry held in
    /// ItemBase.Alias or RuleDefinition.Alias is a FolderIdentity too.
    /// </summary>
    internal abstract class FolderIdentity {
    }

    internal class AliasEntry : FolderIdentity {

        public string Alias;

        public string Domain;
    }

    internal class FolderNameIdentity : FolderIdentity {

        public string FolderName;
    }

    /// <summary>
    /// Mailbox may be null, and ChangeKey is carried separately from the FolderName enum.
    /// </summary>
    internal class DistinguishedFolderIdentity : FolderIdentity {

        public MailboxAddress Mailbox;

        public DistinguishedFolderIdNameType FolderName;

        public string ChangeKey;
    }

    /// <summary>
    /// The action flags from StopProcessing to Forward are independent bools, so MoveToFolder and
    /// Delete may both be true; the type holds no target folder for MoveToFolder.
    /// </summary>
    internal class RuleDefinition {

        public string RuleId;

        public EmailAddress Sender;

        public string Action;

        public bool IsEnabled;

        public bool StopProcessing;

        public bool MarkAsRead;

        public bool MoveToFolder;

        public bool Delete;

        public bool Forward;

        public AliasEntry Alias;
    }

    internal class NameList {

        public string Name;

        public string[] Values;
    }

    internal class AddressList {

        public PostalLocation Location;

        public string[] Values;
    }

    internal class GroupList {

        public MailboxAddress Owner;

        public string[] Values;
    }

    internal class PlaceList {

        public PlaceDetails Place;

        public string[] Values;
    }

    /// <summary>
    /// Each double is paired with a Has flag because 0.0 is itself a meaningful reading: a latitude
    /// of 0.0 is the equator, so without HasLatitude an unset field and a real equatorial point
    /// look the same.
    /// </summary>
    internal class PlaceDetails {

        public string DisplayName;

        public string Street;

        public string City;

        public string State;

        public string CountryOrRegion;

        public string PostalCode;

        public string Annotation;

        public double Latitude;

        public bool HasLatitude;

        public double Longitude;

        public bool HasLongitude;

        public double Accuracy;

        public bool HasAccuracy;

        public double Altitude;

        public bool HasAltitude;

        public double AltitudeAccuracy;

        public bool HasAltitudeAccuracy;

        public string Uri;

        public string Reference;

        public LocationSourceType Source;

        public bool IsResolved;
    }

    /// <summary>
    /// Starts and Ends are parallel string arrays with nothing tying their lengths together; with
    /// three Starts and two Ends, pairing by index finds no end for the third start.
    /// </summary>
    internal class RangeList {

        public string[] Starts;

        public string[] Ends;
    }

    internal class ConditionList {

        public RuleCondition Condition;

        public string[] Values;
    }

    internal class GetRulesSetResponse : ResponseBase {

        public RuleSet RuleSet;
    }

    internal class CreateRuleResponse : ResponseBase {

        public Rule Rule;
    }

    internal class UpdateRuleResponse : ResponseBase {

        public Rule Rule;
    }

    internal class DeleteRuleResponse : ResponseBase {
    }

    internal class ApplyRulesResponse : ResponseBase {
    }

    internal class GetFolderRulesResponse : ResponseBase {

        public RuleFolder Folder;
    }

    internal class SetFolderRulesResponse : ResponseBase {

        public RuleFolder Folder;
    }

    internal class ExportItemsResponse : ResponseBase {
    }

    internal class ImportItemsResponse : ResponseBase {
    }

    internal class SearchMailboxResponse : ResponseBase {
    }

    internal class MailboxSearchResponse : ResponseBase {

        public EmailAddress Mailbox;
    }

    internal class AttachmentDataResponse : ResponseBase {

        public string ContentId;
    }

    /// <summary>
    /// A jagged array: each chunk is its own byte array and may differ in length or be null, so the
    /// total size is the sum of chunk lengths, not Chunks.Length times a fixed size.
    /// </summary>
    internal class ChunkedDataResponse : ResponseBase {

        public byte[][] Chunks;
    }

    internal class ConversationActionResponse : ResponseBase {
    }

    /// <summary>
    /// SyncState, Timestamp, Cursor and Token are all opaque strings; Timestamp is not a DateTime,
    /// so it carries no parsed time.
    /// </summary>
    internal class CalendarSyncResponse : ResponseBase {

        public string SyncState;

        public string Timestamp;

        public string Cursor;

        public string Token;
    }

    internal class ClientExtensionsResponse : ResponseBase {

        public ClientExtension[] Extensions;

        public string Version;
    }

    /// <summary>
    /// ProvidedTo, ExtensionType and Scope are enums paired with Has flags, because an enum field
    /// always holds a value, its zero member if never assigned.
    /// </summary>
    internal class ClientExtension {

        public string[] Rules;

        public byte[] Content;

        public bool IsEnabled;

        public bool IsMandatory;

        public bool IsVisible;

        public bool IsReadOnly;

        public bool IsDefault;

        public bool IsLocked;

        public ClientExtensionProvidedToType ProvidedTo;

        public bool HasProvidedTo;

        public ClientExtensionTypeType ExtensionType;

        public bool HasExtensionType;

        public ClientExtensionScopeType Scope;

        public bool HasScope;

        public string ExtensionId;

        public string Label;

        public string Description;

        public string Url;
    }

    internal class MailboxSettingsResponse : ResponseBase {

        public MailboxSettings Settings;
    }

    /// <summary>
    /// Signature is raw bytes rather than text, and Rules holds SettingEntry records, not rule
    /// objects.
    /// </summary>
    internal class MailboxSettings {

        public EmailAddress Owner;

        public byte[] Signature;

        public SettingEntry[] Rules;
    }

    internal class SettingEntry {

        public string Name;

        public string Value;

        public SettingOptions Options;
    }

    /// <summary>
    /// Items is an ItemBase array, and CalendarItem2 holds two SettingOptions, so items can contain
    /// items to any depth; plain references can even point back to an ancestor, which code walking
    /// these graphs recursively has to allow for.
    /// </summary>
    internal class SettingOptions {

        public ItemBase[] Items;
    }

    /// <summary>
    /// Common item record beneath the calendar, occurrence, contact and group classes. Most
    /// DateTime fields come with a Has flag, but Modified does not; DateModified and Modified, and
    /// DateReceived and Received, are independent pairs.
    /// </summary>
    internal class ItemBase {

        public ItemIdentifier ItemId;

        public EmailAddress Sender;

        public AliasEntry Alias;

        public string Subject;

        public string Body;

        public SensitivityChoicesType Sensitivity;

        public bool IsRead;

        /// <summary>
        /// Body is a plain string while BodyPreview, TextBody, HtmlBody and Summary are TextContent
        /// records; they are independent, so setting one leaves the others unchanged.
        /// </summary>
        public TextContent BodyPreview;

        public AttachmentBase[] Attachments;

        public System.DateTime DateSent;

        public bool HasDateSent;

        public int Size;

        public bool HasSize;

        public string[] Categories;

        public ImportanceChoicesType Importance;

        public bool HasImportance;

        public string InReplyTo;

        public bool IsDraft;

        public bool IsFlagged;

        public bool IsResponseRequested;

        public bool IsReplyRequested;

        public bool IsDeliveryReceiptRequested;

        public bool IsReadReceiptRequested;

        public bool IsSubmitted;

        public bool IsAssociated;

        public bool IsSearchFolder;

        public bool IsHidden;

        public NameValuePair[] Recurrence;

        public System.DateTime DateCreated;

        public bool HasDateCreated;

        public System.DateTime DateModified;

        public bool HasDateModified;

        /// <summary>
        /// OccurrenceBase derives from ItemBase through CalendarItemBase, so each occurrence
        /// carries its own Occurrences array and the structure is recursive.
        /// </summary>
        public OccurrenceBase[] Occurrences;

        public System.DateTime DateReceived;

        public bool HasDateReceived;

        public bool IsEncrypted;

        public bool IsSigned;

        public System.DateTime DateExpires;

        public bool HasDateExpires;

        public string ConversationId;

        public string ConversationTopic;

        public string ItemClass;

        public bool HasAttachments;

        public bool IsFromMe;

        public RuleCondition[] Properties;

        public string Culture;

        public FolderPermissionData Location;

        public string Preview;

        public System.DateTime Modified;

        public bool IsTrusted;

        public bool IsForwarded;

        public bool IsReplied;

        public string Flag;

        public string EffectiveRights;

        public EmailAddress From;

        public TextContent TextBody;

        public FlagRecord Reminder;

        public byte[] Thumbnail;

        public byte[] Preview2;

        public TextContent HtmlBody;

        public ContactDataSet Contact;

        public ChangeRecord ToRecipients;

        public ChangeRecord CcRecipients;

        public System.DateTime Received;

        public bool HasReceived;

        public string Source;

        public RightsManagementData PredictedAction;

        public PredictedMessageActionType PredictedActionType;

        public bool HasPredictedAction;

        public PredictedMessageActionType SuggestedAction;

        public bool HasSuggestedAction;

        public PredictedActionReasonType[] ActionReasons;

        /// <summary>
        /// IsJunk, IsPhishing, IsSpam, IsBlocked, IsQuarantined and IsArchived are separate flags,
        /// so any mix may be set at once.
        /// </summary>
        public bool IsJunk;

        public bool IsPhishing;

        public bool IsSpam;

        public bool IsBlocked;

        public bool IsQuarantined;

        public bool IsArchived;

        public TextContent Summary;

        public IconIndexType IconIndex;

        public bool HasIconIndex;
    }

    /// <summary>
    /// Adds meeting data to ItemBase; Start, End, OriginalStart and RecurrenceEnd are TimePoint
    /// references, null when unset, so they need no Has flag. Reminder2 sits beside the inherited
    /// Reminder, which has a different type.
    /// </summary>
    internal class CalendarItemBase : ItemBase {

        public TimePoint Start;

        public MailboxAddress[] Organizer;

        public MailboxAddress[] RequiredAttendees;

        public MailboxAddress[] OptionalAttendees;

        public bool IsAllDayEvent;

        public bool IsMeeting;

        public bool IsCancelled;

        public bool IsRecurring;

        public byte[] MeetingTimeZone;

        public string Location2;

        public TimePoint End;

        public string AppointmentState;

        public bool IsResponseRequestedFlag;

        public bool IsOrganizerFlag;

        public bool IsDelegated;

        public bool IsFreeBusyVisible;

        public string UID;

        public MailboxAddress[] Delegates;

        public TimePoint OriginalStart;

        public TimePoint RecurrenceEnd;

        public ReminderSettings Reminder2;

        public ResponseOptionSet ResponseOptions;

        public TimezoneInfo Timezone;
    }

    /// <summary>
    /// Abstract; adds Sender2 beside the inherited Sender, and the two are unrelated fields.
    /// </summary>
    internal abstract class CalendarEntryBase : CalendarItemBase {

        public EmailAddress Sender2;
    }

    internal abstract class OccurrenceBase : CalendarEntryBase {

        public string OccurrenceId;
    }

    internal class OccurrenceItem : OccurrenceBase {
    }

    /// <summary>
    /// OriginalStart2 is a DateTime with its own Has flag, separate from the inherited TimePoint
    /// OriginalStart.
    /// </summary>
    internal class ModifiedOccurrence : OccurrenceItem {

        public System.DateTime OriginalStart2;

        public bool HasOriginalStart;

        public System.DateTime NewStart;

        public bool HasNewStart;
    }

    /// <summary>
    /// Derives from ModifiedOccurrence, so a type test for ModifiedOccurrence is also true for a
    /// deleted one; test for DeletedOccurrence first when the two must be told apart.
    /// </summary>
    internal class DeletedOccurrence : ModifiedOccurrence {
    }

    /// <summary>
    /// Holds no date or time value of its own, only a MailboxAddress reference.
    /// </summary>
    internal class TimePoint {

        public MailboxAddress Mailbox;
    }

    /// <summary>
    /// IsEnabled and IsSet are separate flags; MinutesBefore is an int with no range check, so
    /// negative values are kept, and Time relies on HasTime.
    /// </summary>
    internal class ReminderSettings {

        public bool IsEnabled;

        public bool IsSet;

        public int MinutesBefore;

        public bool IsVisible;

        public string Text;

        public System.DateTime Time;

        public bool HasTime;
    }

    internal class ResponseOptionSet {

        public ResponseOption[] Options;

        /// <summary>
        /// A plain string; nothing requires it to match the Label of any entry in Options.
        /// </summary>
        public string Default;
    }

    internal class ResponseOption {

        public string Label;

        public SendPromptType Prompt;

        public bool IsEnabled;
    }

    internal class TimezoneInfo {

        public string Id;

        public string Name;

        public System.DateTime Start;

        public bool HasStart;

        public System.DateTime End;

        public bool HasEnd;
    }

    internal class ItemIdentifier {

        public string Id;

        public string ChangeKey;
    }

    /// <summary>
    /// IsEmpty and IsTruncated are stored, not computed from Content, so IsEmpty may be false while
    /// Content is null.
    /// </summary>
    internal class TextContent {

        public BodyTypeType BodyType;

        public bool IsTruncated;

        public bool IsEmpty;

        public string Content;
    }

    /// <summary>
    /// Base of FileAttachment, ReferenceAttachment and ItemAttachment; it is not abstract, so a
    /// bare AttachmentBase can also appear in ItemBase.Attachments.
    /// </summary>
    internal class AttachmentBase {

        public RecurringOccurrenceReference Occurrence;

        public string AttachmentId;

        public string Name;

        public string ContentType;

        public string ContentId;

        public int Size;

        public bool IsInline;

        public System.DateTime LastModified;

        public bool IsContactPhoto;

        public bool IsDownloadable;

        public bool IsHidden;
    }

    internal class FileAttachment : AttachmentBase {

        /// <summary>
        /// A flag beside Content, not derived from whether Content is null or empty.
        /// </summary>
        public bool IsContentIncluded;

        public bool IsReference;

        public byte[] Content;
    }

    internal class ReferenceAttachment : AttachmentBase {

        public string SourceUrl;
    }

    /// <summary>
    /// Item is an ItemBase with its own Attachments, so attachments can nest through items to any
    /// depth.
    /// </summary>
    internal class ItemAttachment : AttachmentBase {

        public ItemBase Item;
    }

    /// <summary>
    /// Derives from ItemBase directly, not from CalendarItemBase, so it is not a CalendarItemBase.
    /// Several fields repeat inherited ones under new names, such as Subject5 beside Subject, Body3
    /// beside Body, Recurrence3 beside Recurrence and Created beside DateCreated; each pair is
    /// independent.
    /// </summary>
    internal class CalendarItem2 : ItemBase {

        public string Location6;

        public System.DateTime Start;

        public bool HasStart;

        public System.DateTime End;

        public bool HasEnd;

        public System.DateTime OriginalStart;

        public bool HasOriginalStart;

        public System.DateTime EndWallClock;

        public bool HasEndWallClock;

        public System.DateTime StartWallClock;

        public bool HasStartWallClock;

        public bool IsAllDay;

        public bool IsRecurringEvent;

        /// <summary>
        /// FreeBusyStatus and LegacyFreeBusy share the same enum type, each with its own Has flag,
        /// and can hold different values.
        /// </summary>
        public LegacyFreeBusyType FreeBusyStatus;

        public bool HasFreeBusyStatus;

        public string ClientIntent;

        public string MeetingWorkspaceUrl;

        public bool IsMeetingRequest;

        public bool IsResponseRequest;

        public bool IsCancellation;

        public bool IsForwardable;

        public bool IsOnlineMeeting;

        public bool HasAttendees;

        public bool IsOrganizerSet;

        public bool IsPrivate;

        public bool IsSensitive;

        public bool IsUpdated;

        public CalendarItemTypeType ItemType;

        public bool HasItemType;

        public ResponseTypeType ResponseType;

        public bool HasResponseType;

        public TimePoint StartTime;

        /// <summary>
        /// Three separate arrays; nothing makes Attendees the union of the other two, so one
        /// attendee may appear in more than one.
        /// </summary>
        public Attendee[] Attendees;

        public Attendee[] RequiredAttendees;

        public Attendee[] OptionalAttendees;

        /// <summary>
        /// Duration is stored, not computed from Start and End, so the three can disagree.
        /// </summary>
        public int Duration;

        public bool HasDuration;

        public int ReminderMinutes;

        public bool HasReminder;

        public SettingOptions Options;

        public SettingOptions AlternateOptions;

        public string Subject5;

        public string Body3;

        public System.DateTime Created;

        public bool HasCreated;

        public int Sequence;

        public bool HasSequence;

        public int Version;

        public bool HasVersion;

        public RecurrenceInfo Recurrence3;

        public OccurrenceInfo FirstOccurrence;

        public OccurrenceInfo LastOccurrence;

        public OccurrenceInfo[] ModifiedOccurrences;

        public DeletedOccurrenceInfo[] DeletedOccurrences;

        public MeetingInfo Meeting;

        public TimezoneDefinition Timezone;

        public TimezoneDefinition AlternateTimezone;

        public int Priority;

        public bool HasPriority;

        /// <summary>
        /// IsTentative, IsAccepted, IsDeclined and IsCounterProposed are independent flags beside
        /// ResponseType.
        /// </summary>
        public bool IsTentative;

        public bool IsAccepted;

        public bool IsDeclined;

        public bool IsCounterProposed;

        public string ICalUid;

        public string ResponseUrl;

        public RoomInfo Room;

        public System.DateTime ProposedStart;

        public bool HasProposedStart;

        public System.DateTime ProposedEnd;

        public bool HasProposedEnd;

        public string ProposalComment;

        public string JoinUrl;

        public LegacyFreeBusyType LegacyFreeBusy;

        public bool HasLegacyFreeBusy;

        public string ConferenceId;

        public LobbySettings LobbySettings;

        public bool IsLobbyEnabled;

        public bool IsRecordingEnabled;
    }

    internal class Attendee {

        public MailboxAddress Mailbox;

        public ResponseTypeType ResponseType;

        public bool HasResponded;

        public System.DateTime LastResponseTime;

        public bool HasLastResponseTime;

        public System.DateTime ProposedStart;

        public bool HasProposedStart;

        public System.DateTime ProposedEnd;

        public bool HasProposedEnd;
    }

    /// <summary>
    /// Pattern and Range are abstract types, so each must hold one of their subclasses or be null;
    /// a null Range leaves the series without a StartDate.
    /// </summary>
    internal class RecurrenceInfo {

        public RecurrencePattern Pattern;

        public RecurrenceRange Range;
    }

    internal abstract class RecurrencePattern {
    }

    internal abstract class IntervalPattern : RecurrencePattern {

        public int Interval;
    }

    /// <summary>
    /// Inherits Interval and adds DaysInterval; the two are separate ints and nothing keeps them
    /// equal.
    /// </summary>
    internal class DailyPattern : IntervalPattern {

        public int DaysInterval;
    }

    /// <summary>
    /// Derives directly from RecurrencePattern, so unlike the IntervalPattern subclasses it has no
    /// Interval.
    /// </summary>
    internal class MonthlyPattern : RecurrencePattern {

        public int DayOfMonth;

        public MonthNamesType Month;
    }

    internal class YearlyRelativePattern : RecurrencePattern {

        public string DayName;

        public DayOfWeekIndexType WeekIndex;

        public MonthNamesType Month;
    }

    internal class WeeklyPattern : IntervalPattern {
    }

    internal class RelativeDatePattern : IntervalPattern {

        public string Name;

        public string Value;
    }

    internal class WeekdayPattern : IntervalPattern {

        public DayOfWeekType DayOfWeek;

        public DayOfWeekIndexType WeekIndex;
    }

    /// <summary>
    /// Abstract with four empty subclasses that share only the inherited Interval, so their
    /// concrete type is the sole thing telling them apart.
    /// </summary>
    internal abstract class MonthIntervalPattern : IntervalPattern {
    }

    internal class YearlyPattern : MonthIntervalPattern {
    }

    internal class MonthlyRecurrence : MonthIntervalPattern {
    }

    internal class RelativeMonthlyRecurrence : MonthIntervalPattern {
    }

    internal class RelativeYearlyRecurrence : MonthIntervalPattern {
    }

    /// <summary>
    /// StartDate is common to every range; a NumberedRange with NumberOfOccurrences of zero or
    /// below is not rejected.
    /// </summary>
    internal abstract class RecurrenceRange {

        public System.DateTime StartDate;
    }

    internal class EndDateRange : RecurrenceRange {

        public System.DateTime EndDate;
    }

    internal class NumberedRange : RecurrenceRange {

        public int NumberOfOccurrences;
    }

    internal class NoEndRange : RecurrenceRange {
    }

    /// <summary>
    /// Item is an EmailAddress, and Start, End and OriginalStart are plain DateTimes with no Has
    /// flags.
    /// </summary>
    internal class OccurrenceInfo {

        public EmailAddress Item;

        public System.DateTime Start;

        public System.DateTime End;

        public System.DateTime OriginalStart;
    }

    internal class DeletedOccurrenceInfo {

        public System.DateTime OriginalStart;
    }

    internal class MeetingInfo {

        public string Uid;

        public MeetingParticipant Sender;

        public MeetingParticipant Recipient;

        public string Message;
    }

    internal class MeetingParticipant {

        public string Address;

        /// <summary>
        /// Typed as object, so readers check the runtime type before casting.
        /// </summary>
        public object Value;

        public System.DateTime Timestamp;

        public string Kind;
    }

    /// <summary>
    /// Transitions is an array of groups while GroupTransition is a single group; both can be set
    /// at once.
    /// </summary>
    internal class TimezoneDefinition {

        public TimezonePeriod[] Periods;

        public TransitionGroup[] Transitions;

        public TransitionGroup GroupTransition;

        public string Id;

        public string Name;
    }

    internal class TimezonePeriod {

        public string Id;

        public string Name;

        /// <summary>
        /// Bias is kept as a string, so any offset it holds has to be parsed by the reader.
        /// </summary>
        public string Bias;
    }

    internal class TransitionGroup {

        public TransitionBase[] Transitions;

        public string Id;
    }

    /// <summary>
    /// Not abstract, so a plain TransitionBase with only a Target is valid; AbsoluteTransition adds
    /// a fixed Date and the recurring kinds share PeriodId and Offset.
    /// </summary>
    internal class TransitionBase {

        public TransitionTarget Target;
    }

    internal class AbsoluteTransition : TransitionBase {

        public System.DateTime Date;
    }

    internal class TransitionTarget {

        public TransitionTargetKindType Kind;

        public string Value;
    }

    internal abstract class RecurringTransitionBase : TransitionBase {

        public string PeriodId;

        public int Offset;
    }

    internal class RecurringTransition : RecurringTransitionBase {

        public string Rule;

        /// <summary>
        /// An int with no range check, so values such as 0 or 13 are kept.
        /// </summary>
        public int Month;
    }

    internal class DayOfMonthTransition : RecurringTransitionBase {

        public int Day;
    }

    internal class RoomInfo {

        public string Id;

        public string Name;

        public PlaceDetails Place;
    }

    internal class LobbySettings {

        public LobbyBypassType Bypass;

        public OnlineMeetingAccessLevelType AccessLevel;

        public PresentersType Presenters;
    }

    /// <summary>
    /// Derives from ItemBase, so its own Source2 enum with HasSource sits beside the inherited
    /// string Source. Address parts appear both as top-level Street, City, State, Country and
    /// PostalCode and inside PhysicalAddresses, with nothing keeping them in step.
    /// </summary>
    internal class ContactItem2 : ItemBase {

        public string Surname;

        public FileAsMappingType FileAs;

        public bool HasFileAs;

        public string GivenName;

        public string MiddleName;

        public string Nickname;

        public string CompanyName;

        public string JobTitle;

        /// <summary>
        /// Repeats GivenName, MiddleName, Surname, Nickname, Title, Suffix and Initials that also
        /// exist as direct fields; the copies are independent.
        /// </summary>
        public PersonalNameParts PersonalName;

        public string Department;

        public EmailAddressEntry[] EmailAddresses;

        public PhysicalAddressEntry[] PhysicalAddresses;

        public PhoneNumberEntry[] PhoneNumbers;

        public string Office;

        public System.DateTime Birthday;

        public bool HasBirthday;

        public string Profession;

        public string[] Assistants;

        public string[] Managers;

        public ContactSourceType Source2;

        public bool HasSource;

        public string Hobby;

        public string Spouse;

        public ImAddressEntry[] ImAddresses;

        public string Website;

        public string Notes;

        public string Street;

        public string City;

        public PhysicalAddressIndexType AddressIndex;

        public bool HasAddressIndex;

        public string State;

        public string Country;

        public string PostalCode;

        public System.DateTime Anniversary;

        public bool HasAnniversary;

        public bool IsFavorite;

        public bool IsDistributionList;

        public string Initials;

        public string Suffix;

        public string Title;

        public string Pager;

        public string Fax;

        public byte[] Photo;

        /// <summary>
        /// Jagged arrays, so each thumbnail or certificate is its own byte array and may be null or
        /// of any length.
        /// </summary>
        public byte[][] Thumbnails;

        public byte[][] Certificates;

        public string UserSmimeCertificate;

        public TimePoint Start;

        public MailboxAddress[] Members;
    }

    internal class PersonalNameParts {

        public string Title;

        public string GivenName;

        public string MiddleName;

        public string Surname;

        public string Suffix;

        public string Nickname;

        public string Yomi;

        public string YomiGiven;

        public string YomiSurname;

        public string Initials;
    }

    internal class EmailAddressEntry {

        public EmailAddressKeyType Key;

        public string Name;

        public string Address;

        public MailboxTypeType MailboxType;

        public bool IsRouting;

        public string RoutingType;
    }

    internal class PhysicalAddressEntry {

        public string Street;

        public string City;

        public string State;

        public string PostalCode;

        public string Country;

        public PhysicalAddressKeyType Key;
    }

    internal class PhoneNumberEntry {

        public PhoneNumberKeyType Key;

        public string Number;
    }

    internal class ImAddressEntry {

        public ImAddressKeyType Key;

        public string Address;
    }

    /// <summary>
    /// Derives from CalendarItemBase, so it carries every item and meeting field too; Created and
    /// Modified2 sit beside the inherited DateCreated and Modified, IsHiddenGroup beside the
    /// inherited IsHidden, and each pair is independent.
    /// </summary>
    internal class ContactGroupItem : CalendarItemBase {

        public EmailAddress Owner;

        public bool IsPublic;

        public bool IsCollapsed;

        public bool IsExpanded;

        public bool IsPinned;

        public bool IsShared;

        public bool IsReadOnly;

        public ResponseTypeType ResponseType;

        public bool HasResponseType;

        public string GroupName;

        public System.DateTime Created;

        public bool HasCreated;

        public System.DateTime Modified2;

        public bool HasModified;

        public bool IsSystem;

        public bool IsHiddenGroup;
    }
}
