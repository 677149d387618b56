/*
 * Sets the field path of an ItemReference3 from whichever of three child element kinds is present.
 * This type derives from XmlElementObject rather than ElementReader. Callers therefore pass an
 * existing reference to ReadFieldRef instead of having one created. Each of IndexedFieldURI,
 * ExtendedFieldURI and FieldURI is read from its own subtree by a matching reader and stored in
 * reference.Item, so a later match overwrites an earlier one. Instances are shared per element
 * name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the field path of an item reference.
    /// </summary>
    internal class FieldRefParser : XmlElementObject
    {
        /// <summary>
        /// Each field reader is obtained by element name each time it is needed and then kept here.
        /// </summary>
        private IndexedFieldReader indexedFieldReader;
        private PropertyIdentifierReader propertyIdentifierReader;
        private UnindexedFieldReader unindexedFieldReader;

        /// <summary>Gets instance</summary>
        public static FieldRefParser GetOrCreate(string elementName)
        {
            // The registry is checked before constructing, and a new parser is registered as soon
            // as it is created.
            FieldRefParser parser = ElementObjectRegistry.FindElement<FieldRefParser>(elementName);
            if (parser == null)
            {
                parser = new FieldRefParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>Constructor</summary>
        public FieldRefParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>
        /// Reads the XML reader into the item reference
        /// </summary>
        public void ReadFieldRef(XmlReader reader, ItemReference3 reference)
        {
            // The caller's reader is positioned first. If ReadUntilElement returns true, it
            // advances once more before the do-while runs.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are considered, and other names are ignored.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "IndexedFieldURI"))
                        {
                            if (!(name == "ExtendedFieldURI"))
                            {
                                if (name == "FieldURI")
                                {
                                    this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                    // The FieldURI subtree becomes reference.Item, and the outer
                                    // reader's attributes for that element are then skipped.
                                    reference.Item = this.unindexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                    this.SkipAttributesOfElement(reader, "FieldURI");
                                }
                            }
                            else
                            {
                                this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                                reference.Item = this.propertyIdentifierReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                            }
                        }
                        else
                        {
                            this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                            // IndexedFieldURI is checked first in the chain, but the order does
                            // not matter because the names are distinct.
                            reference.Item = this.indexedFieldReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                        }
                    }
                }
                // The advance is conditional on HasElementName, and CanReadElement ends the loop.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
