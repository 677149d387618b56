/*
 * Fills a ReferenceAttachment. The AttachLongPathName text is copied into SourceUrl, and every
 * other child or attribute is passed to a shared AttachmentReader that fills the same attachment.
 * Instances are pooled per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
    internal class LongPathAttachmentReader : ElementReader<ReferenceAttachment> {
        private AttachmentReader attachmentReader;

        public LongPathAttachmentReader(string elementName) : base(elementName) {
            // Fetched once with a null name and reused for every element this reader does not
            // match.
            attachmentReader = AttachmentReader.GetOrCreate(null);
        }

        public static LongPathAttachmentReader GetInstance(string elementName) {
            LongPathAttachmentReader instance = ElementObjectRegistry.FindElement<LongPathAttachmentReader>(elementName);
            if (instance == null) {
                instance = new LongPathAttachmentReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, ReferenceAttachment attachment) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "AttachLongPathName":
                            // An empty <AttachLongPathName/> has no text node, so SourceUrl keeps
                            // its previous value. The text is otherwise copied verbatim, with no
                            // trimming.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string value = reader.Value;
                                attachment.SourceUrl = value;
                            }
                            break;
                        default:
                            // Delegation uses the live reader, so the position AttachmentReader
                            // leaves is the one the loop advances from.
                            attachmentReader.ReadContent(reader, attachment);
                            break;
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
}
