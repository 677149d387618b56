/*
 * Reads a conversation element into a MailboxSettings. The ConversationId child is read by an
 * ItemIdReader into Owner, SyncState text is base64-decoded into Signature, and each
 * ConversationNode inside ConversationNodes is read by ConversationNodeReader into one
 * SettingEntry, which may in turn pull in an Items list through ItemsReader. The loop and
 * positioning use the ElementReader base class like the sibling readers.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    class ConversationReader : ElementReader<MailboxSettings>
    {
        /// <summary>
        /// Both fields are fetched from their factories when the matching element is met and simply
        /// hold the most recent instance.
        /// </summary>
        private ItemIdReader itemIdReader;
        private ConversationNodeReader conversationNodeReader;
        public ConversationReader(string elementName) : base(elementName)
        {
        }

        public static ConversationReader GetOrCreate(string elementName)
        {
            ConversationReader instance = ElementObjectRegistry.FindElement<ConversationReader>(elementName);
            if (instance == null)
            {
                instance = new ConversationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(System.Xml.XmlReader xmlReader, MailboxSettings settings)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = xmlReader.LocalName) != null)
                    {
                        if (!(localName == "ConversationId"))
                        {
                            if (!(localName == "SyncState"))
                            {
                                if (localName == "ConversationNodes")
                                {
                                    // Walks the ConversationNodes subtree and builds one
                                    // SettingEntry per ConversationNode child, in document order;
                                    // other child names are passed over.
                                    XmlReader reader = xmlReader.ReadSubtree();
                                    List<SettingEntry> list = new List<SettingEntry>();
                                    while (HasMoreContent(reader))
                                    {
                                        if (xmlReader.NodeType == XmlNodeType.Element)
                                        {
                                            string localName2;
                                            if ((localName2 = reader.LocalName) != null && localName2 == "ConversationNode")
                                            {
                                                this.conversationNodeReader = ConversationNodeReader.GetOrCreate("ConversationNode");
                                                // Each node gets its own subtree reader, so
                                                // ConversationNodeReader sees only that node and
                                                // cannot read into the next sibling.
                                                list.Add(this.conversationNodeReader.CreateAndRead(reader.ReadSubtree()));
                                                SkipAttributesOfElement(xmlReader, "ConversationNode");
                                            }
                                        }
                                        // The subtree reader is advanced after every child,
                                        // whether or not it was a ConversationNode, so the loop
                                        // moves forward.
                                        AdvanceReader(reader);
                                    }
                                    // Rules is replaced, not appended to: a second
                                    // ConversationNodes element would overwrite the first list,
                                    // and an element with no nodes leaves an empty array.
                                    settings.Rules = list.ToArray();
                                }
                            }
                            else if (!xmlReader.IsEmptyElement)
                            {
                                // For a non-empty SyncState, Read moves onto its content and the
                                // text is decoded from base64; malformed text makes
                                // Convert.FromBase64String throw FormatException.
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                settings.Signature = Convert.FromBase64String(s);
                            }
                        }
                        else
                        {
                            // The id reader comes from GetInstance rather than GetOrCreate, and it
                            // receives a subtree reader limited to the ConversationId element; its
                            // result becomes Owner.
                            this.itemIdReader = ItemIdReader.GetInstance("ConversationId");
                            settings.Owner = this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ConversationId");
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
