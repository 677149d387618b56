/*
 * Reads the content of an element into a GetRoutingInfoRequest. FolderShape is read by ShapeReader
 * into request.Recipient, SyncFolderId is read by FolderTargetReader into request.FolderId, and
 * the text of SyncState is stored in request.Scope. All other names go to the common reader.
 * Parsers are cached per element name in ElementObjectRegistry.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class SyncFolderParser : ElementReader<GetRoutingInfoRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Fetched from their caches when their elements appear, and each keeps only the most
        /// recent reader.
        /// </summary>
        private ShapeReader folderShapeReader;
        private FolderTargetReader syncFolderIdReader;

        public SyncFolderParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Finds the registered parser for elementName, creating and registering one when it is
        /// missing.
        /// </summary>
        public static SyncFolderParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<SyncFolderParser>(elementName);
            if (parser == null) {
                parser = new SyncFolderParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, GetRoutingInfoRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string syncState;
                    switch (reader.LocalName) {
                        case "FolderShape":
                            this.folderShapeReader = ShapeReader.GetOrCreate("FolderShape");
                            // FolderShape is read through a subtree reader limited to that
                            // element, and the result is stored in request.Recipient.
                            request.Recipient = this.folderShapeReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "FolderShape");
                            break;

                        case "SyncFolderId":
                            this.syncFolderIdReader = FolderTargetReader.GetCached("SyncFolderId");
                            // This SyncFolderId case uses the same cached FolderTargetReader call
                            // as the item sync parser, but stores the result in request.FolderId.
                            request.FolderId = this.syncFolderIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "SyncFolderId");
                            break;

                        case "SyncState":
                            // For a non-empty element, Read moves to the text child and its Value
                            // is stored as-is. An empty SyncState leaves Scope unchanged.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                syncState = reader.Value;
                                request.Scope = syncState;
                            }
                            break;

                        default:
                            // Any other name goes to the common reader with the request.
                            this.commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
