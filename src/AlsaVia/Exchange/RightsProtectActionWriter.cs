/*
 * Writes the text "RightsProtectMessage" for ProtectionRuleActionKindType.RightsProtectMessage and
 * throws ArgumentOutOfRangeException for any other value.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class RightsProtectActionWriter
    {
        public static void WriteProtectionRuleActionKind(XmlWriter writer, ProtectionRuleActionKindType value)
        {
            // With a single accepted member, an equality check replaces the switch. The check runs
            // first, so a rejected value writes nothing.
            if (value != ProtectionRuleActionKindType.RightsProtectMessage)
            {
                throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
            writer.WriteValue("RightsProtectMessage");
        }
    }
}
