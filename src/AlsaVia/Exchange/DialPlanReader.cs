/*
 * Reads three text children into a GroupedOperation. DailPlanGuid text becomes Name, GatewayGuid
 * text becomes Label, and GroupRecordsBy is converted by UMCDRGroupByTypeParser into GroupBy.
 * Other elements and attributes go to the shared ReaderBase, which moves past them without setting
 * anything on the operation. GetOrCreate caches one reader per element name.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class DialPlanReader : ElementReader<GroupedOperation>
    {
        private ReaderBase baseReader;

        public DialPlanReader(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static DialPlanReader GetOrCreate(string elementName)
        {
            DialPlanReader obj = ElementObjectRegistry.FindElement<DialPlanReader>(elementName);
            if (obj == null)
            {
                obj = new DialPlanReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, GroupedOperation operation)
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
                    switch (localName)
                    {
                        case "DailPlanGuid":
                            // A self-closing element is skipped here, keeping Name unchanged. For
                            // an open/close pair with no text, Read lands on the end tag, whose
                            // Value is an empty string, so Name becomes empty.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.Name = value;
                            }
                            break;
                        case "GatewayGuid":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.Label = value;
                            }
                            break;
                        case "GroupRecordsBy":
                            if (!reader.IsEmptyElement)
                            {
                                // Only the first node after the start tag is passed to the parser,
                                // and an empty open/close pair gives it an empty string.
                                reader.Read();
                                string value = reader.Value;
                                operation.GroupBy = UMCDRGroupByTypeParser.Parse(value);
                            }
                            break;
                        default:
                            baseReader.ReadCommonElement(reader, operation);
                            break;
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
