/*
 * Reads a ResolveNamesResponse: a RecognitionResult child is parsed by a ResultTextReader into
 * response.Resolution, and every other child goes to the shared ResponseMessageReader2. Both
 * readers write to the same response object during one pass over its children.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class RecognitionResultReader : ElementReader<ResolveNamesResponse> {
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Set from GetInstance each time a RecognitionResult child appears.
        /// </summary>
        private ResultTextReader resultTextReader;

        public RecognitionResultReader(string elementName) : base(elementName) {
            // The shared reader is fetched once with a null name and reused for every call.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static RecognitionResultReader GetInstance(string elementName) {
            RecognitionResultReader reader = ElementObjectRegistry.FindElement<RecognitionResultReader>(elementName);
            if (reader == null) {
                reader = new RecognitionResultReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, ResolveNamesResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    if (reader.LocalName == "RecognitionResult") {
                        // Keyed by "RecognitionResult", so all responses share one registered
                        // ResultTextReader.
                        this.resultTextReader = ResultTextReader.GetInstance("RecognitionResult");
                        // The nested reader sees only this child's subtree; a second
                        // RecognitionResult replaces Resolution.
                        response.Resolution = this.resultTextReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "RecognitionResult");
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
