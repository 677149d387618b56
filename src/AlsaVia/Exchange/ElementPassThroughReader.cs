/*
 * Reads a response element that has no content of its own beyond the common response fields. Every
 * element or attribute node is handed unchanged to ResponseMessageReader2, which fills the
 * EmptyResponse. Create returns the reader the registry holds for the name, or builds and
 * registers one.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ElementPassThroughReader : ElementReader<EmptyResponse>
    {
        private ResponseMessageReader2 responseReader;

        public ElementPassThroughReader(string elementName) : base((elementName))
        {
            // Fetched with a null name, as in the other response readers here.
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ElementPassThroughReader Create(string elementName)
        {
            ElementPassThroughReader serializer = ElementObjectRegistry.FindElement<ElementPassThroughReader>(elementName);
            if (serializer == null)
            {
                serializer = new ElementPassThroughReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, EmptyResponse response)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Only a default branch, so the node name is never checked at this level.
                    switch (reader.LocalName)
                    {
                        default:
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
