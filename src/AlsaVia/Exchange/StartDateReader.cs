namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads the 'StartDate' of a recurrence range
/// </summary>
internal class StartDateReader : XmlElementObject
{
    /// <summary>
    /// StartDateReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public StartDateReader(string tagName) : base(tagName)
    {
        // NOP
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static StartDateReader GetOrCreate(string tagName)
    {
        // One tag-less instance is shared by all three range readers.
        var instance = ElementObjectRegistry.FindElement<StartDateReader>(tagName);
        if (instance == null)
        {
            instance = new StartDateReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="range">Recurrence range object</param>
    public void ReadStartDateRange(XmlReader reader, RecurrenceRange range)
    {
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            var str = reader.LocalName;
            // Only a non-empty StartDate is read; any other node is passed over silently.
            if ((reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) && str == "StartDate" && !reader.IsEmptyElement)
            {
                reader.Read();
                var str2 = reader.Value;
                // A zone suffix is dropped, so the date stays as sent; unparsable text throws.
                range.StartDate = XmlConvert.ToDateTime(str2, XmlDateTimeSerializationMode.Unspecified);
            }

            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
