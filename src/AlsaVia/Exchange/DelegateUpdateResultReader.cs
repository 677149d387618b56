/*
 * Reads an update-delegate response element into an UpdateDelegateResponse through the shared
 * DelegateResponseReaderBase. That reader turns ResponseMessages into the Delegates array and
 * passes other nodes to the common response reader. Create returns the registered reader for the
 * name, or makes and registers one if the registry has none.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateUpdateResultReader : ElementReader<UpdateDelegateResponse>
    {
        private DelegateResponseReaderBase delegateResponseReader;

        public DelegateUpdateResultReader(string elementName) : base((elementName))
        {
            // Same null-named lookup as the add and remove readers, so the delegate list is read
            // by one shared implementation.
            delegateResponseReader = DelegateResponseReaderBase.Create(null);
        }

        public static DelegateUpdateResultReader Create(string elementName)
        {
            DelegateUpdateResultReader serializer = ElementObjectRegistry.FindElement<DelegateUpdateResultReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateUpdateResultReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, UpdateDelegateResponse response)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Only a default branch exists; every element or attribute, whatever its name,
                    // is passed on to the shared reader.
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
