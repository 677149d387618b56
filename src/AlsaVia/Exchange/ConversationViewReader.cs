/*
 * Parses a conversation-view response into a MessageListResponse. ReadContent walks sibling nodes.
 * A Conversations element yields one MessageProperties per Conversation child through the cached
 * ConversationReader3, and HighlightTerms yields NameEntry2 entries through HighlightTermReader.
 * Two counters are read as integers, and any other element goes to a ResponseMessageReader2
 * fetched once in the constructor. Instances are cached by name in ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;


namespace AlsaVia.Exchange
{
    using System.Xml;

    /// <summary>
    /// Reads a conversation view response.
    /// </summary>
    internal class ConversationViewReader : AlsaVia.Exchange.ElementReader<AlsaVia.Exchange.MessageListResponse>
    {
        /// <summary>
        /// Receives every element name the switch does not list, sharing the same XmlReader and
        /// response object.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Holds the reader from ConversationReader3.GetConversationReader("Conversation"). The
        /// registry keeps one instance per name, so every Conversation child is parsed by the same
        /// object.
        /// </summary>
        private ConversationReader3 conversationReader;

        /// <summary>
        /// Holds the reader last returned by HighlightTermReader.GetOrCreate for Term children.
        /// </summary>
        private HighlightTermReader highlightTermReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversationViewReader" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ConversationViewReader(string name)
            : base(name)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Gets the specified ConversationViewReader.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>ConversationViewReader.</returns>
        public static ConversationViewReader GetConversationViewReader(string name)
        {
            // A reader already registered under this name is returned as is; otherwise a new one
            // is built and registered for later calls.
            ConversationViewReader element = ElementObjectRegistry.FindElement<ConversationViewReader>(name);
            if (element == null)
            {
                element = new ConversationViewReader(name);
                ElementObjectRegistry.RegisterElement(element);
            }

            return element;
        }

        /// <summary>
        /// Load element from xml reader.
        /// </summary>
        /// <param name="reader">Xml reader.</param>
        /// <param name="response">Loaded element item.</param>
        public override void ReadContent(System.Xml.XmlReader reader, AlsaVia.Exchange.MessageListResponse response)
        {
            // A true result from ReadUntilElement moves the reader one node further before the
            // loop starts.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }

            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Conversations":
                            {
                                // Each Conversation child is parsed from its own subtree into a
                                // new MessageProperties. Results go into Messages in document
                                // order, replacing any earlier array; no Conversation children
                                // leaves an empty array.
                                XmlReader conversationsReader = reader.ReadSubtree();
                                List<MessageProperties> conversations = new List<MessageProperties>();

                                while (this.HasMoreContent(conversationsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = conversationsReader.LocalName;
                                        // Children of Conversations with any other name are
                                        // skipped by the advance below.
                                        if (localName == "Conversation")
                                        {
                                            this.conversationReader = ConversationReader3.GetConversationReader("Conversation");
                                            conversations.Add(this.conversationReader.CreateAndRead(conversationsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Conversation");
                                        }
                                    }

                                    this.AdvanceReader(conversationsReader);
                                }

                                response.Messages = conversations.ToArray();
                            }

                            break;
                        case "HighlightTerms":
                            {
                                XmlReader termsReader = reader.ReadSubtree();
                                List<NameEntry2> terms = new List<NameEntry2>();

                                while (this.HasMoreContent(termsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = termsReader.LocalName;
                                        // Only Term children are read. The collected entries are
                                        // stored in Aliases, replacing any earlier array.
                                        if (localName == "Term")
                                        {
                                            this.highlightTermReader = HighlightTermReader.GetOrCreate("Term");
                                            terms.Add(this.highlightTermReader.CreateAndRead(termsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Term");
                                        }
                                    }

                                    this.AdvanceReader(termsReader);
                                }

                                response.Aliases = terms.ToArray();
                            }

                            break;
                        case "TotalConversationsInView":
                            // TotalConversationsInView is parsed with Convert.ToInt32, so "25"
                            // gives TotalCount 25. HasMore is set to true only when the element
                            // has content. Non-numeric text throws FormatException.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string totalText = reader.Value;
                                response.TotalCount = Convert.ToInt32(totalText);
                                response.HasMore = true;
                            }

                            break;
                        case "IndexedOffset":
                            // IndexedOffset is parsed as an integer into Offset, and IsComplete is
                            // set to true. A self-closing element leaves both unchanged.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string offsetText = reader.Value;
                                response.Offset = Convert.ToInt32(offsetText);
                                response.IsComplete = true;
                            }

                            break;
                        default:
                            // Unmatched names are handed to the shared response reader with the
                            // same response and reader position.
                            this.responseReader.ReadContent(reader, response);
                            break;
                    }
                }

                // The reader is advanced only when HasElementName is true. The loop then continues
                // while CanReadElement returns true.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
