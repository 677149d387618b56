/*
 * Writes an ItemsChoiceType3 value as XML text equal to the member's name for its five listed
 * members. Any other value throws ArgumentOutOfRangeException without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class RuleConditionChoiceWriter
    {
        /// <summary>
        /// Emits only text at the writer's current position; the caller must open and close the
        /// surrounding element or attribute.
        /// </summary>
        public static void WriteRuleConditionChoice(XmlWriter writer, ItemsChoiceType3 value)
        {
            // RuleExceptionChoiceWriter produces the same five strings, but from ItemChoiceType,
            // so the two methods are not interchangeable.
            switch (value)
            {
                case ItemsChoiceType3.AllInternal:
                    writer.WriteValue("AllInternal");
                    return;
                case ItemsChoiceType3.And:
                    writer.WriteValue("And");
                    return;
                case ItemsChoiceType3.RecipientIs:
                    writer.WriteValue("RecipientIs");
                    return;
                case ItemsChoiceType3.SenderDepartments:
                    writer.WriteValue("SenderDepartments");
                    return;
                case ItemsChoiceType3.True:
                    writer.WriteValue("True");
                    return;
                default:
                    // Reached before any write, leaving the output unchanged.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
