/*
 * Converts label text into members of enum types, with one static parse method per enum. Each
 * method is a single switch that returns the member whose label matches and throws
 * InvalidOperationException for anything else. The methods share no state and never call one
 * another, so they can be used alone and in any order. For nearly every enum the label is the
 * member's own name. The rule-field parser differs: it maps labels with a colon, such as
 * "Action:Delete", to joined names such as ActionDelete. No method trims, folds case or accepts
 * numeric text.
 */
using System;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Has no fields and only a static method, so callers reach it through the type name and gain
	/// nothing by creating an instance.
	/// </summary>
	internal class IconIndexTypeParser
	{
		/// <summary>
		/// A switch on a string compares ordinally and case-sensitively, so the whole input must
		/// equal one label. For example, "MailRead" returns IconIndexType.MailRead, while
		/// "mailread" or "MailRead " reaches the default branch and throws. The result depends only
		/// on the label, not on the enum's numeric values. Reordering enum members leaves parsing
		/// unchanged, but renaming a member means changing its return line here as well.
		/// </summary>
		public static IconIndexType ParseIconIndexType(string s)
		{
			// Every label appears once, so the order of the cases never affects which one matches;
			// new labels can go anywhere in the list.
			switch (s)
			{
				// "Default" is an ordinary label that must be sent explicitly; unknown text never
				// falls back to IconIndexType.Default.
				case "Default":
					return IconIndexType.Default;
				case "PostItem":
					return IconIndexType.PostItem;
				case "MailRead":
					return IconIndexType.MailRead;
				case "MailUnread":
					return IconIndexType.MailUnread;
				case "MailReplied":
					return IconIndexType.MailReplied;
				case "MailForwarded":
					return IconIndexType.MailForwarded;
				case "MailEncrypted":
					return IconIndexType.MailEncrypted;
				case "MailSmimeSigned":
					return IconIndexType.MailSmimeSigned;
				case "MailEncryptedReplied":
					return IconIndexType.MailEncryptedReplied;
				case "MailSmimeSignedReplied":
					return IconIndexType.MailSmimeSignedReplied;
				case "MailEncryptedForwarded":
					return IconIndexType.MailEncryptedForwarded;
				case "MailSmimeSignedForwarded":
					return IconIndexType.MailSmimeSignedForwarded;
				case "MailEncryptedRead":
					return IconIndexType.MailEncryptedRead;
				case "MailSmimeSignedRead":
					return IconIndexType.MailSmimeSignedRead;
				case "MailIrm":
					return IconIndexType.MailIrm;
				case "MailIrmForwarded":
					return IconIndexType.MailIrmForwarded;
				case "MailIrmReplied":
					return IconIndexType.MailIrmReplied;
				// Each Sms label maps on its own. The parser checks no relation between states, so
				// any of them is accepted whatever was parsed before.
				case "SmsSubmitted":
					return IconIndexType.SmsSubmitted;
				case "SmsRoutedToDeliveryPoint":
					return IconIndexType.SmsRoutedToDeliveryPoint;
				case "SmsRoutedToExternalMessagingSystem":
					return IconIndexType.SmsRoutedToExternalMessagingSystem;
				case "SmsDelivered":
					return IconIndexType.SmsDelivered;
				case "OutlookDefaultForContacts":
					return IconIndexType.OutlookDefaultForContacts;
				case "AppointmentItem":
					return IconIndexType.AppointmentItem;
				case "AppointmentRecur":
					return IconIndexType.AppointmentRecur;
				case "AppointmentMeet":
					return IconIndexType.AppointmentMeet;
				case "AppointmentMeetRecur":
					return IconIndexType.AppointmentMeetRecur;
				// The label must keep its capitals exactly as written. "AppointmentMeetNY" parses,
				// but "AppointmentMeetNy" throws.
				case "AppointmentMeetNY":
					return IconIndexType.AppointmentMeetNY;
				case "AppointmentMeetYes":
					return IconIndexType.AppointmentMeetYes;
				case "AppointmentMeetNo":
					return IconIndexType.AppointmentMeetNo;
				case "AppointmentMeetMaybe":
					return IconIndexType.AppointmentMeetMaybe;
				case "AppointmentMeetCancel":
					return IconIndexType.AppointmentMeetCancel;
				case "AppointmentMeetInfo":
					return IconIndexType.AppointmentMeetInfo;
				case "TaskItem":
					return IconIndexType.TaskItem;
				case "TaskRecur":
					return IconIndexType.TaskRecur;
				case "TaskOwned":
					return IconIndexType.TaskOwned;
				case "TaskDelegated":
					return IconIndexType.TaskDelegated;
				// Unlisted text, including null and the empty string, ends here. With s = "Mail"
				// the message reads: Could not parse string enum value 'Mail' to enum type
				// 'IconIndexType'. Callers that catch only FormatException or ArgumentException
				// will not catch this.
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'IconIndexType'.", s));
			}
		}
	}
	internal class MemberStatusTypeParser
	{
		/// <summary>
		/// Accepts exactly three labels. "Normal" returns MemberStatusType.Normal and "Demoted"
		/// returns MemberStatusType.Demoted, while "Promoted" or "normal" matches no case and
		/// throws.
		/// </summary>
		public static MemberStatusType ParseMemberStatusType(string s)
		{
			switch (s)
			{
				case "Unrecognized":
					return MemberStatusType.Unrecognized;
				case "Normal":
					return MemberStatusType.Normal;
				case "Demoted":
					return MemberStatusType.Demoted;
				// The message names MemberStatusType, so a caller can tell from the text which
				// parser rejected the value.
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MemberStatusType'.", s));
			}
		}
	}

	internal class ItemIndexErrorTypeParser
	{
		/// <summary>
		/// static public and System.String mean the same as public static and string in the other
		/// parsers, so this method behaves exactly like them.
		/// </summary>
		static public ItemIndexErrorType ParseItemIndexErrorType(System.String s)
		{
			switch (s)
			{
				// "None" is a real label that returns ItemIndexErrorType.None. It is not a
				// fallback, so an unknown error label still throws rather than reading as no
				// error.
				case "None":
					return ItemIndexErrorType.None;
				case "GenericError":
					return ItemIndexErrorType.GenericError;
				case "Timeout":
					return ItemIndexErrorType.Timeout;
				case "StaleEvent":
					return ItemIndexErrorType.StaleEvent;
				case "MailboxOffline":
					return ItemIndexErrorType.MailboxOffline;
				case "AttachmentLimitReached":
					return ItemIndexErrorType.AttachmentLimitReached;
				case "MarsWriterTruncation":
					return ItemIndexErrorType.MarsWriterTruncation;
				case "DocumentParserFailure":
					return ItemIndexErrorType.DocumentParserFailure;
				// An error label added to the enum but not listed here will throw when parsed.
				// Every new member needs its own case.
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemIndexErrorType'.", s));
			}
		}
	}
	internal class HoldStatusTypeParser
	{
		/// <summary>
		/// Five labels. "Failed" is an accepted value that returns HoldStatusType.Failed; only text
		/// matching no label throws. A caller must therefore inspect the returned member to detect
		/// a failed hold, rather than relying on the exception.
		/// </summary>
		public static HoldStatusType ParseHoldStatusType(string s)
		{
			switch (s)
			{
				case "NotOnHold":
					return HoldStatusType.NotOnHold;
				case "Pending":
					return HoldStatusType.Pending;
				case "OnHold":
					return HoldStatusType.OnHold;
				case "PartialHold":
					return HoldStatusType.PartialHold;
				case "Failed":
					return HoldStatusType.Failed;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'HoldStatusType'.", s));
			}
		}
	}
	internal class MailboxSearchLocationTypeParser
	{
		/// <summary>
		/// The input must equal one label in full. "All" returns MailboxSearchLocationType.All, but
		/// a combined text such as "PrimaryOnly,ArchiveOnly" throws, because no splitting or flag
		/// combining happens here.
		/// </summary>
		public static MailboxSearchLocationType ParseMailboxSearchLocationType(string s)
		{
			switch (s)
			{
				case "PrimaryOnly":
					return MailboxSearchLocationType.PrimaryOnly;
				case "ArchiveOnly":
					return MailboxSearchLocationType.ArchiveOnly;
				case "All":
					return MailboxSearchLocationType.All;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MailboxSearchLocationType'.", s));
			}
		}
	}
	internal class SearchResultTypeParser
	{
		/// <summary>
		/// Only two labels exist, so any other result kind, or a different casing of these two,
		/// throws.
		/// </summary>
		public static SearchResultType ParseSearchResultType(string s)
		{
			switch (s)
			{
				case "StatisticsOnly":
					return SearchResultType.StatisticsOnly;
				case "PreviewOnly":
					return SearchResultType.PreviewOnly;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SearchResultType'.", s));
			}
		}
	}
	internal class RuleFieldURITypeParser
	{
		/// <summary>
		/// Labels with a "Condition:", "Exception:" or "Action:" prefix map to members whose names
		/// join the prefix and the rest without the colon. For example, "Condition:IsNDR" returns
		/// ConditionIsNDR. Passing the member name "ConditionIsNDR" throws, so the enum's ToString
		/// text cannot be fed back here for those members. Unprefixed labels such as "RuleId" and
		/// "Priority" match their member names and do round-trip.
		/// </summary>
		public static RuleFieldURIType ParseRuleFieldURIType(string s)
		{
			switch (s)
			{
				case "RuleId":
					return RuleFieldURIType.RuleId;
				case "DisplayName":
					return RuleFieldURIType.DisplayName;
				case "Priority":
					return RuleFieldURIType.Priority;
				case "IsNotSupported":
					return RuleFieldURIType.IsNotSupported;
				// "Actions", plural and without a colon, is a label of its own. Neither "Action"
				// nor "Action:" is listed, and both throw.
				case "Actions":
					return RuleFieldURIType.Actions;
				// The Condition and Exception groups list the same suffixes. The prefix alone
				// decides between, for example, ConditionHasAttachments for
				// "Condition:HasAttachments" and ExceptionHasAttachments for
				// "Exception:HasAttachments". A label added to one group does not appear in the
				// other.
				case "Condition:Categories":
					return RuleFieldURIType.ConditionCategories;
				case "Condition:ContainsBodyStrings":
					return RuleFieldURIType.ConditionContainsBodyStrings;
				case "Condition:ContainsHeaderStrings":
					return RuleFieldURIType.ConditionContainsHeaderStrings;
				case "Condition:ContainsRecipientStrings":
					return RuleFieldURIType.ConditionContainsRecipientStrings;
				case "Condition:ContainsSenderStrings":
					return RuleFieldURIType.ConditionContainsSenderStrings;
				case "Condition:ContainsSubjectOrBodyStrings":
					return RuleFieldURIType.ConditionContainsSubjectOrBodyStrings;
				case "Condition:ContainsSubjectStrings":
					return RuleFieldURIType.ConditionContainsSubjectStrings;
				case "Condition:FlaggedForAction":
					return RuleFieldURIType.ConditionFlaggedForAction;
				case "Condition:FromAddresses":
					return RuleFieldURIType.ConditionFromAddresses;
				case "Condition:FromConnectedAccounts":
					return RuleFieldURIType.ConditionFromConnectedAccounts;
				case "Condition:HasAttachments":
					return RuleFieldURIType.ConditionHasAttachments;
				case "Condition:Importance":
					return RuleFieldURIType.ConditionImportance;
				case "Condition:IsApprovalRequest":
					return RuleFieldURIType.ConditionIsApprovalRequest;
				case "Condition:IsAutomaticForward":
					return RuleFieldURIType.ConditionIsAutomaticForward;
				case "Condition:IsAutomaticReply":
					return RuleFieldURIType.ConditionIsAutomaticReply;
				case "Condition:IsEncrypted":
					return RuleFieldURIType.ConditionIsEncrypted;
				case "Condition:IsMeetingRequest":
					return RuleFieldURIType.ConditionIsMeetingRequest;
				case "Condition:IsMeetingResponse":
					return RuleFieldURIType.ConditionIsMeetingResponse;
				// The suffix keeps its capitals. "Condition:IsNDR" parses, but "Condition:IsNdr"
				// throws.
				case "Condition:IsNDR":
					return RuleFieldURIType.ConditionIsNDR;
				case "Condition:IsPermissionControlled":
					return RuleFieldURIType.ConditionIsPermissionControlled;
				case "Condition:IsReadReceipt":
					return RuleFieldURIType.ConditionIsReadReceipt;
				case "Condition:IsSigned":
					return RuleFieldURIType.ConditionIsSigned;
				case "Condition:IsVoicemail":
					return RuleFieldURIType.ConditionIsVoicemail;
				case "Condition:ItemClasses":
					return RuleFieldURIType.ConditionItemClasses;
				case "Condition:MessageClassifications":
					return RuleFieldURIType.ConditionMessageClassifications;
				case "Condition:NotSentToMe":
					return RuleFieldURIType.ConditionNotSentToMe;
				case "Condition:SentCcMe":
					return RuleFieldURIType.ConditionSentCcMe;
				case "Condition:SentOnlyToMe":
					return RuleFieldURIType.ConditionSentOnlyToMe;
				case "Condition:SentToAddresses":
					return RuleFieldURIType.ConditionSentToAddresses;
				case "Condition:SentToMe":
					return RuleFieldURIType.ConditionSentToMe;
				case "Condition:SentToOrCcMe":
					return RuleFieldURIType.ConditionSentToOrCcMe;
				case "Condition:Sensitivity":
					return RuleFieldURIType.ConditionSensitivity;
				case "Condition:WithinDateRange":
					return RuleFieldURIType.ConditionWithinDateRange;
				case "Condition:WithinSizeRange":
					return RuleFieldURIType.ConditionWithinSizeRange;
				// Here the Exception group starts; each of its labels maps to the
				// Exception-prefixed member with the same suffix as the matching Condition label
				// above.
				case "Exception:Categories":
					return RuleFieldURIType.ExceptionCategories;
				case "Exception:ContainsBodyStrings":
					return RuleFieldURIType.ExceptionContainsBodyStrings;
				case "Exception:ContainsHeaderStrings":
					return RuleFieldURIType.ExceptionContainsHeaderStrings;
				case "Exception:ContainsRecipientStrings":
					return RuleFieldURIType.ExceptionContainsRecipientStrings;
				case "Exception:ContainsSenderStrings":
					return RuleFieldURIType.ExceptionContainsSenderStrings;
				case "Exception:ContainsSubjectOrBodyStrings":
					return RuleFieldURIType.ExceptionContainsSubjectOrBodyStrings;
				case "Exception:ContainsSubjectStrings":
					return RuleFieldURIType.ExceptionContainsSubjectStrings;
				case "Exception:FlaggedForAction":
					return RuleFieldURIType.ExceptionFlaggedForAction;
				case "Exception:FromAddresses":
					return RuleFieldURIType.ExceptionFromAddresses;
				case "Exception:FromConnectedAccounts":
					return RuleFieldURIType.ExceptionFromConnectedAccounts;
				case "Exception:HasAttachments":
					return RuleFieldURIType.ExceptionHasAttachments;
				case "Exception:Importance":
					return RuleFieldURIType.ExceptionImportance;
				case "Exception:IsApprovalRequest":
					return RuleFieldURIType.ExceptionIsApprovalRequest;
				case "Exception:IsAutomaticForward":
					return RuleFieldURIType.ExceptionIsAutomaticForward;
				case "Exception:IsAutomaticReply":
					return RuleFieldURIType.ExceptionIsAutomaticReply;
				case "Exception:IsEncrypted":
					return RuleFieldURIType.ExceptionIsEncrypted;
				case "Exception:IsMeetingRequest":
					return RuleFieldURIType.ExceptionIsMeetingRequest;
				case "Exception:IsMeetingResponse":
					return RuleFieldURIType.ExceptionIsMeetingResponse;
				case "Exception:IsNDR":
					return RuleFieldURIType.ExceptionIsNDR;
				case "Exception:IsPermissionControlled":
					return RuleFieldURIType.ExceptionIsPermissionControlled;
				case "Exception:IsReadReceipt":
					return RuleFieldURIType.ExceptionIsReadReceipt;
				case "Exception:IsSigned":
					return RuleFieldURIType.ExceptionIsSigned;
				case "Exception:IsVoicemail":
					return RuleFieldURIType.ExceptionIsVoicemail;
				case "Exception:ItemClasses":
					return RuleFieldURIType.ExceptionItemClasses;
				case "Exception:MessageClassifications":
					return RuleFieldURIType.ExceptionMessageClassifications;
				case "Exception:NotSentToMe":
					return RuleFieldURIType.ExceptionNotSentToMe;
				case "Exception:SentCcMe":
					return RuleFieldURIType.ExceptionSentCcMe;
				case "Exception:SentOnlyToMe":
					return RuleFieldURIType.ExceptionSentOnlyToMe;
				case "Exception:SentToAddresses":
					return RuleFieldURIType.ExceptionSentToAddresses;
				case "Exception:SentToMe":
					return RuleFieldURIType.ExceptionSentToMe;
				case "Exception:SentToOrCcMe":
					return RuleFieldURIType.ExceptionSentToOrCcMe;
				case "Exception:Sensitivity":
					return RuleFieldURIType.ExceptionSensitivity;
				case "Exception:WithinDateRange":
					return RuleFieldURIType.ExceptionWithinDateRange;
				case "Exception:WithinSizeRange":
					return RuleFieldURIType.ExceptionWithinSizeRange;
				// Action labels map the same way as conditions. "Action:StopProcessingRules"
				// returns ActionStopProcessingRules, and "StopProcessingRules" without the prefix
				// throws.
				case "Action:AssignCategories":
					return RuleFieldURIType.ActionAssignCategories;
				case "Action:CopyToFolder":
					return RuleFieldURIType.ActionCopyToFolder;
				case "Action:Delete":
					return RuleFieldURIType.ActionDelete;
				case "Action:ForwardAsAttachmentToRecipients":
					return RuleFieldURIType.ActionForwardAsAttachmentToRecipients;
				case "Action:ForwardToRecipients":
					return RuleFieldURIType.ActionForwardToRecipients;
				case "Action:MarkImportance":
					return RuleFieldURIType.ActionMarkImportance;
				case "Action:MarkAsRead":
					return RuleFieldURIType.ActionMarkAsRead;
				case "Action:MoveToFolder":
					return RuleFieldURIType.ActionMoveToFolder;
				case "Action:PermanentDelete":
					return RuleFieldURIType.ActionPermanentDelete;
				case "Action:RedirectToRecipients":
					return RuleFieldURIType.ActionRedirectToRecipients;
				case "Action:SendSMSAlertToRecipients":
					return RuleFieldURIType.ActionSendSMSAlertToRecipients;
				case "Action:ServerReplyWithMessage":
					return RuleFieldURIType.ActionServerReplyWithMessage;
				case "Action:StopProcessingRules":
					return RuleFieldURIType.ActionStopProcessingRules;
				// These four unprefixed labels follow the prefixed groups, but matching is by
				// equality, so their position changes nothing. "Conditions" and "Exceptions" are
				// separate from every "Condition:" and "Exception:" label.
				case "IsEnabled":
					return RuleFieldURIType.IsEnabled;
				case "IsInError":
					return RuleFieldURIType.IsInError;
				case "Conditions":
					return RuleFieldURIType.Conditions;
				case "Exceptions":
					return RuleFieldURIType.Exceptions;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'RuleFieldURIType'.", s));
			}
		}
	}
	internal class RuleValidationErrorCodeTypeParser
	{
		/// <summary>
		/// Parses a validation error code label. Returning a member means the code was recognised,
		/// even when that code itself reports an error such as "RuleNotFound". Only an unrecognised
		/// code throws, so a failed parse and a parsed error are different outcomes.
		/// </summary>
		public static RuleValidationErrorCodeType ParseRuleValidationErrorCodeType(string s)
		{
			switch (s)
			{
				// The capital pair "AD" is matched exactly; "AdOperationFailure" throws.
				case "ADOperationFailure":
					return RuleValidationErrorCodeType.ADOperationFailure;
				case "ConnectedAccountNotFound":
					return RuleValidationErrorCodeType.ConnectedAccountNotFound;
				case "CreateWithRuleId":
					return RuleValidationErrorCodeType.CreateWithRuleId;
				case "EmptyValueFound":
					return RuleValidationErrorCodeType.EmptyValueFound;
				case "DuplicatedPriority":
					return RuleValidationErrorCodeType.DuplicatedPriority;
				case "DuplicatedOperationOnTheSameRule":
					return RuleValidationErrorCodeType.DuplicatedOperationOnTheSameRule;
				case "FolderDoesNotExist":
					return RuleValidationErrorCodeType.FolderDoesNotExist;
				case "InvalidAddress":
					return RuleValidationErrorCodeType.InvalidAddress;
				case "InvalidDateRange":
					return RuleValidationErrorCodeType.InvalidDateRange;
				case "InvalidFolderId":
					return RuleValidationErrorCodeType.InvalidFolderId;
				case "InvalidSizeRange":
					return RuleValidationErrorCodeType.InvalidSizeRange;
				case "InvalidValue":
					return RuleValidationErrorCodeType.InvalidValue;
				case "MessageClassificationNotFound":
					return RuleValidationErrorCodeType.MessageClassificationNotFound;
				case "MissingAction":
					return RuleValidationErrorCodeType.MissingAction;
				case "MissingParameter":
					return RuleValidationErrorCodeType.MissingParameter;
				case "MissingRangeValue":
					return RuleValidationErrorCodeType.MissingRangeValue;
				case "NotSettable":
					return RuleValidationErrorCodeType.NotSettable;
				case "RecipientDoesNotExist":
					return RuleValidationErrorCodeType.RecipientDoesNotExist;
				case "RuleNotFound":
					return RuleValidationErrorCodeType.RuleNotFound;
				case "SizeLessThanZero":
					return RuleValidationErrorCodeType.SizeLessThanZero;
				case "StringValueTooBig":
					return RuleValidationErrorCodeType.StringValueTooBig;
				case "UnsupportedAddress":
					return RuleValidationErrorCodeType.UnsupportedAddress;
				case "UnexpectedError":
					return RuleValidationErrorCodeType.UnexpectedError;
				case "UnsupportedRule":
					return RuleValidationErrorCodeType.UnsupportedRule;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'RuleValidationErrorCodeType'.", s));
			}
		}
	}
	internal class FlaggedForActionTypeParser
	{
		/// <summary>
		/// Eleven labels, matched in full. "Reply" and "ReplyToAll" are separate; there is no
		/// prefix matching, so "ReplyToAll" never resolves to Reply. "FYI" must be all capitals,
		/// and "Fyi" throws.
		/// </summary>
		public static FlaggedForActionType ParseFlaggedForActionType(string s)
		{
			switch (s)
			{
				// "Any" is an ordinary label returning FlaggedForActionType.Any. It is not used
				// for unknown text, which still throws.
				case "Any":
					return FlaggedForActionType.Any;
				case "Call":
					return FlaggedForActionType.Call;
				case "DoNotForward":
					return FlaggedForActionType.DoNotForward;
				case "FollowUp":
					return FlaggedForActionType.FollowUp;
				case "FYI":
					return FlaggedForActionType.FYI;
				case "Forward":
					return FlaggedForActionType.Forward;
				case "NoResponseNecessary":
					return FlaggedForActionType.NoResponseNecessary;
				case "Read":
					return FlaggedForActionType.Read;
				case "Reply":
					return FlaggedForActionType.Reply;
				case "ReplyToAll":
					return FlaggedForActionType.ReplyToAll;
				case "Review":
					return FlaggedForActionType.Review;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FlaggedForActionType'.", s));
			}
		}
	}
	internal class ItemsChoiceType3Parser
	{
		/// <summary>
		/// Accepts the same five labels as ParseItemChoiceType but returns ItemsChoiceType3. The
		/// two methods are independent, so adding a label to one does not add it to the other.
		/// </summary>
		public static ItemsChoiceType3 ParseItemsChoiceType3(string s)
		{
			switch (s)
			{
				case "AllInternal":
					return ItemsChoiceType3.AllInternal;
				case "And":
					return ItemsChoiceType3.And;
				case "RecipientIs":
					return ItemsChoiceType3.RecipientIs;
				case "SenderDepartments":
					return ItemsChoiceType3.SenderDepartments;
				// "True" is matched as a label and returns the enum member, not a bool. "true" and
				// "TRUE" do not match and throw.
				case "True":
					return ItemsChoiceType3.True;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemsChoiceType3'.", s));
			}
		}
	}
	internal class ItemChoiceTypeParser
	{
		/// <summary>
		/// The same five labels as ParseItemsChoiceType3, but the return type is ItemChoiceType. A
		/// result from one method cannot stand in for the other without a conversion.
		/// </summary>
		public static ItemChoiceType ParseItemChoiceType(string s)
		{
			switch (s)
			{
				case "AllInternal":
					return ItemChoiceType.AllInternal;
				case "And":
					return ItemChoiceType.And;
				case "RecipientIs":
					return ItemChoiceType.RecipientIs;
				case "SenderDepartments":
					return ItemChoiceType.SenderDepartments;
				case "True":
					return ItemChoiceType.True;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemChoiceType'.", s));
			}
		}
	}
	internal class ProtectionRuleActionKindTypeParser
	{
		/// <summary>
		/// Only one label is accepted, so the call returns
		/// ProtectionRuleActionKindType.RightsProtectMessage or throws. In effect it also checks
		/// that the text equals that label exactly.
		/// </summary>
		public static ProtectionRuleActionKindType ParseProtectionRuleActionKindType(string s)
		{
			switch (s)
			{
				case "RightsProtectMessage":
					return ProtectionRuleActionKindType.RightsProtectMessage;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ProtectionRuleActionKindType'.", s));
			}
		}
	}
	internal class ReminderGroupTypeParser
	{
		/// <summary>
		/// Two labels. "Calendar" and "Task" return their members, and plurals or other casings
		/// throw.
		/// </summary>
		public static ReminderGroupType ParseReminderGroupType(string s)
		{
			switch (s)
			{
				case "Calendar":
					return ReminderGroupType.Calendar;
				case "Task":
					return ReminderGroupType.Task;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ReminderGroupType'.", s));
			}
		}
	}
	internal class UserConfigurationDictionaryObjectTypesTypeParser
	{
		/// <summary>
		/// Parses only the name of a value kind, such as "Integer32" or "StringArray", into its
		/// member. No value is read or converted here. Type names in another form, such as "Int32"
		/// or "string", throw.
		/// </summary>
		public static UserConfigurationDictionaryObjectTypesType ParseUserConfigurationDictionaryObjectTypesType(string s)
		{
			switch (s)
			{
				case "DateTime":
					return UserConfigurationDictionaryObjectTypesType.DateTime;
				case "Boolean":
					return UserConfigurationDictionaryObjectTypesType.Boolean;
				case "Byte":
					return UserConfigurationDictionaryObjectTypesType.Byte;
				case "String":
					return UserConfigurationDictionaryObjectTypesType.String;
				case "Integer32":
					return UserConfigurationDictionaryObjectTypesType.Integer32;
				case "UnsignedInteger32":
					return UserConfigurationDictionaryObjectTypesType.UnsignedInteger32;
				case "Integer64":
					return UserConfigurationDictionaryObjectTypesType.Integer64;
				case "UnsignedInteger64":
					return UserConfigurationDictionaryObjectTypesType.UnsignedInteger64;
				case "StringArray":
					return UserConfigurationDictionaryObjectTypesType.StringArray;
				case "ByteArray":
					return UserConfigurationDictionaryObjectTypesType.ByteArray;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UserConfigurationDictionaryObjectTypesType'.", s));
			}
		}
	}
	internal class InvalidRecipientResponseCodeTypeParser
	{
		/// <summary>
		/// Five response code labels. "OtherError" is itself listed and returned; it is not a
		/// catch-all for unknown codes, which throw.
		/// </summary>
		public static InvalidRecipientResponseCodeType ParseInvalidRecipientResponseCodeType(string s)
		{
			switch (s)
			{
				case "OtherError":
					return InvalidRecipientResponseCodeType.OtherError;
				case "RecipientOrganizationNotFederated":
					return InvalidRecipientResponseCodeType.RecipientOrganizationNotFederated;
				// The capitals "STS" must match exactly; "CannotObtainTokenFromSts" throws.
				case "CannotObtainTokenFromSTS":
					return InvalidRecipientResponseCodeType.CannotObtainTokenFromSTS;
				case "SystemPolicyBlocksSharingWithThisRecipient":
					return InvalidRecipientResponseCodeType.SystemPolicyBlocksSharingWithThisRecipient;
				case "RecipientOrganizationFederatedWithUnknownTokenIssuer":
					return InvalidRecipientResponseCodeType.RecipientOrganizationFederatedWithUnknownTokenIssuer;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'InvalidRecipientResponseCodeType'.", s));
			}
		}
	}
	internal class DistinguishedUserTypeParser
	{
		/// <summary>
		/// Two labels. "Default" returns DistinguishedUserType.Default only when sent explicitly,
		/// and any other text throws rather than falling back to it.
		/// </summary>
		public static DistinguishedUserType ParseDistinguishedUserType(string s)
		{
			switch (s)
			{
				case "Default":
					return DistinguishedUserType.Default;
				case "Anonymous":
					return DistinguishedUserType.Anonymous;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DistinguishedUserType'.", s));
			}
		}
	}
	internal class DelegateFolderPermissionLevelTypeParser
	{
		/// <summary>
		/// Five levels matched by exact text. "None" is a returned member rather than a fallback,
		/// and "Custom" parses like the rest. The parser does not rank the levels against each
		/// other.
		/// </summary>
		public static DelegateFolderPermissionLevelType ParseDelegateFolderPermissionLevelType(string s)
		{
			switch (s)
			{
				case "None":
					return DelegateFolderPermissionLevelType.None;
				case "Editor":
					return DelegateFolderPermissionLevelType.Editor;
				case "Reviewer":
					return DelegateFolderPermissionLevelType.Reviewer;
				case "Author":
					return DelegateFolderPermissionLevelType.Author;
				case "Custom":
					return DelegateFolderPermissionLevelType.Custom;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DelegateFolderPermissionLevelType'.", s));
			}
		}
	}
	internal class DeliverMeetingRequestsTypeParser
	{
		/// <summary>
		/// Four labels, each returning the member of the same name. The similar labels
		/// "DelegatesAndMe" and "DelegatesAndSendInformationToMe" are matched in full, so neither
		/// is taken for the other.
		/// </summary>
		public static DeliverMeetingRequestsType ParseDeliverMeetingRequestsType(string s)
		{
			switch (s)
			{
				case "DelegatesOnly":
					return DeliverMeetingRequestsType.DelegatesOnly;
				case "DelegatesAndMe":
					return DeliverMeetingRequestsType.DelegatesAndMe;
				case "DelegatesAndSendInformationToMe":
					return DeliverMeetingRequestsType.DelegatesAndSendInformationToMe;
				case "NoForward":
					return DeliverMeetingRequestsType.NoForward;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DeliverMeetingRequestsType'.", s));
			}
		}
	}
	internal class IdFormatTypeParser
	{
		/// <summary>
		/// Parses the name of an id format, not an id. "EntryId" and "HexEntryId" are distinct
		/// labels, and the input must equal one of the six in full.
		/// </summary>
		public static IdFormatType ParseIdFormatType(string s)
		{
			switch (s)
			{
				case "EwsLegacyId":
					return IdFormatType.EwsLegacyId;
				case "EwsId":
					return IdFormatType.EwsId;
				case "EntryId":
					return IdFormatType.EntryId;
				case "HexEntryId":
					return IdFormatType.HexEntryId;
				case "StoreId":
					return IdFormatType.StoreId;
				case "OwaId":
					return IdFormatType.OwaId;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'IdFormatType'.", s));
			}
		}
	}
	internal class ItemsChoiceType2Parser
	{
		/// <summary>
		/// Four labels: "Create", "Delete", "ReadFlagChange" and "Update". Casing must match, so
		/// "update" throws.
		/// </summary>
		public static ItemsChoiceType2 ParseItemsChoiceType2(string s)
		{
			switch (s)
			{
				case "Create":
					return ItemsChoiceType2.Create;
				case "Delete":
					return ItemsChoiceType2.Delete;
				case "ReadFlagChange":
					return ItemsChoiceType2.ReadFlagChange;
				case "Update":
					return ItemsChoiceType2.Update;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemsChoiceType2'.", s));
			}
		}
	}
	internal class CalendarPermissionReadAccessTypeParser
	{
		/// <summary>
		/// Four read-access labels. "None" returns a member rather than standing in for unknown
		/// text, and "TimeAndSubjectAndLocation" must be given in full.
		/// </summary>
		public static CalendarPermissionReadAccessType ParseCalendarPermissionReadAccessType(string s)
		{
			switch (s)
			{
				case "None":
					return CalendarPermissionReadAccessType.None;
				case "TimeOnly":
					return CalendarPermissionReadAccessType.TimeOnly;
				case "TimeAndSubjectAndLocation":
					return CalendarPermissionReadAccessType.TimeAndSubjectAndLocation;
				case "FullDetails":
					return CalendarPermissionReadAccessType.FullDetails;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CalendarPermissionReadAccessType'.", s));
			}
		}
	}
	internal class CalendarPermissionLevelTypeParser
	{
		/// <summary>
		/// Twelve level labels matched exactly. The parser assigns no order or ranking among them,
		/// so comparing levels is left to the caller.
		/// </summary>
		public static CalendarPermissionLevelType ParseCalendarPermissionLevelType(string s)
		{
			switch (s)
			{
				case "None":
					return CalendarPermissionLevelType.None;
				case "Owner":
					return CalendarPermissionLevelType.Owner;
				case "PublishingEditor":
					return CalendarPermissionLevelType.PublishingEditor;
				case "Editor":
					return CalendarPermissionLevelType.Editor;
				case "PublishingAuthor":
					return CalendarPermissionLevelType.PublishingAuthor;
				case "Author":
					return CalendarPermissionLevelType.Author;
				// The label is spelled "NoneditingAuthor" with a lower-case e, so
				// "NonEditingAuthor" throws.
				case "NoneditingAuthor":
					return CalendarPermissionLevelType.NoneditingAuthor;
				case "Reviewer":
					return CalendarPermissionLevelType.Reviewer;
				case "Contributor":
					return CalendarPermissionLevelType.Contributor;
				case "FreeBusyTimeOnly":
					return CalendarPermissionLevelType.FreeBusyTimeOnly;
				case "FreeBusyTimeAndSubjectAndLocation":
					return CalendarPermissionLevelType.FreeBusyTimeAndSubjectAndLocation;
				case "Custom":
					return CalendarPermissionLevelType.Custom;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CalendarPermissionLevelType'.", s));
			}
		}
	}
	internal class PermissionActionTypeParser
	{
		/// <summary>
		/// Three labels. "None", "Owned" and "All" each return their member, and any other text,
		/// including null, reaches the throwing default branch.
		/// </summary>
		public static PermissionActionType ParsePermissionActionType(string s)
		{
			switch (s)
			{
				case "None":
					return PermissionActionType.None;
				case "Owned":
					return PermissionActionType.Owned;
				case "All":
					return PermissionActionType.All;
				default:
					throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PermissionActionType'.", s));
			}
		}
	}
}
