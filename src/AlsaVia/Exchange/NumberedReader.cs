namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads a 'NumberedRecurrenceRangeType' object
/// </summary>
internal class NumberedReader : ElementReader<NumberedRange>
{
    /// <summary>
    /// Start date reader
    /// </summary>
    private StartDateReader startDateReader;

    /// <summary>
    /// NumberedReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public NumberedReader(string tagName) : base(tagName)
    {
        // Start date reader
        startDateReader = StartDateReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static NumberedReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less start date reader.
        var instance = ElementObjectRegistry.FindElement<NumberedReader>(tagName);
        if (instance == null)
        {
            instance = new NumberedReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="range">NumberedRecurrenceRangeType object</param>
    public override void ReadContent(XmlReader reader, NumberedRange range)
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
                if (str == "NumberOfOccurrences")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        var str2 = reader.Value;
                        // The count is not range-checked here; zero or a negative number is stored
                        // as given, and non-numeric text throws.
                        range.NumberOfOccurrences = Convert.ToInt32(str2);
                    }
                }
                else
                {
                    // StartDate and other children go to the start date reader.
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
