namespace AlsaVia.Exchange;

using System.Xml;

/// <summary>
/// Reads the common part of a recurrence pattern
/// </summary>
internal class RecurrenceBaseReader : XmlElementObject
{
    /// <summary>
    /// RecurrenceBaseReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public RecurrenceBaseReader(string tagName) : base(tagName)
    {
        // NOP
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static RecurrenceBaseReader GetOrCreate(string tagName)
    {
        // Callers pass null, so every caller shares the single tag-less instance.
        var instance = ElementObjectRegistry.FindElement<RecurrenceBaseReader>(tagName);
        if (instance == null)
        {
            instance = new RecurrenceBaseReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">Recurrence pattern object</param>
    public void ReadBasePattern(XmlReader reader, RecurrencePattern pattern)
    {
        // Same entry step as the other readers: move onto the first child before scanning.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        // Reads no values; it only walks past the nodes it is given, so unknown children of a
        // pattern are ignored instead of failing the read.
        do
        {
            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
