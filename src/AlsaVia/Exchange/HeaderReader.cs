/*
 * Reads a DeleteFolderResponse by passing every element or attribute node to the shared
 * ResponseMessageReader2 for the common response fields. It adds no cases of its own; it only
 * positions the reader and runs the advance loop.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class HeaderReader : ElementReader<DeleteFolderResponse> {
        private ResponseMessageReader2 responseReader;

        public HeaderReader(string elementName) : base(elementName) {
            // The shared reader is fetched once with a null name and reused for the lifetime of
            // this instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static HeaderReader GetInstance(string elementName) {
            HeaderReader reader = ElementObjectRegistry.FindElement<HeaderReader>(elementName);
            if (reader == null) {
                reader = new HeaderReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, DeleteFolderResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Every matching node goes to the shared reader, which works directly on this
                    // response object.
                    this.responseReader.ReadContent(reader, response);
                }
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
