/*
 * Fills an OccurrenceInfo from one XML element by walking its children. The ItemId child is handed
 * to a separate reader on a subtree, while the Start, End and OriginalStart text is parsed into
 * dates. Any other child name falls through the switch without a match and is passed over by the
 * advance step at the bottom of the loop. Because GetOrCreate looks readers up in a registry,
 * callers asking for the same tag share one instance.
 */
namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads a 'ModifiedOccurrenceInfoType' object
/// </summary>
internal class OccurrenceInfoReader : ElementReader<OccurrenceInfo>
{
    /// <summary>
    /// ItemIdType reader
    /// </summary>
    private ItemIdReader itemIdReader;

    /// <summary>
    /// OccurrenceInfoReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public OccurrenceInfoReader(string tagName) : base(tagName)
    {
        // NOP
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static OccurrenceInfoReader GetOrCreate(string tagName)
    {
        // Looks up an existing reader of this type for the tag, and only on a miss builds and
        // registers a new one, so later calls with the same tag return that instance.
        var instance = ElementObjectRegistry.FindElement<OccurrenceInfoReader>(tagName);
        if (instance == null)
        {
            instance = new OccurrenceInfoReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="occurrence">ModifiedOccurrenceInfoType object</param>
    public override void ReadContent(XmlReader reader, OccurrenceInfo occurrence)
    {
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        // A do-while runs at least once, so the node the reader is on when the loop starts is
        // always examined.
        do
        {
            var str = reader.LocalName;
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                switch (str)
                {
                    case "ItemId":
                    {
                        // ItemIdType object
                        itemIdReader = ItemIdReader.GetInstance("ItemId");
                        // ReadSubtree bounds the nested reader to the ItemId element and its
                        // descendants, so it cannot consume the sibling Start or End elements.
                        occurrence.Item = itemIdReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "ItemId");
                        break;
                    }

                    case "Start":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            // Read steps from the start tag onto its content node, whose Value
                            // Convert.ToDateTime parses with the current culture; text that does
                            // not parse throws FormatException and ends the whole read.
                            reader.Read();
                            var str2 = reader.Value;
                            occurrence.Start = Convert.ToDateTime(str2);
                        }

                        break;
                    }

                    case "End":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str3 = reader.Value;
                            occurrence.End = Convert.ToDateTime(str3);
                        }

                        break;
                    }

                    case "OriginalStart":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str4 = reader.Value;
                            occurrence.OriginalStart = Convert.ToDateTime(str4);
                        }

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
