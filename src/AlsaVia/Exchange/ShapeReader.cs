/*
 * Reads a response shape into a ShapeBundle. BaseShape text is converted by
 * DefaultShapeNamesTypeParser into ShapeName. AdditionalProperties is walked as a subtree whose
 * IndexedFieldURI, ExtendedFieldURI and FieldURI children are each parsed by a matching reader
 * into PropertyPath entries. Those entries are collected in document order and stored as an array
 * in Items. There is no default branch and no ReaderBase, so other top-level children are passed
 * over by the loop's advance. Sub-readers are fetched on demand and kept in fields of the cached
 * per-name instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlsaVia.Exchange
{
    internal class ShapeReader : ElementReader<ShapeBundle>
    {
        private IndexedFieldReader indexedFieldReader;

        private CommonPropertyReader pathReader;

        private PropertyIdentifierReader extendedFieldReader;

        private UnindexedFieldReader fieldReader;

        public ShapeReader(string elementName)
            : base(elementName)
        {
        }

        public static ShapeReader GetOrCreate(string elementName)
        {
            ShapeReader obj = ElementObjectRegistry.FindElement<ShapeReader>(elementName);
            if (obj == null)
            {
                obj = new ShapeReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, ShapeBundle shape)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    switch (localName)
                    {
                        case "BaseShape":
                            {
                                // A self-closing BaseShape leaves ShapeName as it was.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    shape.ShapeName = DefaultShapeNamesTypeParser.ParseDefaultShapeNamesType(value);
                                }
                                break;
                            }
                        case "AdditionalProperties":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                // A new list is made for each AdditionalProperties element, so a
                                // second occurrence replaces Items rather than adding to it.
                                System.Collections.Generic.List<PropertyPath> list = new System.Collections.Generic.List<PropertyPath>();
                                // Walks the subtree reader, advancing it once per pass with
                                // AdvanceReader.
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string propertyName = subtree.LocalName;
                                        // Children whose names are not listed here add nothing to
                                        // the list.
                                        switch (propertyName)
                                        {
                                            case "IndexedFieldURI":
                                                indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                                // Each field reader gets its own nested subtree of
                                                // the current child, so its parsing stops at that
                                                // child's end tag.
                                                list.Add(indexedFieldReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "IndexedFieldURI");
                                                break;
                                            case "Path":
                                                break;
                                            case "ExtendedFieldURI":
                                                extendedFieldReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                                                list.Add(extendedFieldReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "ExtendedFieldURI");
                                                break;
                                            case "FieldURI":
                                                fieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                                list.Add(fieldReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "FieldURI");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtree);
                                }
                                // An AdditionalProperties with no matched children yields an empty
                                // array, not null.
                                shape.Items = list.ToArray();
                                break;
                            }
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }
    }
}
