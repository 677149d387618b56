/*
 * Reads a sharing-folder response into a RecipientResponse. A SharingFolderId child is parsed by
 * the FolderIdParser that GetOrCreate returns and is stored as Recipient. Every other node goes to
 * ResponseMessageReader2 for the common response fields.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SharingFolderReader : ElementReader<RecipientResponse>
    {
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Fetched through FolderIdParser.GetOrCreate only when a SharingFolderId child is met, so
        /// it stays null before then.
        /// </summary>
        private FolderIdParser folderIdParser;

        public SharingFolderReader(string elementName) : base((elementName))
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static SharingFolderReader Create(string elementName)
        {
            SharingFolderReader serializer = ElementObjectRegistry.FindElement<SharingFolderReader>(elementName);
            if (serializer == null)
            {
                serializer = new SharingFolderReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, RecipientResponse response)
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
                        // The nested parser reads only the SharingFolderId subtree, and its result
                        // replaces Recipient, so a second such child would overwrite the first.
                        case "SharingFolderId":
                            // Set serializer for TargetFolderIdType
                            folderIdParser = FolderIdParser.GetOrCreate("SharingFolderId");

                            // Serialize TargetFolderIdType
                            response.Recipient = folderIdParser.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the TargetFolderIdType
                            SkipAttributesOfElement(reader, "SharingFolderId");
                            break;
                        default:
                            // The same response object is passed down, so the common fields are
                            // written onto it directly.
                            responseReader.ReadContent(reader, response); break;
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
