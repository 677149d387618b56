/*
 * Reads a message-tracking response into a RecipientAliasResponse. Four children are collections:
 * Diagnostics gives the Errors string array, MessageTrackingSearchResults gives Entries, Errors
 * gives Lists and Properties gives Aliases, each built by walking a subtree reader and parsing
 * matching children with the reader registered for that child name. ExecutedSearchScope is stored
 * as the text Cursor, and any other element goes to the response-message reader fetched in the
 * constructor, which reads into the same object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class MessageTrackingResponseReader2 : ElementReader<RecipientAliasResponse>
    {
        /// <summary>
        /// Sub-readers held between uses; the response reader is set once, while the others are
        /// reassigned each time their element is met.
        /// </summary>
        private ResponseMessageReader2 responseReader;
        private MessageTrackingSearchResultReader searchResultReader;
        private TrackingPropertiesArrayReader propertiesArrayReader;
        private TrackingPropertyReader propertyReader;
        public MessageTrackingResponseReader2(string elementName)
            : base(elementName)
        {
            // Fetched once here, since it is needed for every child the switch does not match.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static MessageTrackingResponseReader2 GetReader(string elementName)
        {
            MessageTrackingResponseReader2 instance = ElementObjectRegistry.FindElement<MessageTrackingResponseReader2>(elementName);
            if (instance == null)
            {
                instance = new MessageTrackingResponseReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, RecipientAliasResponse response)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // Diagnostics children named String contribute their text in document
                        // order; the array replaces Errors even when the list is empty.
                        case "Diagnostics":
                            {
                                XmlReader diagnosticsReader = reader.ReadSubtree();
                                List<string> list = new List<string>();
                                // Loop pattern shared by all collection cases: HasMoreContent
                                // tests the subtree reader, a matching child is parsed, and
                                // AdvanceReader is called on the subtree reader on every pass,
                                // including after a child was parsed.
                                while (this.HasMoreContent(diagnosticsReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = diagnosticsReader.LocalName) != null)
                                        {
                                            if (childName == "String")
                                            {
                                                // Read steps from the String element onto its
                                                // content, whose Value is the string kept; for
                                                // <String>timeout</String> the entry is "timeout".
                                                diagnosticsReader.Read();
                                                string item = diagnosticsReader.Value;
                                                list.Add(item);
                                            }
                                        }
                                    }
                                    this.AdvanceReader(diagnosticsReader);
                                }
                                response.Errors = list.ToArray();
                                break;
                            }
                        // Each MessageTrackingSearchResult child becomes one RecipientAliasEntry
                        // via its registered reader; other child names are not stored, and the
                        // array replaces Entries.
                        case "MessageTrackingSearchResults":
                            {
                                XmlReader resultsReader = reader.ReadSubtree();
                                List<RecipientAliasEntry> results = new List<RecipientAliasEntry>();
                                while (this.HasMoreContent(resultsReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = resultsReader.LocalName) != null)
                                        {
                                            if (childName == "MessageTrackingSearchResult")
                                            {
                                                this.searchResultReader = MessageTrackingSearchResultReader.GetReader("MessageTrackingSearchResult");
                                                results.Add(this.searchResultReader.CreateAndRead(resultsReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "MessageTrackingSearchResult");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(resultsReader);
                                }
                                response.Entries = results.ToArray();
                                break;
                            }
                        // Only a non-empty element updates Cursor; an empty one leaves the earlier
                        // value.
                        case "ExecutedSearchScope":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string scope = reader.Value;
                                response.Cursor = scope;
                            }
                            break;
                        // The Errors section holds ArrayOfTrackingPropertiesType children, each
                        // read into one AliasList; the result goes to Lists, while the response's
                        // Errors array is filled from Diagnostics.
                        case "Errors":
                            {
                                XmlReader errorsReader = reader.ReadSubtree();
                                List<AliasList> errors = new List<AliasList>();
                                while (this.HasMoreContent(errorsReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = errorsReader.LocalName) != null)
                                        {
                                            if (childName == "ArrayOfTrackingPropertiesType")
                                            {
                                                this.propertiesArrayReader = TrackingPropertiesArrayReader.GetCached("ArrayOfTrackingPropertiesType");
                                                errors.Add(this.propertiesArrayReader.CreateAndRead(errorsReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "ArrayOfTrackingPropertiesType");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(errorsReader);
                                }
                                response.Lists = errors.ToArray();
                                break;
                            }
                        // Same traversal for TrackingPropertyType children, which
                        // MessageTrackingSearchResultReader also reads for its own Properties
                        // element through the same registered reader name.
                        case "Properties":
                            {
                                XmlReader propertiesReader = reader.ReadSubtree();
                                List<AliasEntry2> properties = new List<AliasEntry2>();
                                while (this.HasMoreContent(propertiesReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = propertiesReader.LocalName) != null)
                                        {
                                            if (childName == "TrackingPropertyType")
                                            {
                                                this.propertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
                                                properties.Add(this.propertyReader.CreateAndRead(propertiesReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "TrackingPropertyType");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(propertiesReader);
                                }
                                response.Aliases = properties.ToArray();
                                break;
                            }
                        // Unmatched elements go to the response reader with the reader still
                        // positioned on them.
                        default:
                            this.responseReader.ReadContent(reader, response);
                            break;
                    }
                }
                // The outer reader is advanced only when this reader has an element name; the loop
                // ends once CanReadElement returns false.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
#pragma warning restore 1591
