/*
 * Consumes an element for an EmptyOperation by handing each element or attribute node to the
 * shared ReaderBase and then advancing, so nothing is copied into the operation here. GetOrCreate
 * provides one cached instance per element name, registered in ElementObjectRegistry on first
 * request.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PassThroughReader2 : ElementReader<EmptyOperation>
    {
        private ReaderBase baseReader;

        public PassThroughReader2(string elementName)
            : base(elementName)
        {
            // The ReaderBase is looked up once at construction under a null name and reused for
            // all later ReadContent calls.
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static PassThroughReader2 GetOrCreate(string elementName)
        {
            PassThroughReader2 obj = ElementObjectRegistry.FindElement<PassThroughReader2>(elementName);
            if (obj == null)
            {
                obj = new PassThroughReader2(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, EmptyOperation operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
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
