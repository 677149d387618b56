using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a recurrence pattern that carries only the interval data
/// </summary>
internal class PatternVariantAReader : ElementReader<YearlyPattern>
{
    /// <summary>
    /// Interval base reader
    /// </summary>
    private IntervalBaseReader intervalBaseReader;

    /// <summary>
    /// PatternVariantAReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public PatternVariantAReader(string tagName) : base(tagName)
    {
        // Interval base reader
        intervalBaseReader = IntervalBaseReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static PatternVariantAReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less interval base reader.
        var instance = ElementObjectRegistry.FindElement<PatternVariantAReader>(tagName);
        if (instance == null)
        {
            instance = new PatternVariantAReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">Yearly pattern object</param>
    public override void ReadContent(XmlReader reader, YearlyPattern pattern)
    {
        // Moves onto the first child of the pattern element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                // Only the interval is read; every other child is skipped through the delegate
                // chain.
                intervalBaseReader.ReadIntervalBasePattern(reader, pattern);
            }

            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
