namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    /// <summary>
    /// Reads a named target folder from the XML schema.
    /// </summary>
    internal class NamedFolderReader : ElementReader<NamedAddressList>
    {
        /// <summary>
        /// The target folder reader.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.NamedFolderReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public NamedFolderReader(string name)
            : base(name)
        {
            // The folder reader is shared through the registry under a null name, and is reused to
            // read the folder reference of every named folder.
            this.folderTargetReader = FolderTargetReader.GetCached(null);
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static NamedFolderReader GetCached(string name)
        {
            NamedFolderReader cached;

            cached = ElementObjectRegistry.FindElement<NamedFolderReader>(name);
            if (cached == null)
            {
                cached = new NamedFolderReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="folder">The named target folder.</param>
        public override void ReadContent(XmlReader reader, NamedAddressList folder)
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
                        case "Name":
                            // ReadContentAsString reads the text content of the Name element into
                            // the folder name.
                            folder.Name = reader.ReadContentAsString();
                            break;
                        default:
                            // Any element other than Name is passed to the folder target reader,
                            // which writes into the same object, so NamedAddressList must be
                            // usable as an AddressList2.
                            this.folderTargetReader.ReadContent(reader, folder);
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
