/*
 * Writes a RuleValidationErrorCodeType as XML text through XmlWriter.WriteValue. Each of the
 * twenty-four listed members maps to a string spelled exactly as its name. Any other value throws
 * ArgumentOutOfRangeException before anything is written. The method only converts the code to
 * text; it performs none of the checks the names describe.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class RuleValidationErrorCodeWriter
    {
        /// <summary>
        /// Writes text only at the writer's current position and never opens or closes an element
        /// or attribute, so the caller frames it. The method holds no state and has no effect other
        /// than the one write or the exception. When the value is rejected, the writer is not
        /// touched, so no partial text appears.
        /// </summary>
        public static void WriteRuleValidationErrorCode(XmlWriter writer, RuleValidationErrorCodeType value)
        {
            // The cases are not in strict alphabetical order, for example UnsupportedAddress comes
            // before UnexpectedError. That order does not change the result, because the labels
            // are distinct constants and exactly one can match.
            switch (value)
            {
                // The capital "AD" prefix is kept exactly as in the member name, so the text is
                // "ADOperationFailure".
                case RuleValidationErrorCodeType.ADOperationFailure:
                    writer.WriteValue("ADOperationFailure");
                    return;
                case RuleValidationErrorCodeType.ConnectedAccountNotFound:
                    writer.WriteValue("ConnectedAccountNotFound");
                    return;
                case RuleValidationErrorCodeType.CreateWithRuleId:
                    writer.WriteValue("CreateWithRuleId");
                    return;
                case RuleValidationErrorCodeType.EmptyValueFound:
                    writer.WriteValue("EmptyValueFound");
                    return;
                // DuplicatedPriority and the next case are separate codes with separate strings;
                // one never stands in for the other.
                case RuleValidationErrorCodeType.DuplicatedPriority:
                    writer.WriteValue("DuplicatedPriority");
                    return;
                case RuleValidationErrorCodeType.DuplicatedOperationOnTheSameRule:
                    writer.WriteValue("DuplicatedOperationOnTheSameRule");
                    return;
                case RuleValidationErrorCodeType.FolderDoesNotExist:
                    writer.WriteValue("FolderDoesNotExist");
                    return;
                case RuleValidationErrorCodeType.InvalidAddress:
                    writer.WriteValue("InvalidAddress");
                    return;
                case RuleValidationErrorCodeType.InvalidDateRange:
                    writer.WriteValue("InvalidDateRange");
                    return;
                case RuleValidationErrorCodeType.InvalidFolderId:
                    writer.WriteValue("InvalidFolderId");
                    return;
                case RuleValidationErrorCodeType.InvalidSizeRange:
                    writer.WriteValue("InvalidSizeRange");
                    return;
                case RuleValidationErrorCodeType.InvalidValue:
                    writer.WriteValue("InvalidValue");
                    return;
                case RuleValidationErrorCodeType.MessageClassificationNotFound:
                    writer.WriteValue("MessageClassificationNotFound");
                    return;
                case RuleValidationErrorCodeType.MissingAction:
                    writer.WriteValue("MissingAction");
                    return;
                case RuleValidationErrorCodeType.MissingParameter:
                    writer.WriteValue("MissingParameter");
                    return;
                case RuleValidationErrorCodeType.MissingRangeValue:
                    writer.WriteValue("MissingRangeValue");
                    return;
                case RuleValidationErrorCodeType.NotSettable:
                    writer.WriteValue("NotSettable");
                    return;
                case RuleValidationErrorCodeType.RecipientDoesNotExist:
                    writer.WriteValue("RecipientDoesNotExist");
                    return;
                case RuleValidationErrorCodeType.RuleNotFound:
                    writer.WriteValue("RuleNotFound");
                    return;
                // Only the code's name is written. No size is compared here, so the method never
                // checks whether any size is below zero.
                case RuleValidationErrorCodeType.SizeLessThanZero:
                    writer.WriteValue("SizeLessThanZero");
                    return;
                case RuleValidationErrorCodeType.StringValueTooBig:
                    writer.WriteValue("StringValueTooBig");
                    return;
                case RuleValidationErrorCodeType.UnsupportedAddress:
                    writer.WriteValue("UnsupportedAddress");
                    return;
                // UnexpectedError is an ordinary case that writes its own text. Unknown enum
                // values do not map to it; they throw instead.
                case RuleValidationErrorCodeType.UnexpectedError:
                    writer.WriteValue("UnexpectedError");
                    return;
                case RuleValidationErrorCodeType.UnsupportedRule:
                    writer.WriteValue("UnsupportedRule");
                    return;
                default:
                    // Catches any member without a case and any integer cast to the enum. For
                    // example, (RuleValidationErrorCodeType)500, if no member has that number,
                    // produces "Argument value '500' is out of range of valid values."
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
