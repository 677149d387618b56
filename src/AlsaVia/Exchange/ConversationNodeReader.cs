/*
 * Fills a SettingEntry from one conversation node element. The message id text goes to Name, the
 * parent message id text goes to Value, and an Items child is handed to the shared ItemsReader,
 * whose result becomes Options. The loop and positioning follow the same ElementReader pattern as
 * the other readers, and children with other names are skipped.
 */
using System;

namespace AlsaVia.Exchange
{
    class ConversationNodeReader : ElementReader<SettingEntry>
    {
        /// <summary>
        /// Holds the ItemsReader fetched from the registry; it is fetched again each time an Items
        /// element is met.
        /// </summary>
        private ItemsReader itemsReader;
        public ConversationNodeReader(string elementName) : base(elementName)
        {
        }

        public static ConversationNodeReader GetOrCreate(string elementName)
        {
            ConversationNodeReader instance = ElementObjectRegistry.FindElement<ConversationNodeReader>(elementName);
            if (instance == null)
            {
                instance = new ConversationNodeReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(System.Xml.XmlReader xmlReader, SettingEntry entry)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element || xmlReader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = xmlReader.LocalName) != null)
                    {
                        // The nested negated comparisons form a three-way dispatch:
                        // InternetMessageId goes to the last else branch, ParentInternetMessageId
                        // to the middle one, and Items to the innermost if.
                        if (!(localName == "InternetMessageId"))
                        {
                            if (!(localName == "ParentInternetMessageId"))
                            {
                                if (localName == "Items")
                                {
                                    this.itemsReader = ItemsReader.GetOrCreate("Items");
                                    // ReadSubtree gives the items reader a view limited to this
                                    // Items element, so it cannot read past that element's end
                                    // tag; the entry's Options is replaced by whatever that reader
                                    // builds.
                                    entry.Options = this.itemsReader.CreateAndRead(xmlReader.ReadSubtree());
                                    SkipAttributesOfElement(xmlReader, "Items");
                                }
                            }
                            else if (!xmlReader.IsEmptyElement)
                            {
                                // The IsEmptyElement check keeps an empty tag from making Read
                                // move onto the next sibling; after Read the reader is on the
                                // child whose Value is taken as the parent message id.
                                xmlReader.Read();
                                string parentMessageId = xmlReader.Value;
                                entry.Value = parentMessageId;
                            }
                        }
                        else if (!xmlReader.IsEmptyElement)
                        {
                            // Same pattern for InternetMessageId: for an empty element Name keeps
                            // its earlier value.
                            xmlReader.Read();
                            string messageId = xmlReader.Value;
                            entry.Name = messageId;
                        }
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
