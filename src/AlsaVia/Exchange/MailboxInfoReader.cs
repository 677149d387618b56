/*
 * Reads an element into an IdFormatEntry. Id, Mailbox and IsArchive nodes are read here. Any other
 * element or attribute node is passed to an IdFormatReaderBase created in the constructor, which
 * fills the same entry.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class MailboxInfoReader : ElementReader<IdFormatEntry>
    {
        private IdFormatReaderBase formatReader;

        public MailboxInfoReader(string elementName)
            : base(elementName)
        {
            // Kept for the reader's lifetime because the default branch calls its ReadFormat for
            // each unmatched node.
            formatReader = IdFormatReaderBase.Create(null);
        }

        public static MailboxInfoReader GetOrCreate(string elementName)
        {
            MailboxInfoReader reader = ElementObjectRegistry.FindElement<MailboxInfoReader>(elementName);
            if (reader == null)
            {
                reader = new MailboxInfoReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        public override void ReadContent(XmlReader xmlReader, IdFormatEntry entry)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Id":
                            // Id and Mailbox take the node's text content as a string, replacing
                            // any earlier value.
                            entry.Id = xmlReader.ReadContentAsString();
                            break;
                        case "Mailbox":
                            entry.Mailbox = xmlReader.ReadContentAsString();
                            break;
                        case "IsArchive":
                            // ReadContentAsBoolean follows xs:boolean, so "true" and "1" give true
                            // while "false" and "0" give false. IsConverted records that IsArchive
                            // was present.
                            entry.IsEncoded = xmlReader.ReadContentAsBoolean();
                            entry.IsConverted = true;
                            break;
                        default:
                            formatReader.ReadFormat(xmlReader, entry);
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
        }

    }
}
