/*
 * Fills a ConversationFlags from search-option XML. Each of three Boolean elements writes one
 * property and sets a companion property to true. The text of any text node passed over during the
 * walk becomes Label. GetOrCreate shares one parser per element name through
 * ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Reads search option flags.</summary>
    internal class SearchOptionsParser : ElementReader<ConversationFlags>
    {
        public SearchOptionsParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static SearchOptionsParser GetOrCreate(string elementName)
        {
            // A registry miss creates and registers a parser for the given element name.
            SearchOptionsParser parser = ElementObjectRegistry.FindElement<SearchOptionsParser>(elementName);
            if (parser == null)
            {
                parser = new SearchOptionsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the flags
        /// </summary>
        public override void ReadContent(XmlReader reader, ConversationFlags flags)
        {
            // A true ReadUntilElement triggers one extra advance, and the do-while body runs at
            // least once.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "ResetCache"))
                        {
                            if (!(name == "ReturnHighlightTerms"))
                            {
                                if (name == "ReturnDeletedItems")
                                {
                                    // ReadContentAsBoolean follows the XML Schema boolean rules.
                                    // It accepts "true", "false", "1" and "0" but not "True", so
                                    // "1" sets IsUrgent to true. IsArchived is set only after a
                                    // successful read.
                                    flags.IsUrgent = reader.ReadContentAsBoolean();
                                    flags.IsArchived = true;
                                }
                            }
                            else
                            {
                                // ReturnHighlightTerms goes into IsReplied, and IsForwarded is
                                // then set to true.
                                flags.IsReplied = reader.ReadContentAsBoolean();
                                flags.IsForwarded = true;
                            }
                        }
                        else
                        {
                            // ResetCache goes into IsRead, and IsFlagged is then set to true.
                            flags.IsRead = reader.ReadContentAsBoolean();
                            flags.IsFlagged = true;
                        }
                    }
                }
                // Text nodes are checked on every pass, separately from the name dispatch. If
                // several are met, Label keeps the value of the last one.
                if (reader.NodeType == XmlNodeType.Text)
                {
                    flags.Label = reader.Value;
                }
                // The reader advances only when HasElementName is true, and CanReadElement decides
                // whether to continue.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
