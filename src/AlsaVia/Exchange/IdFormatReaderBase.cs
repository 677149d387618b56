/*
 * Reads the id format part shared by identifier types. A node named Format is parsed by
 * IdFormatTypeParser into the object's Format, and other names are ignored. FolderIdReader calls
 * ReadFormat for every node it does not handle itself, passing its IdEntry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class IdFormatReaderBase : XmlElementObject
    {
        public IdFormatReaderBase(string elementName) : base((elementName))
        {
        }

        public static IdFormatReaderBase Create(string elementName)
        {
            IdFormatReaderBase serializer = ElementObjectRegistry.FindElement<IdFormatReaderBase>(elementName);
            if (serializer == null)
            {
                serializer = new IdFormatReaderBase(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public void ReadFormat(XmlReader reader, IdFormatBase idFormat)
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
                        // There is no empty-element check here; the content is read directly from
                        // the current node with ReadContentAsString.
                        case "Format":
                            {
                                // Serialize IdFormatType element
                                string formatText = reader.ReadContentAsString();
                                var formatType = IdFormatTypeParser.ParseIdFormatType((formatText));
                                // Format is assigned only after parsing returns, so if the parser
                                // throws, the previous Format stays in place.
                                idFormat.Format = (formatType);
                                break;
                            }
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
