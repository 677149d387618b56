/*
 * Reads a protection-rules configuration element into ProtectionRules2. Rules is walked as a
 * collection of Rule children, each parsed by RuleReader, which in turn uses ConditionReader and,
 * for And conditions, AndConditionReader. InternalDomains is read into Exclusions with
 * DomainReader, and RefreshInterval is read as an integer into Count. Other elements go to the
 * fallback ConfigurationBaseReader fetched in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class ProtectionRulesConfigurationReader : ElementReader<ProtectionRules2>
    {
        private ConfigurationBaseReader baseReader;
        private RuleReader ruleReader;
        private DomainReader domainReader;
        public ProtectionRulesConfigurationReader(string elementName)
            : base(elementName)
        {
            // Held for every child not matched by the if chain in ReadContent.
            this.baseReader = ConfigurationBaseReader.GetReader(null);
        }

        public static ProtectionRulesConfigurationReader GetReader(string elementName)
        {
            ProtectionRulesConfigurationReader instance = ElementObjectRegistry.FindElement<ProtectionRulesConfigurationReader>(elementName);
            if (instance == null)
            {
                instance = new ProtectionRulesConfigurationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ProtectionRules2 configuration)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    // Each Rule child yields one ProtectionRule in document order; the result
                    // replaces Rules even when it is empty.
                    if (localName == "Rules")
                    {
                        XmlReader rulesReader = reader.ReadSubtree();
                        List<ProtectionRule> list2 = new List<ProtectionRule>();
                        while (this.HasMoreContent(rulesReader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string childName;
                                if ((childName = rulesReader.LocalName) != null)
                                {
                                    if (childName == "Rule")
                                    {
                                        this.ruleReader = RuleReader.GetReader("Rule");
                                        list2.Add(this.ruleReader.CreateAndRead(rulesReader.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "Rule");
                                    }
                                }
                            }
                            this.AdvanceReader(rulesReader);
                        }
                        configuration.Rules = list2.ToArray();
                    }
                    else if (localName == "InternalDomains")
                    {
                        XmlReader domainsReader = reader.ReadSubtree();
                        List<ExclusionEntry> list = new List<ExclusionEntry>();
                        while (this.HasMoreContent(domainsReader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string childName;
                                if ((childName = domainsReader.LocalName) != null)
                                {
                                    if (childName == "Domain")
                                    {
                                        this.domainReader = DomainReader.GetReader("Domain");
                                        list.Add(this.domainReader.CreateAndRead(domainsReader.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "Domain");
                                    }
                                }
                            }
                            this.AdvanceReader(domainsReader);
                        }
                        configuration.Exclusions = list.ToArray();
                    }
                    else if (localName == "RefreshInterval")
                    {
                        // ReadContentAsInt parses xs:int text independent of culture; for example
                        // "30" stores 30, while non-numeric text or values outside Int32 range
                        // throw.
                        configuration.Count = reader.ReadContentAsInt();
                    }
                    else
                    {
                        this.baseReader.ReadContent(reader, configuration);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
#pragma warning restore 1591
