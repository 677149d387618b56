/*
 * Fills a RecipientListResponse from a message tracking response element. The report child is
 * delegated to the cached MessageTrackingReportReader, whose result becomes Group. Diagnostics
 * strings, Errors property arrays and Properties entries are each gathered into new lists that
 * replace the matching arrays. Any other element or attribute name goes to a
 * ResponseMessageReader2 obtained once in the constructor, which reads with the same XmlReader
 * into the same response object.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads a message tracking report response from the XML schema.
    /// </summary>
    internal class MessageTrackingResponseReader : ElementReader<RecipientListResponse>
    {
        /// <summary>
        /// The response message reader.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// The message tracking report reader.
        /// </summary>
        private MessageTrackingReportReader reportReader;

        /// <summary>
        /// The ArrayOfTrackingPropertiesType reader.
        /// </summary>
        private TrackingPropertiesArrayReader propertiesArrayReader;

        /// <summary>
        /// The TrackingPropertyType reader.
        /// </summary>
        private TrackingPropertyReader propertyReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.MessageTrackingResponseReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public MessageTrackingResponseReader(string name)
            : base(name)
        {
            // The response reader is fetched once, with a null name, and reused for every element
            // name the switch does not match.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static MessageTrackingResponseReader GetCached(string name)
        {
            // Lookup-or-create: the registry is checked first, and only on a miss is a reader
            // built and registered, so repeated calls with one name share an instance.
            MessageTrackingResponseReader cached;

            cached = ElementObjectRegistry.FindElement<MessageTrackingResponseReader>(name);
            if (cached == null)
            {
                cached = new MessageTrackingResponseReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="response">The message tracking response.</param>
        public override void ReadContent(XmlReader reader, RecipientListResponse response)
        {
            // When ReadUntilElement returns true, one extra AdvanceReader step runs before
            // dispatch; otherwise the loop starts on the current node.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            
            // At least one node is examined; after each, the reader advances only if
            // HasElementName is true, and the loop ends once CanReadElement returns false.
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // The report reader is looked up by name and reads from a subtree reader
                        // limited to this element; a second MessageTrackingReport element would
                        // replace Group.
                        case "MessageTrackingReport":
                            this.reportReader = MessageTrackingReportReader.GetCached("MessageTrackingReport");
                            response.Group = this.reportReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "MessageTrackingReport");
                            break;
                        case "Diagnostics":
                            // Diagnostics collects the text of each String child in document order
                            // into a fresh list.
                            XmlReader diagnosticsReader = reader.ReadSubtree();
                            List<string> diagnostics = new List<string>();
                            while (this.HasMoreContent(diagnosticsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (diagnosticsReader.LocalName)
                                    {
                                        case "String":
                                            // Read steps from the String start tag to its content;
                                            // for an open and close pair with nothing between, the
                                            // end tag is reached and an empty string is added.
                                            // There is no IsEmptyElement check here, so for a
                                            // self-closing String the value taken is that of the
                                            // node after it.
                                            diagnosticsReader.Read();
                                            string diagnostic = diagnosticsReader.Value;
                                            diagnostics.Add(diagnostic);
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(diagnosticsReader);
                            }

                            // The diagnostic strings are stored in Errors; an empty Diagnostics
                            // element gives a zero-length array.
                            response.Errors = diagnostics.ToArray();
                            break;
                        case "Errors":
                            // Each ArrayOfTrackingPropertiesType child becomes one AliasList, read
                            // by TrackingPropertiesArrayReader, so Lists holds one property set
                            // per entry, in document order.
                            XmlReader errorsReader = reader.ReadSubtree();
                            List<AliasList> errors = new List<AliasList>();
                            while (this.HasMoreContent(errorsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (errorsReader.LocalName)
                                    {
                                        case "ArrayOfTrackingPropertiesType":
                                            this.propertiesArrayReader = TrackingPropertiesArrayReader.GetCached("ArrayOfTrackingPropertiesType");
                                            errors.Add(this.propertiesArrayReader.CreateAndRead(errorsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "ArrayOfTrackingPropertiesType");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(errorsReader);
                            }

                            response.Lists = errors.ToArray();
                            break;
                        case "Properties":
                            // Response-level properties use the same TrackingPropertyReader as the
                            // report and the events, storing each name and value pair in Aliases.
                            XmlReader propertiesReader = reader.ReadSubtree();
                            List<AliasEntry2> properties = new List<AliasEntry2>();
                            while (this.HasMoreContent(propertiesReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (propertiesReader.LocalName)
                                    {
                                        case "TrackingPropertyType":
                                            this.propertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
                                            properties.Add(this.propertyReader.CreateAndRead(propertiesReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "TrackingPropertyType");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(propertiesReader);
                            }

                            response.Aliases = properties.ToArray();
                            break;
                        default:
                            // Unmatched names go to the shared response reader with the same
                            // XmlReader, so how far that call moves the reader decides where the
                            // outer loop resumes.
                            this.responseReader.ReadContent(reader, response);
                            break;
                    }
                }

                // The reader steps forward only when HasElementName is true; otherwise
                // CanReadElement is checked with the reader where the case left it.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
