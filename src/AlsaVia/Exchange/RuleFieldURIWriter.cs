/*
 * Converts a RuleFieldURIType into the text that names a rule field and writes it with
 * XmlWriter.WriteValue at the writer's current position. Nine cases write plain names such as
 * RuleId or Conditions. The Condition, Exception and Action members write a prefix, a colon and
 * the rest of the name, so ConditionHasAttachments becomes "Condition:HasAttachments". The caller
 * must have opened the element or attribute that holds the value, and any value without a case
 * throws ArgumentOutOfRangeException before writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class RuleFieldURIWriter
    {
        /// <summary>
        /// The constructor is empty and the class has no fields; WriteRuleFieldURI is static and
        /// keeps no state between calls.
        /// </summary>
        public RuleFieldURIWriter()
        {
        }

        public static void WriteRuleFieldURI(XmlWriter writer, RuleFieldURIType value)
        {
            // current is a copy of the enum value, so the switch and the exception message work on
            // the same value.
            RuleFieldURIType current = value;
            switch (current)
            {
            // Any value without a case ends here, including a rule field member added to the enum
            // but not given a case. The switch is not checked for completeness at compile time, so
            // such a gap shows only when that value is written.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // The first five cases write names with no prefix or colon. The literal is the member
            // name unchanged, so RuleId writes "RuleId".
            case RuleFieldURIType.RuleId:
                {
                    writer.WriteValue("RuleId");
                    break;
                }
            // DisplayName and Priority are written as their bare names; Priority is written as the
            // word itself, not as any number.
            case RuleFieldURIType.DisplayName:
                {
                    writer.WriteValue("DisplayName");
                    break;
                }
            case RuleFieldURIType.Priority:
                {
                    writer.WriteValue("Priority");
                    break;
                }
            // IsNotSupported is a field name like the others and is written as text; reaching this
            // case does not itself raise an error.
            case RuleFieldURIType.IsNotSupported:
                {
                    writer.WriteValue("IsNotSupported");
                    break;
                }
            // Actions, plural and with no colon, writes a different string from the thirteen
            // Action: cases below, so the two kinds of value never produce the same text.
            case RuleFieldURIType.Actions:
                {
                    writer.WriteValue("Actions");
                    break;
                }
            // From here a colon goes after the leading word of the member name:
            // ConditionCategories keeps every letter and gains a colon, giving
            // "Condition:Categories". Each literal spells out this form rather than computing it,
            // so a new Condition member needs its own literal in the same form. WriteValue writes
            // the colon as plain text, not as a namespace prefix.
            case RuleFieldURIType.ConditionCategories:
                {
                    writer.WriteValue("Condition:Categories");
                    break;
                }
            // The Contains cases each end in Strings and stay distinct.
            // ConditionContainsSubjectOrBodyStrings and ConditionContainsSubjectStrings write
            // different text even though one name contains most of the other.
            case RuleFieldURIType.ConditionContainsBodyStrings:
                {
                    writer.WriteValue("Condition:ContainsBodyStrings");
                    break;
                }
            case RuleFieldURIType.ConditionContainsHeaderStrings:
                {
                    writer.WriteValue("Condition:ContainsHeaderStrings");
                    break;
                }
            case RuleFieldURIType.ConditionContainsRecipientStrings:
                {
                    writer.WriteValue("Condition:ContainsRecipientStrings");
                    break;
                }
            case RuleFieldURIType.ConditionContainsSenderStrings:
                {
                    writer.WriteValue("Condition:ContainsSenderStrings");
                    break;
                }
            case RuleFieldURIType.ConditionContainsSubjectOrBodyStrings:
                {
                    writer.WriteValue("Condition:ContainsSubjectOrBodyStrings");
                    break;
                }
            case RuleFieldURIType.ConditionContainsSubjectStrings:
                {
                    writer.WriteValue("Condition:ContainsSubjectStrings");
                    break;
                }
            // FlaggedForAction, FromAddresses and FromConnectedAccounts keep their casing after
            // the colon, for example "Condition:FromConnectedAccounts".
            case RuleFieldURIType.ConditionFlaggedForAction:
                {
                    writer.WriteValue("Condition:FlaggedForAction");
                    break;
                }
            case RuleFieldURIType.ConditionFromAddresses:
                {
                    writer.WriteValue("Condition:FromAddresses");
                    break;
                }
            case RuleFieldURIType.ConditionFromConnectedAccounts:
                {
                    writer.WriteValue("Condition:FromConnectedAccounts");
                    break;
                }
            case RuleFieldURIType.ConditionHasAttachments:
                {
                    writer.WriteValue("Condition:HasAttachments");
                    break;
                }
            // Writes the field name "Condition:Importance" only; no importance level is part of
            // this string.
            case RuleFieldURIType.ConditionImportance:
                {
                    writer.WriteValue("Condition:Importance");
                    break;
                }
            case RuleFieldURIType.ConditionIsApprovalRequest:
                {
                    writer.WriteValue("Condition:IsApprovalRequest");
                    break;
                }
            // The Is cases put the colon between Condition and Is, so ConditionIsAutomaticReply
            // becomes "Condition:IsAutomaticReply", not "ConditionIs:AutomaticReply".
            case RuleFieldURIType.ConditionIsAutomaticForward:
                {
                    writer.WriteValue("Condition:IsAutomaticForward");
                    break;
                }
            case RuleFieldURIType.ConditionIsAutomaticReply:
                {
                    writer.WriteValue("Condition:IsAutomaticReply");
                    break;
                }
            case RuleFieldURIType.ConditionIsEncrypted:
                {
                    writer.WriteValue("Condition:IsEncrypted");
                    break;
                }
            case RuleFieldURIType.ConditionIsMeetingRequest:
                {
                    writer.WriteValue("Condition:IsMeetingRequest");
                    break;
                }
            case RuleFieldURIType.ConditionIsMeetingResponse:
                {
                    writer.WriteValue("Condition:IsMeetingResponse");
                    break;
                }
            // The capitals NDR are kept as written, giving "Condition:IsNDR"; the Exception case
            // below uses the same suffix.
            case RuleFieldURIType.ConditionIsNDR:
                {
                    writer.WriteValue("Condition:IsNDR");
                    break;
                }
            case RuleFieldURIType.ConditionIsPermissionControlled:
                {
                    writer.WriteValue("Condition:IsPermissionControlled");
                    break;
                }
            case RuleFieldURIType.ConditionIsReadReceipt:
                {
                    writer.WriteValue("Condition:IsReadReceipt");
                    break;
                }
            case RuleFieldURIType.ConditionIsSigned:
                {
                    writer.WriteValue("Condition:IsSigned");
                    break;
                }
            case RuleFieldURIType.ConditionIsVoicemail:
                {
                    writer.WriteValue("Condition:IsVoicemail");
                    break;
                }
            // ItemClasses and MessageClassifications are separate values with separate literals
            // after the Condition: prefix.
            case RuleFieldURIType.ConditionItemClasses:
                {
                    writer.WriteValue("Condition:ItemClasses");
                    break;
                }
            case RuleFieldURIType.ConditionMessageClassifications:
                {
                    writer.WriteValue("Condition:MessageClassifications");
                    break;
                }
            // The recipient cases NotSentToMe, SentCcMe, SentOnlyToMe, SentToAddresses, SentToMe
            // and SentToOrCcMe each write their own string; none of them is written as a
            // combination of the others.
            case RuleFieldURIType.ConditionNotSentToMe:
                {
                    writer.WriteValue("Condition:NotSentToMe");
                    break;
                }
            case RuleFieldURIType.ConditionSentCcMe:
                {
                    writer.WriteValue("Condition:SentCcMe");
                    break;
                }
            case RuleFieldURIType.ConditionSentOnlyToMe:
                {
                    writer.WriteValue("Condition:SentOnlyToMe");
                    break;
                }
            case RuleFieldURIType.ConditionSentToAddresses:
                {
                    writer.WriteValue("Condition:SentToAddresses");
                    break;
                }
            case RuleFieldURIType.ConditionSentToMe:
                {
                    writer.WriteValue("Condition:SentToMe");
                    break;
                }
            case RuleFieldURIType.ConditionSentToOrCcMe:
                {
                    writer.WriteValue("Condition:SentToOrCcMe");
                    break;
                }
            case RuleFieldURIType.ConditionSensitivity:
                {
                    writer.WriteValue("Condition:Sensitivity");
                    break;
                }
            // WithinDateRange and WithinSizeRange close the Condition group; the string names only
            // the field and carries no date or size bounds.
            case RuleFieldURIType.ConditionWithinDateRange:
                {
                    writer.WriteValue("Condition:WithinDateRange");
                    break;
                }
            case RuleFieldURIType.ConditionWithinSizeRange:
                {
                    writer.WriteValue("Condition:WithinSizeRange");
                    break;
                }
            // The Exception group repeats the 34 Condition suffixes in the same order with
            // Exception: as the prefix, so ExceptionCategories writes "Exception:Categories".
            // Keeping the two lists aligned makes a missing counterpart easy to spot.
            case RuleFieldURIType.ExceptionCategories:
                {
                    writer.WriteValue("Exception:Categories");
                    break;
                }
            case RuleFieldURIType.ExceptionContainsBodyStrings:
                {
                    writer.WriteValue("Exception:ContainsBodyStrings");
                    break;
                }
            case RuleFieldURIType.ExceptionContainsHeaderStrings:
                {
                    writer.WriteValue("Exception:ContainsHeaderStrings");
                    break;
                }
            case RuleFieldURIType.ExceptionContainsRecipientStrings:
                {
                    writer.WriteValue("Exception:ContainsRecipientStrings");
                    break;
                }
            case RuleFieldURIType.ExceptionContainsSenderStrings:
                {
                    writer.WriteValue("Exception:ContainsSenderStrings");
                    break;
                }
            // As in the Condition group, ExceptionContainsSubjectOrBodyStrings and
            // ExceptionContainsSubjectStrings map to two different strings.
            case RuleFieldURIType.ExceptionContainsSubjectOrBodyStrings:
                {
                    writer.WriteValue("Exception:ContainsSubjectOrBodyStrings");
                    break;
                }
            case RuleFieldURIType.ExceptionContainsSubjectStrings:
                {
                    writer.WriteValue("Exception:ContainsSubjectStrings");
                    break;
                }
            case RuleFieldURIType.ExceptionFlaggedForAction:
                {
                    writer.WriteValue("Exception:FlaggedForAction");
                    break;
                }
            case RuleFieldURIType.ExceptionFromAddresses:
                {
                    writer.WriteValue("Exception:FromAddresses");
                    break;
                }
            case RuleFieldURIType.ExceptionFromConnectedAccounts:
                {
                    writer.WriteValue("Exception:FromConnectedAccounts");
                    break;
                }
            case RuleFieldURIType.ExceptionHasAttachments:
                {
                    writer.WriteValue("Exception:HasAttachments");
                    break;
                }
            case RuleFieldURIType.ExceptionImportance:
                {
                    writer.WriteValue("Exception:Importance");
                    break;
                }
            case RuleFieldURIType.ExceptionIsApprovalRequest:
                {
                    writer.WriteValue("Exception:IsApprovalRequest");
                    break;
                }
            case RuleFieldURIType.ExceptionIsAutomaticForward:
                {
                    writer.WriteValue("Exception:IsAutomaticForward");
                    break;
                }
            case RuleFieldURIType.ExceptionIsAutomaticReply:
                {
                    writer.WriteValue("Exception:IsAutomaticReply");
                    break;
                }
            case RuleFieldURIType.ExceptionIsEncrypted:
                {
                    writer.WriteValue("Exception:IsEncrypted");
                    break;
                }
            case RuleFieldURIType.ExceptionIsMeetingRequest:
                {
                    writer.WriteValue("Exception:IsMeetingRequest");
                    break;
                }
            case RuleFieldURIType.ExceptionIsMeetingResponse:
                {
                    writer.WriteValue("Exception:IsMeetingResponse");
                    break;
                }
            // Writes "Exception:IsNDR", keeping the capitals of the suffix exactly as in the
            // Condition case.
            case RuleFieldURIType.ExceptionIsNDR:
                {
                    writer.WriteValue("Exception:IsNDR");
                    break;
                }
            case RuleFieldURIType.ExceptionIsPermissionControlled:
                {
                    writer.WriteValue("Exception:IsPermissionControlled");
                    break;
                }
            case RuleFieldURIType.ExceptionIsReadReceipt:
                {
                    writer.WriteValue("Exception:IsReadReceipt");
                    break;
                }
            case RuleFieldURIType.ExceptionIsSigned:
                {
                    writer.WriteValue("Exception:IsSigned");
                    break;
                }
            case RuleFieldURIType.ExceptionIsVoicemail:
                {
                    writer.WriteValue("Exception:IsVoicemail");
                    break;
                }
            case RuleFieldURIType.ExceptionItemClasses:
                {
                    writer.WriteValue("Exception:ItemClasses");
                    break;
                }
            case RuleFieldURIType.ExceptionMessageClassifications:
                {
                    writer.WriteValue("Exception:MessageClassifications");
                    break;
                }
            // The recipient exceptions mirror the Condition recipient cases one for one, each with
            // the Exception: prefix, for example "Exception:SentToOrCcMe".
            case RuleFieldURIType.ExceptionNotSentToMe:
                {
                    writer.WriteValue("Exception:NotSentToMe");
                    break;
                }
            case RuleFieldURIType.ExceptionSentCcMe:
                {
                    writer.WriteValue("Exception:SentCcMe");
                    break;
                }
            case RuleFieldURIType.ExceptionSentOnlyToMe:
                {
                    writer.WriteValue("Exception:SentOnlyToMe");
                    break;
                }
            case RuleFieldURIType.ExceptionSentToAddresses:
                {
                    writer.WriteValue("Exception:SentToAddresses");
                    break;
                }
            case RuleFieldURIType.ExceptionSentToMe:
                {
                    writer.WriteValue("Exception:SentToMe");
                    break;
                }
            case RuleFieldURIType.ExceptionSentToOrCcMe:
                {
                    writer.WriteValue("Exception:SentToOrCcMe");
                    break;
                }
            case RuleFieldURIType.ExceptionSensitivity:
                {
                    writer.WriteValue("Exception:Sensitivity");
                    break;
                }
            case RuleFieldURIType.ExceptionWithinDateRange:
                {
                    writer.WriteValue("Exception:WithinDateRange");
                    break;
                }
            // This is the last Exception case; the cases after it switch to the Action: prefix.
            case RuleFieldURIType.ExceptionWithinSizeRange:
                {
                    writer.WriteValue("Exception:WithinSizeRange");
                    break;
                }
            // The thirteen Action cases use Action: as the prefix, so ActionAssignCategories
            // writes "Action:AssignCategories". Their suffixes are not mirrored by the Condition
            // or Exception cases.
            case RuleFieldURIType.ActionAssignCategories:
                {
                    writer.WriteValue("Action:AssignCategories");
                    break;
                }
            case RuleFieldURIType.ActionCopyToFolder:
                {
                    writer.WriteValue("Action:CopyToFolder");
                    break;
                }
            // Action:Delete and Action:PermanentDelete below are two distinct values with distinct
            // strings, so one is never written for the other.
            case RuleFieldURIType.ActionDelete:
                {
                    writer.WriteValue("Action:Delete");
                    break;
                }
            // ForwardAsAttachmentToRecipients and ForwardToRecipients differ only in the
            // AsAttachment part; each case writes its full suffix, so both stay distinguishable.
            case RuleFieldURIType.ActionForwardAsAttachmentToRecipients:
                {
                    writer.WriteValue("Action:ForwardAsAttachmentToRecipients");
                    break;
                }
            case RuleFieldURIType.ActionForwardToRecipients:
                {
                    writer.WriteValue("Action:ForwardToRecipients");
                    break;
                }
            case RuleFieldURIType.ActionMarkImportance:
                {
                    writer.WriteValue("Action:MarkImportance");
                    break;
                }
            // MarkImportance and MarkAsRead are separate values; the casing after the colon
            // follows the member name, giving "Action:MarkAsRead".
            case RuleFieldURIType.ActionMarkAsRead:
                {
                    writer.WriteValue("Action:MarkAsRead");
                    break;
                }
            // Action:MoveToFolder and Action:CopyToFolder above are distinct strings, so a move
            // and a copy are never written alike.
            case RuleFieldURIType.ActionMoveToFolder:
                {
                    writer.WriteValue("Action:MoveToFolder");
                    break;
                }
            case RuleFieldURIType.ActionPermanentDelete:
                {
                    writer.WriteValue("Action:PermanentDelete");
                    break;
                }
            // RedirectToRecipients writes a string distinct from both Forward cases above.
            case RuleFieldURIType.ActionRedirectToRecipients:
                {
                    writer.WriteValue("Action:RedirectToRecipients");
                    break;
                }
            // The capitals SMS are kept in the written text, giving
            // "Action:SendSMSAlertToRecipients".
            case RuleFieldURIType.ActionSendSMSAlertToRecipients:
                {
                    writer.WriteValue("Action:SendSMSAlertToRecipients");
                    break;
                }
            case RuleFieldURIType.ActionServerReplyWithMessage:
                {
                    writer.WriteValue("Action:ServerReplyWithMessage");
                    break;
                }
            // This is the last Action case; the remaining cases return to unprefixed names.
            case RuleFieldURIType.ActionStopProcessingRules:
                {
                    writer.WriteValue("Action:StopProcessingRules");
                    break;
                }
            // IsEnabled and IsInError are written without a prefix, like IsNotSupported near the
            // top, so an Is name alone does not place a value in the Condition or Exception group.
            case RuleFieldURIType.IsEnabled:
                {
                    writer.WriteValue("IsEnabled");
                    break;
                }
            case RuleFieldURIType.IsInError:
                {
                    writer.WriteValue("IsInError");
                    break;
                }
            // Conditions and Exceptions, plural and without a colon, write different strings from
            // every Condition: and Exception: case above.
            case RuleFieldURIType.Conditions:
                {
                    writer.WriteValue("Conditions");
                    break;
                }
            // This final case completes the switch: nine unprefixed names, 34 Condition strings,
            // 34 Exception strings and 13 Action strings.
            case RuleFieldURIType.Exceptions:
                {
                    writer.WriteValue("Exceptions");
                    break;
                }
            }
        }
    }
}
