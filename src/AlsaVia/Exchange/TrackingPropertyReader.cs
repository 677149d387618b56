namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    /// <summary>
    /// Reads a tracking property from the XML schema.
    /// </summary>
    internal class TrackingPropertyReader : ElementReader<AliasEntry2>
    {
        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.TrackingPropertyReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public TrackingPropertyReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static TrackingPropertyReader GetCached(string name)
        {
            TrackingPropertyReader cached;

            cached = ElementObjectRegistry.FindElement<TrackingPropertyReader>(name);
            if (cached == null)
            {
                cached = new TrackingPropertyReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="property">The tracking property.</param>
        public override void ReadContent(XmlReader reader, AliasEntry2 property)
        {
            // When positioned before the element start, step once more so the loop begins on the
            // first child node.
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
                        case "Name":
                            // Empty Name or Value elements leave the previous value in place.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string propertyName = reader.Value;
                                property.Alias = propertyName;
                            }

                            break;
                        case "Value":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string propertyValue = reader.Value;
                                // The property value is kept as raw text with no type conversion.
                                property.Address = propertyValue;
                            }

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
        }
    }
}
