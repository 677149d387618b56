/*
 * Turns a PredictedActionReasonType into its text and writes it with XmlWriter.WriteValue at the
 * writer's current position. The switch has seventeen cases, each passing a literal equal to its
 * member name, and it rejects any other value with ArgumentOutOfRangeException before writing. The
 * caller opens and closes the element or attribute around the value.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class PredictedActionReasonWriter
    {
        /// <summary>
        /// The constructor is empty on a class with no fields; WritePredictedActionReason is static
        /// and needs no instance.
        /// </summary>
        public PredictedActionReasonWriter()
        {
        }

        public static void WritePredictedActionReason(XmlWriter writer, PredictedActionReasonType value)
        {
            PredictedActionReasonType current = value;
            switch (current)
            {
            // Only values without a case land here; the message text includes the rejected value,
            // so the failing member can be identified.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // None is written as the text "None", so a value meaning no reason still produces
            // output instead of an exception.
            case PredictedActionReasonType.None:
                {
                    writer.WriteValue("None");
                    break;
                }
            case PredictedActionReasonType.ConversationStarterIsYou:
                {
                    writer.WriteValue("ConversationStarterIsYou");
                    break;
                }
            case PredictedActionReasonType.OnlyRecipient:
                {
                    writer.WriteValue("OnlyRecipient");
                    break;
                }
            case PredictedActionReasonType.ConversationContributions:
                {
                    writer.WriteValue("ConversationContributions");
                    break;
                }
            case PredictedActionReasonType.MarkedImportantBySender:
                {
                    writer.WriteValue("MarkedImportantBySender");
                    break;
                }
            // SenderIsManager, SenderIsInManagementChain and SenderIsDirectReport are three
            // separate values, and each writes its full name, so none is folded into another.
            case PredictedActionReasonType.SenderIsManager:
                {
                    writer.WriteValue("SenderIsManager");
                    break;
                }
            case PredictedActionReasonType.SenderIsInManagementChain:
                {
                    writer.WriteValue("SenderIsInManagementChain");
                    break;
                }
            case PredictedActionReasonType.SenderIsDirectReport:
                {
                    writer.WriteValue("SenderIsDirectReport");
                    break;
                }
            case PredictedActionReasonType.ActionBasedOnSender:
                {
                    writer.WriteValue("ActionBasedOnSender");
                    break;
                }
            // NameOnToLine and NameOnCcLine keep their exact casing, for example Cc with a
            // lowercase c.
            case PredictedActionReasonType.NameOnToLine:
                {
                    writer.WriteValue("NameOnToLine");
                    break;
                }
            case PredictedActionReasonType.NameOnCcLine:
                {
                    writer.WriteValue("NameOnCcLine");
                    break;
                }
            case PredictedActionReasonType.ManagerPosition:
                {
                    writer.WriteValue("ManagerPosition");
                    break;
                }
            case PredictedActionReasonType.ReplyToAMessageFromMe:
                {
                    writer.WriteValue("ReplyToAMessageFromMe");
                    break;
                }
            case PredictedActionReasonType.PreviouslyFlagged:
                {
                    writer.WriteValue("PreviouslyFlagged");
                    break;
                }
            case PredictedActionReasonType.ActionBasedOnRecipients:
                {
                    writer.WriteValue("ActionBasedOnRecipients");
                    break;
                }
            case PredictedActionReasonType.ActionBasedOnSubjectWords:
                {
                    writer.WriteValue("ActionBasedOnSubjectWords");
                    break;
                }
            // The literal here matches the member name character for character, including its
            // repeated BasedOn, so this value writes "ActionBasedOnBasedOnBodyWords".
            case PredictedActionReasonType.ActionBasedOnBasedOnBodyWords:
                {
                    writer.WriteValue("ActionBasedOnBasedOnBodyWords");
                    break;
                }
            }
        }
    }
}
