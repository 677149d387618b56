using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a recurrence pattern through the interval reader
/// </summary>
internal class IntervalBaseReader : XmlElementObject
{
    /// <summary>
    /// Interval reader
    /// </summary>
    private IntervalReader intervalReader;

    /// <summary>
    /// IntervalBaseReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public IntervalBaseReader(string tagName) : base(tagName)
    {
        // Interval reader
        intervalReader = IntervalReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static IntervalBaseReader GetOrCreate(string tagName)
    {
        // Shared tag-less instance used by the pattern variant readers.
        var instance = ElementObjectRegistry.FindElement<IntervalBaseReader>(tagName);
        if (instance == null)
        {
            instance = new IntervalBaseReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">Month interval pattern object</param>
    public void ReadIntervalBasePattern(XmlReader reader, MonthIntervalPattern pattern)
    {
        // Moves onto the first child before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            // Only element and attribute nodes are handed on; other node kinds are just advanced
            // past.
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                // All handling is delegated, so only Interval is stored on the pattern.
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
