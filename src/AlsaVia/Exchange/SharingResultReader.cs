/*
 * Reads the result of resolving sharing recipients into a ResolutionResponse. Two collection
 * elements are read as lists. Each EncryptedSharedFolderData child becomes a Resolution through
 * EncryptedSharedFolderDataReader. Each InvalidRecipient child becomes an InvalidRecipient2
 * through InvalidRecipientReader. Each list is turned into an array and stored when its collection
 * ends, and every other node goes to ResponseMessageReader2 for the shared response fields.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SharingResultReader : ElementReader<ResolutionResponse>
    {
        /// <summary>
        /// Obtained once in the constructor. The two item readers below are fetched from the
        /// registry only when an item of their kind is met, so each stays null until then.
        /// </summary>
        private ResponseMessageReader2 responseReader;
        private EncryptedSharedFolderDataReader folderDataReader;
        private InvalidRecipientReader invalidRecipientReader;

        public SharingResultReader(string elementName) : base((elementName))
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static SharingResultReader Create(string elementName)
        {
            SharingResultReader serializer = ElementObjectRegistry.FindElement<SharingResultReader>(elementName);
            if (serializer == null)
            {
                serializer = new SharingResultReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, ResolutionResponse response)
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
                        case "EncryptedSharedFolderDataCollection":
                            {
                                // Serialize ArrayOfEncryptedSharedFolderDataType element
                                XmlReader subtreeReader = reader.ReadSubtree();
                                // ReadSubtree bounds the inner loop to this collection element. A
                                // fresh list per collection means a second
                                // EncryptedSharedFolderDataCollection replaces the earlier
                                // Resolutions array instead of extending it.
                                System.Collections.Generic.List<Resolution> resolutionList = new System.Collections.Generic.List<Resolution>();
                                // Each pass handles at most one child and then steps the subtree
                                // reader forward, so items are added in document order.
                                while (HasMoreContent(subtreeReader))
                                {
                                    // If it's an element, determine which "subserializer" to use.
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        // Children with other names are not collected;
                                        // AdvanceReader simply steps over them.
                                        switch (subtreeReader.LocalName)
                                        {
                                            case "EncryptedSharedFolderData":
                                                // Set serializer for EncryptedSharedFolderDataType[]
                                                folderDataReader = EncryptedSharedFolderDataReader.Create("EncryptedSharedFolderData");

                                                // Serialize EncryptedSharedFolderDataType[]
                                                resolutionList.Add(folderDataReader.CreateAndRead(subtreeReader.ReadSubtree()));

                                                // Ensure we are at the end of the EncryptedSharedFolderDataType[]
                                                SkipAttributesOfElement(reader, "EncryptedSharedFolderData");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtreeReader);
                                }
                                // Written after the inner loop finishes, so Resolutions changes
                                // once per collection. An empty collection gives a zero-length
                                // array, while a missing one leaves Resolutions as it was.
                                response.Resolutions = (resolutionList.ToArray()
                                  );
                                break;
                            }
                        case "InvalidRecipients":
                            {
                                // Serialize ArrayOfInvalidRecipientType element
                                XmlReader subtreeReader = reader.ReadSubtree();
                                // Built the same way as the resolution list, with one
                                // InvalidRecipient2 per InvalidRecipient child, and a repeated
                                // collection element replaces the earlier result.
                                System.Collections.Generic.List<InvalidRecipient2> invalidRecipientList = new System.Collections.Generic.List<InvalidRecipient2>();
                                while (HasMoreContent(subtreeReader))
                                {
                                    // If it's an element, determine which "subserializer" to use.
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        switch (subtreeReader.LocalName)
                                        {
                                            case "InvalidRecipient":
                                                // Set serializer for InvalidRecipientType[]
                                                invalidRecipientReader = InvalidRecipientReader.Create("InvalidRecipient");

                                                // Serialize InvalidRecipientType[]
                                                invalidRecipientList.Add(invalidRecipientReader.CreateAndRead(subtreeReader.ReadSubtree()));

                                                // Ensure we are at the end of the InvalidRecipientType[]
                                                SkipAttributesOfElement(reader, "InvalidRecipient");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtreeReader);
                                }
                                // For example, a collection holding two InvalidRecipient children
                                // yields an array of length two; with none, it yields an empty
                                // array, not null.
                                response.InvalidRecipients = (invalidRecipientList.ToArray()
                                  );
                                break;
                            }
                        default:
                            // Any name other than the two collections is passed to
                            // ResponseMessageReader2 together with the same response object.
                            responseReader.ReadContent(reader, response); break;
                    }
                }
                // The reader is advanced only while HasElementName is true, and a false
                // CanReadElement ends reading with both arrays as they stand.
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
