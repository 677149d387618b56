/*
 * Fills a FileAttachment from a file attachment element. IsContactPhoto and Content are handled
 * here, and every other child or attribute is passed to a shared AttachmentReader that writes into
 * the same attachment. Instances are pooled per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
    internal class ContactPhotoReader : ElementReader<FileAttachment> {
        /// <summary>
        /// Fetched once in the constructor under a null name and used for every element not matched
        /// below.
        /// </summary>
        private AttachmentReader attachmentReader;

        public ContactPhotoReader(string elementName) : base(elementName) {
            attachmentReader = AttachmentReader.GetOrCreate(null);
        }

        public static ContactPhotoReader GetInstance(string elementName) {
            ContactPhotoReader instance = ElementObjectRegistry.FindElement<ContactPhotoReader>(elementName);
            if (instance == null) {
                instance = new ContactPhotoReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, FileAttachment attachment) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "IsContactPhoto":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                // Convert.ToBoolean throws FormatException on anything but true or
                                // false. The second property is set only after the conversion
                                // succeeds.
                                attachment.IsContentIncluded = System.Convert.ToBoolean(text);
                                attachment.IsReference = true;
                            }
                            break;
                        case "Content":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                // Base64 text is decoded into a new byte array: four characters
                                // give three bytes, and eight characters ending in == give four.
                                // Malformed text throws FormatException. An empty element leaves
                                // Content as it was.
                                attachment.Content = System.Convert.FromBase64String(text);
                            }
                            break;
                        default:
                            // Delegation passes the live reader, so the loop resumes from the
                            // position the AttachmentReader leaves.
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
