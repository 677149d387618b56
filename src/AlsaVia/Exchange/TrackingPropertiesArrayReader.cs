namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads an array of tracking properties from the XML schema.
    /// </summary>
    internal class TrackingPropertiesArrayReader : ElementReader<AliasList>
    {
        /// <summary>
        /// The tracking property type reader.
        /// </summary>
        private TrackingPropertyReader propertyReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.TrackingPropertiesArrayReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public TrackingPropertiesArrayReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static TrackingPropertiesArrayReader GetCached(string name)
        {
            TrackingPropertiesArrayReader cached;

            cached = ElementObjectRegistry.FindElement<TrackingPropertiesArrayReader>(name);
            if (cached == null)
            {
                cached = new TrackingPropertiesArrayReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="propertyList">A set of tracking properties.</param>
        public override void ReadContent(XmlReader reader, AliasList propertyList)
        {
            // When positioned before the element start, step once more so the loop begins on the
            // first child node.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }

            List<AliasEntry2> properties;
            // Existing entries are kept and new ones appended, so reading into an object that
            // already has entries accumulates rather than replaces them.
            if (propertyList.Aliases != null)
            {
                properties = new List<AliasEntry2>(propertyList.Aliases);
            }
            else
            {
                properties = new List<AliasEntry2>();
            }

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "TrackingPropertyType":
                            this.propertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
                            // The direct children are property elements here, so each one is read
                            // straight from the outer reader's subtree.
                            properties.Add(this.propertyReader.CreateAndRead(reader.ReadSubtree()));
                            this.SkipAttributesOfElement(reader, "TrackingPropertyType");
                            break;
                        default:
                            // Do nothing.
                            break;
                    }
                }

                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));

            // The property is written once after the loop, so its entries change only when reading
            // the whole element succeeds.
            propertyList.Aliases = properties.ToArray();
        }
    }
}
