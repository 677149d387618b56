namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads an 'EndDateRecurrenceRangeType' object
/// </summary>
internal class EndDateReader : ElementReader<EndDateRange>
{
    /// <summary>
    /// Start date reader
    /// </summary>
    private StartDateReader startDateReader;

    /// <summary>
    /// EndDateReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public EndDateReader(string tagName) : base(tagName)
    {
        // Start date reader
        startDateReader = StartDateReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static EndDateReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less start date reader.
        var instance = ElementObjectRegistry.FindElement<EndDateReader>(tagName);
        if (instance == null)
        {
            instance = new EndDateReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="range">EndDateRecurrenceRangeType object</param>
    public override void ReadContent(XmlReader reader, EndDateRange range)
    {
        // Moves onto the first child of the range element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            var str = reader.LocalName;
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                if (str == "EndDate")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        var str2 = reader.Value;
                        // An empty EndDate keeps the earlier value; unparsable text throws.
                        if (!string.IsNullOrWhiteSpace(str2))
                        {
                            range.EndDate = XmlConvert.ToDateTime(str2, XmlDateTimeSerializationMode.Unspecified);
                        }
                    }
                }
                else
                {
                    // StartDate and any unknown children go to the start date reader, which keeps
                    // only StartDate.
                    startDateReader.ReadStartDateRange(reader, range);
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
