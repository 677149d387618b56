/*
 * Reads the content of an element into a GetSharingMetadataRequest. A SharingFolderId child is
 * read by the FolderIdParser registered for that name and stored in request.Folder, and every
 * other element is passed to the common reader. Parsers are cached by element name in
 * ElementObjectRegistry.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class SharingFolderIdParser : ElementReader<GetSharingMetadataRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Re-fetched from the FolderIdParser cache for every SharingFolderId element that is met.
        /// </summary>
        private FolderIdParser folderIdParser;

        public SharingFolderIdParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Returns the cached parser for elementName, creating and registering one when the
        /// registry has none.
        /// </summary>
        public static SharingFolderIdParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<SharingFolderIdParser>(elementName);
            if (parser == null) {
                parser = new SharingFolderIdParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, GetSharingMetadataRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // A do-while, so the first node is processed before CanReadElement is checked.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    var localName = reader.LocalName;
                    if (localName == "SharingFolderId") {
                        this.folderIdParser = FolderIdParser.GetOrCreate("SharingFolderId");
                        // The folder id is read from a subtree reader limited to the
                        // SharingFolderId element. A repeated element overwrites request.Folder.
                        request.Folder = this.folderIdParser.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "SharingFolderId");
                    }
                    else {
                        // Names other than SharingFolderId fall through to the shared common
                        // reader with the same request.
                        this.commonReader.ReadCommonElement(reader, request);
                    }
                }
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
