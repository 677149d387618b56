/*
 * Reads a GetUserAvailabilityResponse by sending every element or attribute node to the shared
 * ResponseMessageReader2, which fills the common response fields. This class only positions the
 * reader and runs the advance loop.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class ResponseReader : ElementReader<GetUserAvailabilityResponse> {
        private ResponseMessageReader2 responseReader;

        public ResponseReader(string elementName) : base(elementName) {
            // The shared reader is fetched once with a null name and reused for every call on this
            // instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ResponseReader GetInstance(string elementName) {
            ResponseReader reader = ElementObjectRegistry.FindElement<ResponseReader>(elementName);
            if (reader == null) {
                reader = new ResponseReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, GetUserAvailabilityResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Every matching node is read into the same response, so a field set twice
                    // keeps its last value.
                    this.responseReader.ReadContent(reader, response);
                }
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
