/*
 * Fills a ConversationAction from the child elements of one XML element, dispatching on each
 * node's local name. Identifier, folder and flag children are handed as subtrees to child readers
 * obtained by element name. Scalar children are read from their first child node and converted
 * with Convert or a type-specific parser. Several scalar branches set a second, companion property
 * to true next to the converted value, and they do so only when the element is not empty.
 * GetOrCreate shares one parser per element name through ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Reads the property values of a conversation action.</summary>
    internal class ConversationActionParser : ElementReader<ConversationAction>
    {
        /// <summary>
        /// These fields hold the child readers most recently obtained. folderTargetReader is reused
        /// by both folder branches, each time under a different element name.
        /// </summary>
        private ItemIdReader itemIdReader;
        private FolderTargetReader folderTargetReader;
        private FlagReader flagReader;

        public ConversationActionParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static ConversationActionParser GetOrCreate(string elementName)
        {
            // Parsers are looked up by element name. A miss creates one and registers it in the
            // same registry that FindElement queries.
            ConversationActionParser parser = ElementObjectRegistry.FindElement<ConversationActionParser>(elementName);
            if (parser == null)
            {
                parser = new ConversationActionParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the conversation action
        /// </summary>
        public override void ReadContent(XmlReader reader, ConversationAction action)
        {
            // A true result from ReadUntilElement triggers one extra advance. The do-while then
            // dispatches the current node at least once before CanReadElement is checked.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are matched against the names below. Names with
                // no case leave the action unchanged.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        switch (name)
                        {
                            case "Action":
                                // For a self-closing element such as <Action/>, nothing is
                                // assigned and ActionType keeps its earlier value. Otherwise Read
                                // moves to the first child node, and the Value of that node is
                                // what gets converted.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    action.ActionType = ConversationActionTypeTypeParser.ParseConversationActionTypeType(value);
                                }
                                break;
                            case "ConversationId":
                                // The ConversationId subtree becomes Owner through the
                                // ItemIdReader registered under that name. The outer reader's
                                // attributes for the element are then skipped.
                                this.itemIdReader = ItemIdReader.GetInstance("ConversationId");
                                action.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ConversationId");
                                break;
                            case "ContextFolderId":
                                // ContextFolderId is read into Source. DestinationFolderId,
                                // further down, uses the same folder reader type under its own
                                // name and writes Destination.
                                this.folderTargetReader = FolderTargetReader.GetCached("ContextFolderId");
                                action.Source = this.folderTargetReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ContextFolderId");
                                break;
                            case "ConversationLastSyncTime":
                                if (!reader.IsEmptyElement)
                                {
                                    // Convert.ToDateTime parses using the current culture and
                                    // throws FormatException on text it cannot read. IsEnabled
                                    // becomes true only on this path, so an empty element leaves
                                    // both properties unchanged.
                                    reader.Read();
                                    string value = reader.Value;
                                    action.Timestamp = Convert.ToDateTime(value);
                                    action.IsEnabled = true;
                                }
                                break;
                            case "ProcessRightAway":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // Convert.ToBoolean accepts "true" or "false" in any letter
                                    // case and throws FormatException on other text, such as "1".
                                    // MarkRead is set to true only when content was present.
                                    action.AlwaysMove = Convert.ToBoolean(value);
                                    action.MarkRead = true;
                                }
                                break;
                            case "DestinationFolderId":
                                this.folderTargetReader = FolderTargetReader.GetCached("DestinationFolderId");
                                action.Destination = this.folderTargetReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "DestinationFolderId");
                                break;
                            case "Categories":
                                {
                                    // Each String child's first text node is appended in document
                                    // order. Because the list always becomes the new array, an
                                    // element with no String children sets Categories to an empty
                                    // array rather than leaving it as it was.
                                    XmlReader subtreeReader = reader.ReadSubtree();
                                    List<string> list = new List<string>();
                                    while (this.HasMoreContent(subtreeReader))
                                    {
                                        if (reader.NodeType == XmlNodeType.Element)
                                        {
                                            string childName = subtreeReader.LocalName;
                                            if (childName != null && childName == "String")
                                            {
                                                subtreeReader.Read();
                                                string category = subtreeReader.Value;
                                                list.Add(category);
                                            }
                                        }
                                        this.AdvanceReader(subtreeReader);
                                    }
                                    action.Categories = list.ToArray();
                                    break;
                                }
                            case "EnableAlwaysDelete":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The Boolean from EnableAlwaysDelete goes into
                                    // IncludeSubfolders, and Recursive is set to true alongside
                                    // it.
                                    action.IncludeSubfolders = Convert.ToBoolean(value);
                                    action.Recursive = true;
                                }
                                break;
                            case "IsRead":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The Boolean from IsRead goes into DeleteExisting, and
                                    // IsSilent is set to true alongside it.
                                    action.DeleteExisting = Convert.ToBoolean(value);
                                    action.IsSilent = true;
                                }
                                break;
                            case "DeleteType":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // DisposalTypeParser converts the DeleteType text into
                                    // Disposal, and IsPermanent is set to true only when the
                                    // element has content.
                                    action.Disposal = DisposalTypeParser.ParseDisposalType(value);
                                    action.IsPermanent = true;
                                }
                                break;
                            case "RetentionPolicyType":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // RetentionTypeParser converts the text into Retention, and
                                    // HasRetention is set to true alongside it.
                                    action.Retention = RetentionTypeParser.ParseRetentionType(value);
                                    action.HasRetention = true;
                                }
                                break;
                            case "RetentionPolicyTagId":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The tag id is stored as raw text in Comment, with no
                                    // conversion and no companion property.
                                    action.Comment = value;
                                }
                                break;
                            case "Flag":
                                this.flagReader = FlagReader.GetInstance("Flag");
                                // The whole Flag subtree is read by FlagReader into Rule.
                                action.Rule = this.flagReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "Flag");
                                break;
                            case "SuppressReadReceipts":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The Boolean from SuppressReadReceipts goes into IsCopy, and
                                    // IsReadOnly is set to true alongside it.
                                    action.IsCopy = Convert.ToBoolean(value);
                                    action.IsReadOnly = true;
                                }
                                break;
                        }
                    }
                }
                // The advance happens only when this parser has an element name, and the loop
                // continues while CanReadElement allows.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
