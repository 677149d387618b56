/*
 * Fills a FilteredOperation from its children: two date-times, two integers, a text query, and a
 * filter kind parsed by UMCDRFilterByTypeParser. Each date or integer that is read also sets a
 * matching Has flag, so a caller can tell an absent value from a zero or default one. Unmatched
 * elements and attributes go to the shared ReaderBase. Text is read through IsEmptyElement, Read
 * and Value, and converted with System.Convert.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class RecordFilterReader : ElementReader<FilteredOperation>
    {
        private ReaderBase baseReader;

        public RecordFilterReader(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static RecordFilterReader GetOrCreate(string elementName)
        {
            RecordFilterReader obj = ElementObjectRegistry.FindElement<RecordFilterReader>(elementName);
            if (obj == null)
            {
                obj = new RecordFilterReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, FilteredOperation operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "StartDateTime":
                            // A self-closing StartDateTime leaves both StartDate and HasStart as
                            // they were.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.ToDateTime parses using the current culture, so the same
                                // text can give different results on machines with different
                                // settings. An empty string from an open/close pair throws
                                // FormatException.
                                operation.StartDate = System.Convert.ToDateTime(value);
                                // Set only after the conversion succeeds, so a failed parse never
                                // sets the flag.
                                operation.HasStart = true;
                            }
                            break;
                        case "EndDateTime":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.EndDate = System.Convert.ToDateTime(value);
                                operation.HasEnd = true;
                            }
                            break;
                        case "Offset":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.ToInt32 accepts an optional sign and surrounding
                                // whitespace, so " 20 " gives 20. The text 2147483648 throws
                                // OverflowException and 20.5 throws FormatException, in both cases
                                // before the flag is set.
                                operation.Limit = System.Convert.ToInt32(value);
                                operation.HasLimit = true;
                            }
                            break;
                        case "NumberOfRecords":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.Offset = System.Convert.ToInt32(value);
                                operation.HasOffset = true;
                            }
                            break;
                        case "UserLegacyExchangeDN":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Stored as raw text, with no parsing or trimming.
                                operation.Query = value;
                            }
                            break;
                        case "FilterBy":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Only the first node after the FilterBy start tag reaches the
                                // parser.
                                operation.Filter = UMCDRFilterByTypeParser.Parse(value);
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
