/*
 * Reads an element into a NoOpOperation without extracting any field. Every element or attribute
 * node is passed to the shared ReaderBase, which advances through it, and the loop then moves on
 * until CanReadElement says to stop. GetOrCreate returns the one instance registered for an
 * element name, creating it on first use.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class IgnoredElementReader3 : ElementReader<NoOpOperation>
    {
        private ReaderBase baseReader;

        public IgnoredElementReader3(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static IgnoredElementReader3 GetOrCreate(string elementName)
        {
            IgnoredElementReader3 obj = ElementObjectRegistry.FindElement<IgnoredElementReader3>(elementName);
            if (obj == null)
            {
                obj = new IgnoredElementReader3(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, NoOpOperation operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // No local name is inspected, so every child is routed to the same handler.
                    baseReader.ReadCommonElement(reader, operation);
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }
    }
}
