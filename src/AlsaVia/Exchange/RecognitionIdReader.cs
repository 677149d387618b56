/*
 * Reads an ExpandDlResponse in which a RecognitionId child goes to a RequestIdResponseReader and
 * every other child goes to the shared ResponseMessageReader2. The nested result is stored in
 * response.Group; the common fields are filled by the shared reader on the same object.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class RecognitionIdReader : ElementReader<ExpandDlResponse> {
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Assigned from GetOrCreate each time a RecognitionId child is met.
        /// </summary>
        private RequestIdResponseReader requestIdResponseReader;

        public RecognitionIdReader(string elementName) : base(elementName) {
            // The shared reader is fetched once with a null name and kept for all later calls.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static RecognitionIdReader GetInstance(string elementName) {
            RecognitionIdReader reader = ElementObjectRegistry.FindElement<RecognitionIdReader>(elementName);
            if (reader == null) {
                reader = new RecognitionIdReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, ExpandDlResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    if (reader.LocalName == "RecognitionId") {
                        // This nested reader is obtained through GetOrCreate, keyed by
                        // "RecognitionId".
                        this.requestIdResponseReader = RequestIdResponseReader.GetOrCreate("RecognitionId");
                        // Only the RecognitionId subtree is passed on; a repeated child replaces
                        // Group.
                        response.Group = this.requestIdResponseReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "RecognitionId");
                    } else {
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
