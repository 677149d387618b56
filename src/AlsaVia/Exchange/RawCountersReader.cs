/*
 * Reads a response whose UMReportRawCountersCollection child lists UMReportRawCounters elements.
 * Each is parsed by a CallCountersReader from its own subtree and gathered into response.Items.
 * Every other child goes to the shared ResponseMessageReader2 for the common response fields.
 */
namespace AlsaVia.Exchange {
    using System.Collections.Generic;
    using System.Xml;

    internal class RawCountersReader : ElementReader<GetItemsResponse> {
        /// <summary>
        /// Obtained once in the constructor with a null name and reused for every non-collection
        /// child.
        /// </summary>
        private ResponseMessageReader2 responseReader;
        private CallCountersReader callCountersReader;

        public RawCountersReader(string elementName) : base(elementName) {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static RawCountersReader GetInstance(string elementName) {
            RawCountersReader reader = ElementObjectRegistry.FindElement<RawCountersReader>(elementName);
            if (reader == null) {
                reader = new RawCountersReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, GetItemsResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    if (reader.LocalName == "UMReportRawCountersCollection") {
                        // The collection gets its own subtree reader, so the inner loop ends at
                        // the collection's end tag.
                        XmlReader subtree = reader.ReadSubtree();
                        // A new list per collection means an empty collection yields an empty
                        // array, not null.
                        List<StorageUsageEntry> entries = new List<StorageUsageEntry>();
                        while (this.HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "UMReportRawCounters") {
                                this.callCountersReader = CallCountersReader.GetInstance("UMReportRawCounters");
                                // Each counters element is read from its own nested subtree, so
                                // one entry cannot consume the next.
                                entries.Add(this.callCountersReader.CreateAndRead(subtree.ReadSubtree()));
                                this.SkipAttributesOfElement(reader, "UMReportRawCounters");
                            }
                            // The subtree is advanced on every pass, so nodes that are not
                            // counters are stepped over.
                            this.AdvanceReader(subtree);
                        }
                        // A later collection element would overwrite this array rather than add to
                        // it.
                        response.Items = entries.ToArray();
                    } else {
                        // Non-collection children are read by the shared reader into the same
                        // response.
                        this.responseReader.ReadContent(reader, response);
                    }
                }
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
