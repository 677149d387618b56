/*
 * Fills a ShapeSet with a base shape name and a list of additional property paths. BaseShape text
 * is converted by DefaultShapeNamesTypeParser into ShapeName. AdditionalProperties is walked with
 * its own subtree reader. FieldURI, ExtendedFieldURI and IndexedFieldURI children are each parsed
 * by a matching reader and collected as PropertyPath values, and Path children are matched but add
 * nothing. GetOrCreate keeps one parser per element name through ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Reads a base shape with additional properties.</summary>
    internal class ItemShapeParser : ElementReader<ShapeSet>
    {
        /// <summary>
        /// Each child reader is looked up by element name on every match and kept in these fields.
        /// </summary>
        private UnindexedFieldReader unindexedFieldReader;
        private PropertyIdentifierReader propertyIdentifierReader;
        private IndexedFieldReader indexedFieldReader;

        public ItemShapeParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static ItemShapeParser GetOrCreate(string elementName)
        {
            // A registry miss creates and registers the parser.
            ItemShapeParser parser = ElementObjectRegistry.FindElement<ItemShapeParser>(elementName);
            if (parser == null)
            {
                parser = new ItemShapeParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the shape set
        /// </summary>
        public override void ReadContent(XmlReader reader, ShapeSet shapeSet)
        {
            // A true ReadUntilElement triggers one extra advance, and the do-while then runs the
            // dispatch at least once.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Element and attribute nodes are matched by name, and everything else only
                // advances.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "BaseShape"))
                        {
                            if (name == "AdditionalProperties")
                            {
                                // AdditionalProperties gets its own subtree reader, which is
                                // advanced after each node while HasMoreContent reports content.
                                XmlReader subtreeReader = reader.ReadSubtree();
                                // The list is always turned into the new Items array. If no
                                // recognized child is read, Items becomes an empty array.
                                List<PropertyPath> list = new List<PropertyPath>();
                                while (this.HasMoreContent(subtreeReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = subtreeReader.LocalName) != null)
                                        {
                                            if (!(childName == "FieldURI"))
                                            {
                                                if (!(childName == "ExtendedFieldURI"))
                                                {
                                                    // A Path child matches this test and then falls
                                                    // through without adding anything to the list.
                                                    if (!(childName == "Path"))
                                                    {
                                                        if (childName == "IndexedFieldURI")
                                                        {
                                                            this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                                            // An IndexedFieldURI child is parsed from its own
                                                            // nested subtree and appended, so document order is
                                                            // kept.
                                                            list.Add(this.indexedFieldReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                            this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                                                    // ExtendedFieldURI is read through
                                                    // PropertyIdentifierReader.GetOrCreate, and the
                                                    // result is appended.
                                                    list.Add(this.propertyIdentifierReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                                                }
                                            }
                                            else
                                            {
                                                this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                                // FieldURI is read by the unindexed reader, and the
                                                // result is appended.
                                                list.Add(this.unindexedFieldReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "FieldURI");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(subtreeReader);
                                }
                                shapeSet.Items = list.ToArray();
                            }
                        }
                        else if (!reader.IsEmptyElement)
                        {
                            // For a self-closing <BaseShape/> this branch is skipped and ShapeName
                            // keeps its earlier value. Otherwise the first child node's Value is
                            // converted.
                            reader.Read();
                            string value = reader.Value;
                            shapeSet.ShapeName = DefaultShapeNamesTypeParser.ParseDefaultShapeNamesType(value);
                        }
                    }
                }
                // The outer reader advances only when HasElementName is true, and the loop ends
                // when CanReadElement returns false.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
