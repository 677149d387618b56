/*
 * Reads an element into a ChangeKeyEntry. An ItemId node's content becomes ChangeKey. Every other
 * element or attribute node goes to a FolderIdReader created in the constructor, which reads into
 * the same entry.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class ItemIdContainerReader : ElementReader<ChangeKeyEntry>
    {
        private FolderIdReader folderIdReader;

        public ItemIdContainerReader(string elementName) :
            base(elementName)
        {
            // Created with no element name and kept for the reader's lifetime. The default branch
            // calls its ReadContent directly rather than through CreateAndRead.
            folderIdReader = FolderIdReader.Create(null);
        }

        public static ItemIdContainerReader GetOrCreate(string elementName)
        {
            ItemIdContainerReader reader = ElementObjectRegistry.FindElement<ItemIdContainerReader>(elementName);
            if (reader == null)
            {
                reader = new ItemIdContainerReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        public override void ReadContent(XmlReader xmlReader, ChangeKeyEntry entry)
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
                            // ReadContentAsString takes the text content at the current position,
                            // so ChangeKey is replaced by whatever text the ItemId node holds.
                            entry.ChangeKey = xmlReader.ReadContentAsString();
                            break;
                        default:
                            folderIdReader.ReadContent(xmlReader, entry);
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
