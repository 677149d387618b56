/*
 * Fills a ShapeCollection with a base shape name and additional property paths, following the same
 * steps as ItemShapeParser but using a switch for the child kinds. BaseShape text becomes
 * ShapeName through DefaultShapeNamesTypeParser. AdditionalProperties is walked with a nested
 * subtree reader, and each FieldURI, ExtendedFieldURI or IndexedFieldURI child is parsed by its
 * own reader into a PropertyPath. Path children are ignored. GetOrCreate shares one parser per
 * element name through ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads a base shape with additional properties.
    /// </summary>
    internal class ItemShapeRequestParser : ElementReader<ShapeCollection>
    {
        /// <summary>
        /// These fields are reassigned with a freshly fetched reader before each use.
        /// </summary>
        private UnindexedFieldReader unindexedFieldReader;
        private PropertyIdentifierReader propertyIdentifierReader;
        private IndexedFieldReader indexedFieldReader;

        public ItemShapeRequestParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static ItemShapeRequestParser GetOrCreate(string elementName)
        {
            // The registry is queried first. Construction and registration happen only on a miss.
            ItemShapeRequestParser parser = ElementObjectRegistry.FindElement<ItemShapeRequestParser>(elementName);
            if (parser == null)
            {
                parser = new ItemShapeRequestParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the shape collection
        /// </summary>
        public override void ReadContent(XmlReader reader, ShapeCollection shapes)
        {
            // If ReadUntilElement returns true, the reader moves one step further before the first
            // dispatch.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are matched, and other nodes reach the advance
                // step directly.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "BaseShape"))
                        {
                            if (name == "AdditionalProperties")
                            {
                                // The nested reader covers only the AdditionalProperties element,
                                // and it is advanced once per iteration whatever the node was.
                                XmlReader subtreeReader = reader.ReadSubtree();
                                // ToArray runs unconditionally. An element with no recognized
                                // children sets Items to an empty array rather than leaving its
                                // earlier value.
                                List<PropertyPath> list = new List<PropertyPath>();
                                while (this.HasMoreContent(subtreeReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = subtreeReader.LocalName) != null)
                                        {
                                            switch (childName)
                                            {
                                                // Path has an explicit empty case, so it contributes
                                                // nothing, just like an unmatched name.
                                                case "Path":
                                                    break;
                                                case "IndexedFieldURI":
                                                    this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                                    // Each parsed path is appended in the order its
                                                    // element appears.
                                                    list.Add(this.indexedFieldReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                                                    break;
                                                case "ExtendedFieldURI":
                                                    this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                                                    // ExtendedFieldURI uses
                                                    // PropertyIdentifierReader.GetOrCreate, while the
                                                    // other two kinds use GetInstance.
                                                    list.Add(this.propertyIdentifierReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                                                    break;
                                                case "FieldURI":
                                                    this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                                    list.Add(this.unindexedFieldReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "FieldURI");
                                                    break;
                                            }
                                        }
                                    }
                                    this.AdvanceReader(subtreeReader);
                                }
                                shapes.Items = list.ToArray();
                            }
                        }
                        else if (!reader.IsEmptyElement)
                        {
                            // For a non-empty BaseShape, Read moves to its first child, and that
                            // node's Value is converted. A self-closing BaseShape leaves ShapeName
                            // unchanged.
                            reader.Read();
                            string value = reader.Value;
                            shapes.ShapeName = DefaultShapeNamesTypeParser.ParseDefaultShapeNamesType(value);
                        }
                    }
                }
                // The advance depends on HasElementName, and CanReadElement decides whether the
                // loop continues.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
