/*
 * Reads an element whose content centres on a CDRData child into an ItemOperation2. The CDRData
 * subtree goes to a CallDataRecordReader, and the object it builds becomes the operation's Target.
 * Any other element or attribute is passed to the shared ReaderBase. GetOrCreate keeps one
 * instance per element name in ElementObjectRegistry, so the callDataRecordReader field is shared
 * by every caller of that name and is reassigned on each CDRData.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class CdrDataRecordReader : ElementReader<ItemOperation2>
    {
        private ReaderBase baseReader;

        private CallDataRecordReader callDataRecordReader;

        public CdrDataRecordReader(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static CdrDataRecordReader GetOrCreate(string elementName)
        {
            CdrDataRecordReader obj = ElementObjectRegistry.FindElement<CdrDataRecordReader>(elementName);
            if (obj == null)
            {
                obj = new CdrDataRecordReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, ItemOperation2 operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    if (object.Equals(localName, "CDRData"))
                    {
                        callDataRecordReader = CallDataRecordReader.GetInstance("CDRData");
                        // ReadSubtree gives a reader limited to CDRData and its descendants. The
                        // outer reader must not be used while that reader is active. When the
                        // subtree reader is closed, XmlReader leaves the outer one on CDRData's
                        // end tag.
                        System.Xml.XmlReader subtree = reader.ReadSubtree();
                        operation.Target = callDataRecordReader.CreateAndRead(subtree);
                        SkipAttributesOfElement(reader, "CDRData");
                    }
                    else
                    {
                        baseReader.ReadCommonElement(reader, operation);
                    }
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
