/*
 * Reads one response-message entry for a delegate into a DelegateUserEntry. A DelegateUser child
 * is parsed by DelegateUserReader and stored on the entry. Every other node goes to
 * ResponseMessageReader2 for the shared response fields. DelegateResponseReaderBase creates this
 * reader for each DelegateUserResponseMessageType element and collects the entries it returns.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateUserResponseReader : ElementReader<DelegateUserEntry>
    {
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Looked up only when a DelegateUser child appears; until then it stays null.
        /// </summary>
        private DelegateUserReader delegateUserReader;

        public DelegateUserResponseReader(string elementName) : base((elementName))
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static DelegateUserResponseReader Create(string elementName)
        {
            DelegateUserResponseReader serializer = ElementObjectRegistry.FindElement<DelegateUserResponseReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateUserResponseReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DelegateUserEntry entry)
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
                        // The nested reader sees only the DelegateUser subtree, and its result
                        // replaces the entry's DelegateUser, so a second DelegateUser child would
                        // overwrite the first.
                        case "DelegateUser":
                            // Set serializer for DelegateUserType
                            delegateUserReader = DelegateUserReader.Create("DelegateUser");

                            // Serialize DelegateUserType
                            entry.DelegateUser = delegateUserReader.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the DelegateUserType
                            SkipAttributesOfElement(reader, "DelegateUser");
                            break;
                        default:
                            // The entry itself is passed down, so ResponseMessageReader2 writes
                            // the common response fields onto the same object.
                            responseReader.ReadContent(reader, entry); break;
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
