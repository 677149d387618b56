using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a 'WeeklyRecurrenceType' object
/// </summary>
internal class WeeklyReader : ElementReader<RelativeDatePattern>
{
    /// <summary>
    /// Interval reader
    /// </summary>
    private IntervalReader intervalReader;

    /// <summary>
    /// WeeklyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public WeeklyReader(string tagName) : base(tagName)
    {
        // Interval reader
        intervalReader = IntervalReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static WeeklyReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less interval reader.
        var instance = ElementObjectRegistry.FindElement<WeeklyReader>(tagName);
        if (instance == null)
        {
            instance = new WeeklyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">WeeklyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, RelativeDatePattern pattern)
    {
        // Moves onto the first child of the pattern element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            var str = reader.LocalName;
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                switch (str)
                {
                    case "DaysOfWeek":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str2 = reader.Value;
                            // The day list is kept as raw text in Name and is not split or
                            // validated here.
                            pattern.Name = str2;
                        }

                        break;
                    }

                    case "FirstDayOfWeek":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str3 = reader.Value;
                            // FirstDayOfWeek is stored as raw text in Value.
                            pattern.Value = str3;
                        }

                        break;
                    }

                    default:
                    {
                        // Interval and any unknown children go to the interval reader.
                        intervalReader.ReadIntervalPattern(reader, pattern);
                        break;
                    }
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
