/*
 * Reads one Rule element into a ProtectionRule: Condition is parsed by ConditionReader into a
 * single condition, Action by the reader from ProtectionRuleReader.Create, and Name,
 * UserOverridable and Priority are read as typed content. Children with other names are not
 * stored.
 */
using System;
using System.Xml;
#pragma warning disable 1591

namespace AlsaVia.Exchange
{
    internal class RuleReader : ElementReader<ProtectionRule>
    {
        private ConditionReader conditionReader;
        private ProtectionRuleReader actionReader;
        public RuleReader(string elementName)
            : base(elementName)
        {
        }

        public static RuleReader GetReader(string elementName)
        {
            RuleReader instance = ElementObjectRegistry.FindElement<RuleReader>(elementName);
            if (instance == null)
            {
                instance = new RuleReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ProtectionRule rule)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // Condition and Action are each read from a subtree reader limited to that
                        // element, then SkipAttributesOfElement is called with the element name
                        // before the outer loop advances.
                        case "Condition":
                            this.conditionReader = ConditionReader.GetReader("Condition");
                            rule.Condition = this.conditionReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Condition");
                            break;
                        case "Action":
                            this.actionReader = ProtectionRuleReader.Create("Action");
                            rule.Action = this.actionReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Action");
                            break;
                        case "Name":
                            rule.Name = reader.ReadContentAsString();
                            break;
                        // UserOverridable is stored in IsEnabled; ReadContentAsBoolean takes
                        // xs:boolean forms, so "1" and "true" both give true.
                        case "UserOverridable":
                            rule.IsEnabled = reader.ReadContentAsBoolean();
                            break;
                        case "Priority":
                            // Priority is parsed as xs:int; a repeated Priority element overwrites
                            // the earlier value.
                            rule.Priority = reader.ReadContentAsInt();
                            break;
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
