/*
 * Converts a reason label to PredictedActionReasonType through a static switch whose labels are
 * long compound words matched exactly and case-sensitively. Nothing is stored between calls. Any
 * label not listed, null included, throws InvalidOperationException instead of falling back to
 * None.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PredictedActionReasonType enums
    internal class PredictedActionReasonParser
    {
        public PredictedActionReasonParser() { }

        public static PredictedActionReasonType ParsePredictedActionReason(string value)
        {
            switch (value)
            {
                // "None" maps to None only as that exact word; an empty string is not treated as
                // None.
                case "None":
                    return PredictedActionReasonType.None;
                case "ConversationStarterIsYou":
                    return PredictedActionReasonType.ConversationStarterIsYou;
                case "OnlyRecipient":
                    return PredictedActionReasonType.OnlyRecipient;
                case "ConversationContributions":
                    return PredictedActionReasonType.ConversationContributions;
                case "MarkedImportantBySender":
                    return PredictedActionReasonType.MarkedImportantBySender;
                // Sender labels differ by their tails, so "SenderIsManager",
                // "SenderIsInManagementChain" and "SenderIsDirectReport" never match one another,
                // and a shorter "SenderIs" matches none.
                case "SenderIsManager":
                    return PredictedActionReasonType.SenderIsManager;
                case "SenderIsInManagementChain":
                    return PredictedActionReasonType.SenderIsInManagementChain;
                case "SenderIsDirectReport":
                    return PredictedActionReasonType.SenderIsDirectReport;
                case "ActionBasedOnSender":
                    return PredictedActionReasonType.ActionBasedOnSender;
                // "NameOnToLine" and "NameOnCcLine" need the exact casing "To" and "Cc", so
                // "NameOnCCLine" throws.
                case "NameOnToLine":
                    return PredictedActionReasonType.NameOnToLine;
                case "NameOnCcLine":
                    return PredictedActionReasonType.NameOnCcLine;
                case "ManagerPosition":
                    return PredictedActionReasonType.ManagerPosition;
                case "ReplyToAMessageFromMe":
                    return PredictedActionReasonType.ReplyToAMessageFromMe;
                case "PreviouslyFlagged":
                    return PredictedActionReasonType.PreviouslyFlagged;
                case "ActionBasedOnRecipients":
                    return PredictedActionReasonType.ActionBasedOnRecipients;
                case "ActionBasedOnSubjectWords":
                    return PredictedActionReasonType.ActionBasedOnSubjectWords;
                // This label repeats "BasedOn", and the input must repeat it too:
                // "ActionBasedOnBodyWords" reaches the default branch and throws.
                case "ActionBasedOnBasedOnBodyWords":
                    return PredictedActionReasonType.ActionBasedOnBasedOnBodyWords;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PredictedActionReasonType'.", value));
            }
        }
    }
}
