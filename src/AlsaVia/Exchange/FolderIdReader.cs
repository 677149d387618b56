/*
 * Reads a folder identifier into an IdEntry. A node named FolderId supplies the Id string. Every
 * other element or attribute goes to IdFormatReaderBase, which reads the Format value. Both
 * readers write into the same IdEntry, which ReadFormat accepts as an IdFormatBase.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class FolderIdReader : ElementReader<IdEntry>
    {
        private IdFormatReaderBase idFormatReader;

        public FolderIdReader(string elementName) : base((elementName))
        {
            idFormatReader = IdFormatReaderBase.Create(null);
        }

        public static FolderIdReader Create(string elementName)
        {
            FolderIdReader serializer = ElementObjectRegistry.FindElement<FolderIdReader>(elementName);
            if (serializer == null)
            {
                serializer = new FolderIdReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, IdEntry idEntry)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // Read with ReadContentAsString and no empty-element check, unlike the
                        // text branches in the delegate readers.
                        case "FolderId":
                            {
                                // Serialize string attribute
                                string folderId = reader.ReadContentAsString();
                                // The identifier is stored exactly as read, with no trimming or
                                // validation.
                                idEntry.Id = (folderId);
                                break;
                            }
                        default:
                            // Any name other than FolderId is passed along, so Format and any
                            // unrecognised names are left to the format reader.
                            idFormatReader.ReadFormat(reader, idEntry); break;
                    }
                }
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
