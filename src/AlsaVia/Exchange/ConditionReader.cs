/*
 * Reads one rule condition element into a RuleCondition2, storing a single value in Value and its
 * tag in ValueKind. Unlike the And list reader, each matched child assigns both fields again, so
 * when several condition children appear the last one wins. A nested And child is handed to
 * AndConditionReader, whose RuleConditionList2 becomes the Value; RecipientIs and
 * SenderDepartments go to their list readers.
 */
using System;
using System.Xml;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class ConditionReader : ElementReader<RuleCondition2>
    {
        private StringListReader stringListReader;
        private AndConditionReader andReader;
        private ValueListReader2 valueListReader;
        public ConditionReader(string elementName)
            : base(elementName)
        {
        }

        /// <summary>
        /// Registry lookup keyed by element name; a new reader is created and registered only when
        /// none is found.
        /// </summary>
        public static ConditionReader GetReader(string elementName)
        {
            ConditionReader instance = ElementObjectRegistry.FindElement<ConditionReader>(elementName);
            if (instance == null)
            {
                instance = new ConditionReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, RuleCondition2 condition)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            // Example: <True>1</True> followed by <RecipientIs> leaves Value as the StringList2
            // and ValueKind as RecipientIs, because the later case overwrites both fields.
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "True":
                            // An empty True element changes nothing: Value and ValueKind keep
                            // whatever they held before.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string trueValue = reader.Value;
                                condition.Value = trueValue;
                                condition.ValueKind = ItemChoiceType.True;
                            }
                            break;
                        case "SenderDepartments":
                            this.stringListReader = StringListReader.Create("SenderDepartments");
                            condition.Value = this.stringListReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "SenderDepartments");
                            condition.ValueKind = ItemChoiceType.SenderDepartments;
                            break;
                        // Same rule as True: the text becomes Value, with kind AllInternal, only
                        // for a non-empty element.
                        case "AllInternal":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string allInternalValue = reader.Value;
                                condition.Value = allInternalValue;
                                condition.ValueKind = ItemChoiceType.AllInternal;
                            }
                            break;
                        case "And":
                            this.andReader = AndConditionReader.GetReader("And");
                            // The nested list is read from a subtree reader scoped to the And
                            // element, so the nested parse stays within that element's content.
                            condition.Value = this.andReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "And");
                            condition.ValueKind = ItemChoiceType.And;
                            break;
                        case "RecipientIs":
                            this.valueListReader = ValueListReader2.GetReader("RecipientIs");
                            condition.Value = this.valueListReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "RecipientIs");
                            condition.ValueKind = ItemChoiceType.RecipientIs;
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
