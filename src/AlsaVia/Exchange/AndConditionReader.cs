/*
 * Reads a list of rule conditions from XML into a RuleConditionList2 as two parallel arrays:
 * Values holds each parsed value and ValueKinds holds the matching ItemsChoiceType3 tag. A nested
 * And element is parsed by an instance obtained through GetReader("And"), so nested And elements
 * are handled recursively, each level reading from its own ReadSubtree reader. RecipientIs and
 * SenderDepartments children go to their list readers, and True and AllInternal carry their text
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591

namespace AlsaVia.Exchange
{
    internal class AndConditionReader : ElementReader<RuleConditionList2>
    {
        /// <summary>
        /// Sub-readers stored between uses; because reader instances are shared through the
        /// registry, each field holds whichever sub-reader was fetched last and is reassigned on
        /// every matching element.
        /// </summary>
        private AndConditionReader andReader;
        private ValueListReader2 valueListReader;
        private StringListReader stringListReader;
        public AndConditionReader(string elementName)
            : base(elementName)
        {
        }

        /// <summary>
        /// Returns the registered reader for elementName, creating and registering one only when
        /// the lookup finds none, so later lookups for the same name can return that instance
        /// instead of building a new one.
        /// </summary>
        public static AndConditionReader GetReader(string elementName)
        {
            AndConditionReader instance = ElementObjectRegistry.FindElement<AndConditionReader>(elementName);
            if (instance == null)
            {
                instance = new AndConditionReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, RuleConditionList2 conditions)
        {
            // An extra AdvanceReader call is made only when ReadUntilElement returns true; either
            // way the do-while body below runs at least once.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            // Entries already in conditions are copied in first, so new entries are appended after
            // them rather than replacing them; both lists start empty when the arrays are null.
            List<object> list;
            if (conditions.Values == null)
            {
                list = new List<object>();
            }
            else
            {
                list = new List<object>(conditions.Values);
            }
            List<ItemsChoiceType3> list2;
            if (conditions.ValueKinds == null)
            {
                list2 = new List<ItemsChoiceType3>();
            }
            else
            {
                list2 = new List<ItemsChoiceType3>(conditions.ValueKinds);
            }
            do
            {
                // Each matched case adds exactly one entry to both lists, keeping new entries
                // paired by index: for <True>x</True> then <RecipientIs>, Values gains "x" and a
                // StringList2 while ValueKinds gains True and RecipientIs. Unrecognised names add
                // nothing.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "True":
                            // An empty True element adds an empty value.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            list.Add(reader.Value);
                            list2.Add(ItemsChoiceType3.True);
                            break;
                        case "SenderDepartments":
                            this.stringListReader = StringListReader.Create("SenderDepartments");
                            list.Add(this.stringListReader.CreateAndRead(reader.ReadSubtree()));
                            this.SkipAttributesOfElement(reader, "SenderDepartments");
                            list2.Add(ItemsChoiceType3.SenderDepartments);
                            break;
                        case "AllInternal":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                            }
                            list.Add(reader.Value);
                            list2.Add(ItemsChoiceType3.AllInternal);
                            break;
                        case "And":
                            // GetReader("And") may return this same registered instance, so the
                            // nested call can overwrite the sub-reader fields while this level is
                            // still looping.
                            this.andReader = GetReader("And");
                            list.Add(this.andReader.CreateAndRead(reader.ReadSubtree()));
                            this.SkipAttributesOfElement(reader, "And");
                            list2.Add(ItemsChoiceType3.And);
                            break;
                        case "RecipientIs":
                            this.valueListReader = ValueListReader2.GetReader("RecipientIs");
                            list.Add(this.valueListReader.CreateAndRead(reader.ReadSubtree()));
                            this.SkipAttributesOfElement(reader, "RecipientIs");
                            list2.Add(ItemsChoiceType3.RecipientIs);
                            break;
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
            // The arrays are rebuilt from the lists, so they hold the earlier entries plus those
            // read here, even when no new child matched.
            conditions.Values = list.ToArray();
            conditions.ValueKinds = list2.ToArray();
        }
    }
}
#pragma warning restore 1591
