/*
 * Writes a SearchResultType as StatisticsOnly or PreviewOnly through XmlWriter.WriteValue at the
 * writer's current position; any other value throws ArgumentOutOfRangeException without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class SearchResultWriter
    {
        public SearchResultWriter()
        {
        }

        public static void WriteSearchResult(XmlWriter writer, SearchResultType value)
        {
            SearchResultType current = value;
            switch (current)
            {
            // With only two cases, every value other than those two is rejected here rather than
            // written.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case SearchResultType.StatisticsOnly:
                {
                    writer.WriteValue("StatisticsOnly");
                    break;
                }
            case SearchResultType.PreviewOnly:
                {
                    writer.WriteValue("PreviewOnly");
                    break;
                }
            }
        }
    }
}
