using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a 'NoEndRecurrenceRangeType' object
/// </summary>
internal class NoEndReader : ElementReader<NoEndRange>
{
    /// <summary>
    /// Start date reader
    /// </summary>
    private StartDateReader startDateReader;

    /// <summary>
    /// NoEndReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public NoEndReader(string tagName) : base(tagName)
    {
        // Start date reader
        startDateReader = StartDateReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static NoEndReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less start date reader.
        var instance = ElementObjectRegistry.FindElement<NoEndReader>(tagName);
        if (instance == null)
        {
            instance = new NoEndReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="range">NoEndRecurrenceRangeType object</param>
    public override void ReadContent(XmlReader reader, NoEndRange range)
    {
        // Moves onto the first child of the range element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                // A no-end range carries only a start date, so every child goes to the start date
                // reader.
                startDateReader.ReadStartDateRange(reader, range);
            }

            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
