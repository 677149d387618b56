/*
 * Writes an ItemChoiceType value as XML text equal to the member's name for its five listed
 * members. Any other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class RuleExceptionChoiceWriter
    {
        /// <summary>
        /// Emits text only, so the enclosing element or attribute is the caller's job.
        /// </summary>
        public static void WriteRuleExceptionChoice(XmlWriter writer, ItemChoiceType value)
        {
            // The strings are identical to those RuleConditionChoiceWriter writes for
            // ItemsChoiceType3; only the parameter's enum type differs.
            switch (value)
            {
                case ItemChoiceType.AllInternal:
                    writer.WriteValue("AllInternal");
                    return;
                case ItemChoiceType.And:
                    writer.WriteValue("And");
                    return;
                case ItemChoiceType.RecipientIs:
                    writer.WriteValue("RecipientIs");
                    return;
                case ItemChoiceType.SenderDepartments:
                    writer.WriteValue("SenderDepartments");
                    return;
                case ItemChoiceType.True:
                    writer.WriteValue("True");
                    return;
                default:
                    // Cast integers that match no case also land here, and the message shows the
                    // number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
