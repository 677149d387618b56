/*
 * Serializes rule settings in a fixed order. First come base content from an unnamed EmptyWriter
 * and a RefreshInterval taken from Count. Then come an optional Rules list, whose Rule elements
 * TransportRuleWriter writes, and an optional InternalDomains list of Domain elements written by
 * InternalDomainWriter.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RuleSettingsWriter : ElementWriter<ProtectionRules2>
    {
        private InternalDomainWriter domainWriter;

        private TransportRuleWriter ruleWriter;

        private EmptyWriter baseWriter;

        public RuleSettingsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name inlines the base writer's output into this element.
            this.baseWriter = EmptyWriter.Create(null, xmlNamespace);
        }

        public static RuleSettingsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleSettingsWriter instance = NamespacedObjectRegistry.FindObject<RuleSettingsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleSettingsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionRules2 rules)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteXml(writer, rules);
            // Count is written as RefreshInterval. It is not derived from the length of Rules.
            ValueWriter.WriteInt(writer, rules.Count, "RefreshInterval", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // A null Rules omits the Rules element, while an empty array writes it empty. The same
            // holds for Exclusions below.
            if (rules.Rules != null)
            {
                writer.WriteStartElement("t", "Rules", "http://schemas.microsoft.com/exchange/services/2006/types");
                ProtectionRule[] array = rules.Rules;
                for (int i = 0; i < array.Length; i++)
                {
                    ProtectionRule rule = array[i];
                    // Each rule is written in array order as a Rule element.
                    this.ruleWriter = TransportRuleWriter.GetOrCreate("Rule", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.ruleWriter.WriteXml(writer, rule);
                }
                writer.WriteEndElement();
            }
            if (rules.Exclusions != null)
            {
                // This has the same InternalDomains shape as MailTipsWriter, including the fixed
                // prefix "t".
                writer.WriteStartElement("t", "InternalDomains", "http://schemas.microsoft.com/exchange/services/2006/types");
                ExclusionEntry[] array2 = rules.Exclusions;
                for (int j = 0; j < array2.Length; j++)
                {
                    ExclusionEntry domain = array2[j];
                    this.domainWriter = InternalDomainWriter.GetOrCreate("Domain", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.domainWriter.WriteXml(writer, domain);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
