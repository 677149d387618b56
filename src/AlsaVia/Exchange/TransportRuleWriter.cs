/*
 * Serializes one rule. Name, UserOverridable (from IsEnabled) and Priority are written as plain
 * values. An optional Condition follows through RuleConditionWriter and an optional Action through
 * RuleActionWriter. RuleSettingsWriter uses it for each element of its Rules list.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class TransportRuleWriter : ElementWriter<ProtectionRule>
    {
        private RuleConditionWriter conditionWriter;

        private RuleActionWriter actionWriter;

        public TransportRuleWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static TransportRuleWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            TransportRuleWriter instance = NamespacedObjectRegistry.FindObject<TransportRuleWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TransportRuleWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionRule rule)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The three scalars are always written, using NameOnly options, and rule must be
            // non-null.
            ValueWriter.WriteString(writer, rule.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteBoolean(writer, rule.IsEnabled, "UserOverridable", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteInt(writer, rule.Priority, "Priority", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // Condition and Action are each skipped when null, so a rule can carry neither, one or
            // both.
            if (rule.Condition != null)
            {
                this.conditionWriter = RuleConditionWriter.GetOrCreate("Condition", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.conditionWriter.WriteXml(writer, rule.Condition);
            }
            if (rule.Action != null)
            {
                this.actionWriter = RuleActionWriter.GetOrCreate("Action", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.actionWriter.WriteXml(writer, rule.Action);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
