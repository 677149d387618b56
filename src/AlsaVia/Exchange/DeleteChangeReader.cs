/*
 * Reads a Delete change entry into an ItemReference2 whose only filled field is ItemId; any other
 * child element is passed over without effect. ItemChangesReader uses it for each Delete change it
 * meets.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class DeleteChangeReader : ElementReader<ItemReference2>
    {
        private ItemIdReader itemIdReader;

        public DeleteChangeReader(string elementName) :
            base(elementName)
        {
        }

        /// <summary>
        /// Returns the instance registered for elementName, or creates and registers one on first
        /// use, so later calls with that name reuse the same reader.
        /// </summary>
        public static DeleteChangeReader GetOrCreate(string elementName)
        {
            DeleteChangeReader reader = ElementObjectRegistry.FindElement<DeleteChangeReader>(elementName);
            if (reader == null)
            {
                reader = new DeleteChangeReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        public override void ReadContent(XmlReader xmlReader, ItemReference2 reference)
        {
            // When ReadUntilElement reports true, the reader is moved once more before the first
            // node is examined. The do-while then runs at least once.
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
                            reference.ItemId = itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ItemId");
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
