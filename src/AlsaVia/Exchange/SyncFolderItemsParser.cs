/*
 * Reads the content of an element into a SyncFolderItemsRequest. ItemShape and SyncFolderId are
 * each read through their own cached reader. SyncState, MaxChangesReturned and SyncScope come from
 * the element's text. The ItemId children of Ignore are collected into an array. Any other name
 * goes to the common reader. Each text case reads a value only when the element is non-empty, so
 * an empty element leaves the matching properties as they were.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class SyncFolderItemsParser : ElementReader<SyncFolderItemsRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// These reader fields are fetched from their caches when their element appears and keep
        /// only the last reader fetched.
        /// </summary>
        private BodyResponseShapeReader itemShapeReader;
        private FolderTargetReader syncFolderIdReader;
        private ItemIdReader itemIdReader;

        public SyncFolderItemsParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Returns the cached parser for elementName, creating and registering one on a miss.
        /// </summary>
        public static SyncFolderItemsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<SyncFolderItemsParser>(elementName);
            if (parser == null) {
                parser = new SyncFolderItemsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, SyncFolderItemsRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string syncState;
                    switch (reader.LocalName) {
                        case "ItemShape":
                            this.itemShapeReader = BodyResponseShapeReader.GetCachedBodyResponseShapeReader("ItemShape");
                            // The result of reading the ItemShape subtree is stored in
                            // request.ItemParentFolder.
                            request.ItemParentFolder = this.itemShapeReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ItemShape");
                            break;

                        case "SyncFolderId":
                            this.syncFolderIdReader = FolderTargetReader.GetCached("SyncFolderId");
                            request.SyncFolderId = this.syncFolderIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "SyncFolderId");
                            break;

                        case "SyncState":
                            // Read moves to the text child, and its Value is stored as SyncState
                            // without any parsing. An empty element leaves SyncState unchanged.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                syncState = reader.Value;
                                request.SyncState = syncState;
                            }
                            break;

                        case "Ignore": {
                            // ReadSubtree limits the inner loop to the Ignore element and its
                            // descendants.
                            var subtree = reader.ReadSubtree();
                            var list = new List<EmailAddress>();
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    // Only children named ItemId are read, and each is appended to
                                    // the list in document order.
                                    if (childName == "ItemId") {
                                        this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                        list.Add(this.itemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "ItemId");
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // The collected ItemId entries are stored in request.ItemShape as a
                            // new array, which is empty when Ignore has no ItemId children.
                            request.ItemShape = list.ToArray();
                            break;
                        }

                        case "MaxChangesReturned":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                var maxChanges = reader.Value;
                                // Convert.ToInt32 parses the text as a decimal Int32, so "512"
                                // gives 512. Text that is not a number throws FormatException, and
                                // a value beyond the Int32 range, such as "2147483648", throws
                                // OverflowException.
                                request.MaxChanges = Convert.ToInt32(maxChanges);
                            }
                            break;

                        case "SyncScope":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                var scope = reader.Value;
                                // IgnoreExtendedProperties is set to true only here, once a
                                // non-empty SyncScope value has been parsed.
                                request.SyncScope = SyncFolderItemsScopeTypeParser.Parse(scope);
                                request.IgnoreExtendedProperties = true;
                            }
                            break;

                        default:
                            // Unlisted names go to the common reader with the same request.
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
