using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a 'DailyRecurrenceType' object
/// </summary>
internal class DailyReader : ElementReader<WeeklyPattern>
{
    /// <summary>
    /// Interval reader
    /// </summary>
    private IntervalReader intervalReader;

    /// <summary>
    /// DailyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public DailyReader(string tagName) : base(tagName)
    {
        // Interval reader
        intervalReader = IntervalReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static DailyReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less interval reader.
        var instance = ElementObjectRegistry.FindElement<DailyReader>(tagName);
        if (instance == null)
        {
            instance = new DailyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">DailyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, WeeklyPattern pattern)
    {
        // Moves onto the first child of the pattern element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            // Daily patterns have no fields of their own; every element child goes to the interval
            // reader.
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                // The interval reader reads Interval and skips any other child it is given.
                intervalReader.ReadIntervalPattern(reader, pattern);
            }

            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
