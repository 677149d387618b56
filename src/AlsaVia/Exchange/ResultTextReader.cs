/*
 * Reads a ResolvedName by taking the Result value into Mailbox, whether Result comes as an
 * attribute or as a child element. It runs on a subtree passed in by RecognitionResultReader and
 * follows the same position and advance loop.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class ResultTextReader : ElementReader<ResolvedName> {
        public ResultTextReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Returns the reader registered under elementName, creating and registering one only when
        /// the lookup finds none.
        /// </summary>
        public static ResultTextReader GetInstance(string elementName) {
            ResultTextReader reader = ElementObjectRegistry.FindElement<ResultTextReader>(elementName);
            if (reader == null) {
                reader = new ResultTextReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, ResolvedName result) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    if (reader.LocalName == "Result") {
                        // On an attribute node, ReadContentAsString returns the attribute's value
                        // directly, with no move onto a text node.
                        if (reader.NodeType == XmlNodeType.Attribute) {
                            result.Mailbox = reader.ReadContentAsString();
                        } else if (!reader.IsEmptyElement) {
                            reader.Read();
                            result.Mailbox = reader.Value;
                        }
                    }
                }
                // The reader moves only while HasElementName holds, and CanReadElement ends the
                // loop.
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
