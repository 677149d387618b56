/*
 * Reads a remove-delegate response element into a RemoveDelegateResponse by passing each element
 * or attribute node to the shared DelegateResponseReaderBase. That reader collects the
 * per-delegate results and the common response fields on the same object. Create reuses the reader
 * the registry finds for the element name, or builds and registers one.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateRemoveResultReader : ElementReader<RemoveDelegateResponse>
    {
        private DelegateResponseReaderBase delegateResponseReader;

        public DelegateRemoveResultReader(string elementName) : base((elementName))
        {
            // Obtained with a null name, so this uses the same registry lookup as the add and
            // update readers.
            delegateResponseReader = DelegateResponseReaderBase.Create(null);
        }

        public static DelegateRemoveResultReader Create(string elementName)
        {
            DelegateRemoveResultReader serializer = ElementObjectRegistry.FindElement<DelegateRemoveResultReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateRemoveResultReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, RemoveDelegateResponse response)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // No named cases exist, so every node, whatever its name, is read by the
                    // shared delegate response logic.
                    switch (reader.LocalName)
                    {
                        default:
                            delegateResponseReader.ReadResponse(reader, response); break;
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
