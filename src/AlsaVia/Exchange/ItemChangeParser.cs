/*
 * Fills a GroupingSpec describing an item change: an item identifier stored in Source, and an
 * Updates list stored in Groupings. ItemId, RecurringMasterItemId and OccurrenceItemId each go to
 * a different identifier reader, and all three write Source. Updates is walked with its own
 * subtree reader. SetItemField, AppendToItemField and DeleteItemField children are each read by a
 * dedicated reader and cast to GroupingBase before being collected. GetOrCreate shares one parser
 * per element name through ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Represents identification and actions for an item to be updated.
    /// </summary>
    internal class ItemChangeParser : ElementReader<GroupingSpec>
    {
        /// <summary>
        /// These fields keep the most recently fetched child readers, and each is reassigned right
        /// before use.
        /// </summary>
        private ItemIdReader itemIdReader;
        private OccurrenceItemIdReader occurrenceItemIdReader;
        private RecurringMasterItemIdReader recurringMasterItemIdReader;
        private ItemMessageChoiceReader itemMessageChoiceReader;
        private ItemChoiceReader itemChoiceReader;
        private ItemPassthroughReader itemPassthroughReader;

        public ItemChangeParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static ItemChangeParser GetOrCreate(string elementName)
        {
            // The registry lookup is tried first; otherwise a new parser is created and
            // registered.
            ItemChangeParser parser = ElementObjectRegistry.FindElement<ItemChangeParser>(elementName);
            if (parser == null)
            {
                parser = new ItemChangeParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the item change
        /// </summary>
        public override void ReadContent(XmlReader reader, GroupingSpec itemChange)
        {
            // One extra advance follows a true ReadUntilElement, and the do-while then dispatches
            // the current node.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are dispatched by local name.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "ItemId"))
                        {
                            if (!(name == "RecurringMasterItemId"))
                            {
                                if (!(name == "OccurrenceItemId"))
                                {
                                    if (name == "Updates")
                                    {
                                        // Updates children are read through a nested subtree
                                        // reader. The inner loop runs while HasMoreContent reports
                                        // more content and advances that subtree reader after
                                        // every node.
                                        XmlReader subtreeReader = reader.ReadSubtree();
                                        // The list starts empty and is converted to an array
                                        // unconditionally. An Updates element with no recognized
                                        // child therefore sets Groupings to an empty array.
                                        List<GroupingBase> list = new List<GroupingBase>();
                                        while (this.HasMoreContent(subtreeReader))
                                        {
                                            if (reader.NodeType == XmlNodeType.Element)
                                            {
                                                string childName;
                                                if ((childName = subtreeReader.LocalName) != null)
                                                {
                                                    if (!(childName == "SetItemField"))
                                                    {
                                                        if (!(childName == "AppendToItemField"))
                                                        {
                                                            if (childName == "DeleteItemField")
                                                            {
                                                                this.itemPassthroughReader = ItemPassthroughReader.GetCachedItemPassthroughReader("DeleteItemField");
                                                                // Each child reader returns an object that is cast
                                                                // to GroupingBase. A result of another type would
                                                                // make the cast throw InvalidCastException.
                                                                list.Add((GroupingBase)this.itemPassthroughReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                                this.SkipAttributesOfElement(reader, "DeleteItemField");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            this.itemChoiceReader = ItemChoiceReader.GetCachedItemChoiceReader("AppendToItemField");
                                                            // AppendToItemField children are read by
                                                            // ItemChoiceReader and added in document order.
                                                            list.Add((GroupingBase)this.itemChoiceReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                            this.SkipAttributesOfElement(reader, "AppendToItemField");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.itemMessageChoiceReader = ItemMessageChoiceReader.GetCachedItemMessageChoiceReader("SetItemField");
                                                        // SetItemField children are read by
                                                        // ItemMessageChoiceReader and added in document
                                                        // order.
                                                        list.Add((GroupingBase)this.itemMessageChoiceReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                        this.SkipAttributesOfElement(reader, "SetItemField");
                                                    }
                                                }
                                            }
                                            this.AdvanceReader(subtreeReader);
                                        }
                                        itemChange.Groupings = list.ToArray();
                                    }
                                }
                                else
                                {
                                    this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
                                    // OccurrenceItemId is read with the
                                    // RecurringMasterItemIdReader registered under
                                    // "OccurrenceItemId", and the result goes to Source.
                                    itemChange.Source = this.recurringMasterItemIdReader.CreateAndRead(reader.ReadSubtree());
                                    this.SkipAttributesOfElement(reader, "OccurrenceItemId");
                                }
                            }
                            else
                            {
                                this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
                                // RecurringMasterItemId is read with the OccurrenceItemIdReader
                                // registered under "RecurringMasterItemId", and the result also
                                // goes to Source.
                                itemChange.Source = this.occurrenceItemIdReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "RecurringMasterItemId");
                            }
                        }
                        else
                        {
                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                            // A plain ItemId is parsed by ItemIdReader. Because all three
                            // identifier branches share Source, a later identifier element
                            // replaces an earlier one.
                            itemChange.Source = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ItemId");
                        }
                    }
                }
                // The outer reader advances only when this parser has an element name, and
                // CanReadElement decides whether to continue.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
