/*
 * Reads the content of an element into a GetSharingInvitationRequest. IdOfFolderToShare is read by
 * FolderIdParser into request.Folder, and the text of SenderSmtpAddress is stored in
 * request.Message. Each SmtpAddress child of Recipients is collected as a string into
 * request.Recipients, and all other names go to the common reader. GetInstance caches one parser
 * per element name in ElementObjectRegistry.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class ShareFolderParser : ElementReader<GetSharingInvitationRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Taken from the FolderIdParser cache each time IdOfFolderToShare appears, so it keeps the
        /// last parser used.
        /// </summary>
        private FolderIdParser folderIdParser;

        public ShareFolderParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Looks up the registered parser for elementName and registers a new one only on a miss.
        /// </summary>
        public static ShareFolderParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<ShareFolderParser>(elementName);
            if (parser == null) {
                parser = new ShareFolderParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, GetSharingInvitationRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "IdOfFolderToShare":
                            this.folderIdParser = FolderIdParser.GetOrCreate("IdOfFolderToShare");
                            request.Folder = this.folderIdParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "IdOfFolderToShare");
                            break;

                        case "SenderSmtpAddress":
                            // For a non-empty element, Read moves onto the text child and its
                            // Value is stored unparsed. An empty SenderSmtpAddress leaves Message
                            // as it was.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                var value = reader.Value;
                                request.Message = value;
                            }
                            break;

                        case "Recipients": {
                            // The subtree reader stops at the end of Recipients, which bounds the
                            // inner loop.
                            var subtree = reader.ReadSubtree();
                            var list = new List<string>();
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    if (childName == "SmtpAddress") {
                                        subtree.Read();
                                        var item = subtree.Value;
                                        list.Add(item);
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // Recipients is replaced by a new array, which is empty when no
                            // SmtpAddress children were found.
                            request.Recipients = list.ToArray();
                            break;
                        }

                        default:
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
