/*
 * Reads a response element into a MailboxSettingsResponse. A Conversation child is delegated to
 * ConversationReader and stored in Settings, while every other child element goes to a shared
 * ResponseMessageReader2, which reads it into the same response object. Positioning and the loop
 * follow the ElementReader base class.
 */
using System;

namespace AlsaVia.Exchange
{
    class ConversationResponseReader : ElementReader<MailboxSettingsResponse>
    {
        private ResponseMessageReader2 responseMessageReader;
        private ConversationReader conversationReader;
        public ConversationResponseReader(string elementName) : base(elementName)
        {
            // The response message reader is fetched once, with a null element name, and reused
            // for each non-Conversation child.
            this.responseMessageReader = ResponseMessageReader2.GetInstance(null);
        }
        public static ConversationResponseReader GetOrCreate(string elementName)
        {
            ConversationResponseReader instance = ElementObjectRegistry.FindElement<ConversationResponseReader>(elementName);
            if (instance == null)
            {
                instance = new ConversationResponseReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(System.Xml.XmlReader xmlReader, MailboxSettingsResponse response)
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
                    if ((localName = xmlReader.LocalName) != null && localName == "Conversation")
                    {
                        // The conversation reader gets a subtree limited to this element, and its
                        // result replaces Settings.
                        this.conversationReader = ConversationReader.GetOrCreate("Conversation");
                        response.Settings = this.conversationReader.CreateAndRead(xmlReader.ReadSubtree());
                        SkipAttributesOfElement(xmlReader, "Conversation");
                    }
                    else
                    {
                        // The outer reader and the same response object are passed on, so the
                        // response message reader handles this child in place rather than through
                        // a separate subtree.
                        this.responseMessageReader.ReadContent(xmlReader, response);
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
