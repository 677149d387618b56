/*
 * Reads a ReadFlagChange entry into an ItemReferenceState. ItemId is read from its subtree by an
 * ItemIdReader, and IsRead's text becomes IsPresent. ItemChangesReader stores the result of this
 * reader in its change list for each ReadFlagChange element.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class ReadFlagChangeReader : ElementReader<ItemReferenceState>
    {
        private ItemIdReader itemIdReader;

        public ReadFlagChangeReader(string elementName) :
            base(elementName)
        {
        }

        public static ReadFlagChangeReader GetOrCreate(string elementName)
        {
            ReadFlagChangeReader reader = ElementObjectRegistry.FindElement<ReadFlagChangeReader>(elementName);
            if (reader == null)
            {
                reader = new ReadFlagChangeReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        /// <summary>
        /// Unrecognised child elements are passed over.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, ItemReferenceState state)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "ItemId":
                            itemIdReader = ItemIdReader.GetInstance("ItemId");
                            // The returned object replaces any ItemId already on state.
                            state.ItemId = itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ItemId");
                            break;
                        case "IsRead":
                            // Convert.ToBoolean accepts "true" or "false" in any case, with
                            // surrounding white space, and throws FormatException for other text
                            // such as "1". There is no separate flag, so an empty or absent IsRead
                            // leaves IsPresent unchanged.
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                state.IsPresent = Convert.ToBoolean(value);
                            }
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
        }
    }
}
