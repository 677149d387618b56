/*
 * Reads the content of an element into a ConvertIdRequest. SourceIds holds a mixed list of id
 * children, and each child is read by a different reader chosen by its name into a single
 * IdFormatBase list stored in request.Ids. DestinationFormat is read as a string and parsed into
 * request.TargetFormat. Any other element name is passed to the common reader. Parsers are cached
 * per element name through GetInstance and ElementObjectRegistry.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class SourceIdsParser : ElementReader<ConvertIdRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Each of the three reader fields is reassigned when its child kind appears, and it keeps
        /// only the last reader used for that kind.
        /// </summary>
        private MailboxInfoReader alternateIdReader;
        private FolderIdReader publicFolderIdReader;
        private ItemIdContainerReader publicFolderItemIdReader;

        public SourceIdsParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Returns the registered parser for elementName, creating and registering one when none
        /// exists.
        /// </summary>
        public static SourceIdsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<SourceIdsParser>(elementName);
            if (parser == null) {
                parser = new SourceIdsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, ConvertIdRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Declared outside the switch and assigned only in the DestinationFormat case.
                    string formatName;
                    switch (reader.LocalName) {
                        case "SourceIds": {
                            var subtree = reader.ReadSubtree();
                            var list = new List<IdFormatBase>();
                            // The subtree reader ends at the SourceIds closing tag, so this loop
                            // collects only that element's children.
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    // The three kinds map to readers as follows: AlternateId uses
                                    // MailboxInfoReader, AlternatePublicFolderId uses
                                    // FolderIdReader, and AlternatePublicFolderItemId uses
                                    // ItemIdContainerReader. Children with any other name add
                                    // nothing but are still stepped over.
                                    if (childName != null) {
                                        if (childName != "AlternateId") {
                                            if (childName == "AlternatePublicFolderId") {
                                                this.publicFolderIdReader = FolderIdReader.Create("AlternatePublicFolderId");
                                                // Every reader's result is added to the same list,
                                                // so the items keep their document order whatever
                                                // their kinds.
                                                list.Add(this.publicFolderIdReader.CreateAndRead(subtree.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "AlternatePublicFolderId");
                                            }
                                            else if (childName == "AlternatePublicFolderItemId") {
                                                this.publicFolderItemIdReader = ItemIdContainerReader.GetOrCreate("AlternatePublicFolderItemId");
                                                list.Add(this.publicFolderItemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "AlternatePublicFolderItemId");
                                            }
                                        }
                                        else {
                                            this.alternateIdReader = MailboxInfoReader.GetOrCreate("AlternateId");
                                            list.Add(this.alternateIdReader.CreateAndRead(subtree.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "AlternateId");
                                        }
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // Ids becomes a new array, which is empty if SourceIds had no
                            // recognised children.
                            request.Ids = list.ToArray();
                            break;
                        }

                        case "DestinationFormat":
                            // Unlike the text cases in the sibling parsers, this case calls
                            // ReadContentAsString instead of checking IsEmptyElement and calling
                            // Read.
                            formatName = reader.ReadContentAsString();
                            request.TargetFormat = IdFormatTypeParser.ParseIdFormatType(formatName);
                            break;

                        default:
                            // Any unlisted name is passed to the common reader.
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
