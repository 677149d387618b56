/*
 * Reads an add-delegate response element into an AddDelegateResponse. It hands every element or
 * attribute node to one DelegateResponseReaderBase, which fills the Delegates array and the common
 * response fields on the same object. Create returns the reader that ElementObjectRegistry finds
 * for the name; if there is none, it builds a new reader and registers it before returning it.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateAddResultReader : ElementReader<AddDelegateResponse>
    {
        private DelegateResponseReaderBase delegateResponseReader;

        public DelegateAddResultReader(string elementName) : base((elementName))
        {
            // The helper is looked up with a null element name, the same lookup the remove, update
            // and meeting-delivery readers make for it.
            delegateResponseReader = DelegateResponseReaderBase.Create(null);
        }

        public static DelegateAddResultReader Create(string elementName)
        {
            DelegateAddResultReader serializer = ElementObjectRegistry.FindElement<DelegateAddResultReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateAddResultReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, AddDelegateResponse response)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // The switch has only a default branch, so the node name is never checked
                    // here. ResponseMessages and every other name are left to the shared reader,
                    // which accepts the response as a DelegateResponseBase.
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
