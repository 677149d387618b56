namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    /// <summary>
    /// Reads the target folder of a move or copy rule action from the XML schema.
    /// </summary>
    internal class FolderTargetReader : ElementReader<AddressList2>
    {
        /// <summary>
        /// The distinguished folder identifier reader.
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        /// <summary>
        /// The address list identifier reader.
        /// </summary>
        private ItemReferenceIdParser addressListIdParser;

        /// <summary>
        /// The folder identifier reader.
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.FolderTargetReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public FolderTargetReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static FolderTargetReader GetCached(string name)
        {
            FolderTargetReader cached;

            cached = ElementObjectRegistry.FindElement<FolderTargetReader>(name);
            if (cached == null)
            {
                cached = new FolderTargetReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="target">The target folder of the move or copy action.</param>
        public override void ReadContent(XmlReader reader, AddressList2 target)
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
                    // The three identifier kinds all write to the same property, so when several
                    // are present the last one read wins.
                    switch (reader.LocalName)
                    {
                        case "DistinguishedFolderId":
                            this.distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
                            // A distinguished folder identifier names a well-known folder instead
                            // of giving an explicit id.
                            target.Addresses = this.distinguishedFolderIdParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "DistinguishedFolderId");
                            break;
                        case "AddressListId":
                            this.addressListIdParser = ItemReferenceIdParser.GetOrCreate("AddressListId");
                            // An address list identifier is read with the item reference parser
                            // and stored in the same property.
                            target.Addresses = this.addressListIdParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "AddressListId");
                            break;
                        case "FolderId":
                            this.folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                            // An explicit folder identifier, read by its own registered parser.
                            target.Addresses = this.folderIdParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "FolderId");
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
