/*
 * Parses a response element into an ActionListRequest. Attachments become the request's Actions
 * array, and every other element goes to a shared ResponseMessageReader2. ReadContent walks
 * sibling nodes in a do/while loop. An Attachments element is read through a subtree reader, and
 * each child is sent by local name to a ContactPhotoReader or an ItemTypeReader.
 * GetAttachmentsReader caches instances by name in ElementObjectRegistry, so callers that pass the
 * same name share one reader and its fields.
 */
using System;
using System.Collections.Generic;


namespace AlsaVia.Exchange
{
    using System.Xml;

    /// <summary>
    /// Reads a response that holds attachments.
    /// </summary>
    internal class AttachmentsReader : AlsaVia.Exchange.ElementReader<AlsaVia.Exchange.ActionListRequest>
    {
        /// <summary>
        /// Handles elements this class does not match itself. It is set once in the constructor and
        /// used by the default branch of ReadContent with the same XmlReader and request.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Holds the reader last fetched for a FileAttachment child. It is reassigned from
        /// ContactPhotoReader.GetInstance on every such child rather than kept from construction.
        /// </summary>
        private ContactPhotoReader contactPhotoReader;

        /// <summary>
        /// Holds the reader last fetched for an ItemAttachment child, reassigned from
        /// ItemTypeReader.GetInstance each time one is met.
        /// </summary>
        private ItemTypeReader itemTypeReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentsReader" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public AttachmentsReader(string name)
            : base(name)
        {
            // Fetched once here, so every ReadContent call on this instance hands unmatched
            // elements to the same object.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Gets the specified AttachmentsReader.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>AttachmentsReader.</returns>
        public static AttachmentsReader GetAttachmentsReader(string name)
        {
            // A reader already registered under this name is returned as is. A new one is built
            // only when the lookup gives null.
            AttachmentsReader element = ElementObjectRegistry.FindElement<AttachmentsReader>(name);
            if (element == null)
            {
                element = new AttachmentsReader(name);
                // After registering, the next call with this name finds this instance instead of
                // building another.
                ElementObjectRegistry.RegisterElement(element);
            }

            return element;
        }

        /// <summary>
        /// Load element from xml reader.
        /// </summary>
        /// <param name="reader">Xml reader.</param>
        /// <param name="request">Loaded element item.</param>
        public override void ReadContent(System.Xml.XmlReader reader, AlsaVia.Exchange.ActionListRequest request)
        {
            // When ReadUntilElement reports true, the reader moves one step further before
            // dispatch starts. When it reports false, dispatch begins at the current node.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }

            // A do/while loop, so the current node is examined at least once even if
            // CanReadElement would already return false.
            do
            {
                // Only element and attribute nodes are dispatched by name. Text, whitespace and
                // end tags go straight to the advance step at the bottom of the loop.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Attachments":
                            {
                                // The Attachments children are walked through a reader scoped to
                                // this element, and the results are gathered into a fresh list for
                                // this element alone.
                                XmlReader attachmentsReader = reader.ReadSubtree();
                                List<AttachmentBase> attachments = new List<AttachmentBase>();

                                while (this.HasMoreContent(attachmentsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = attachmentsReader.LocalName;
                                        // FileAttachment children go to the ContactPhotoReader and
                                        // ItemAttachment children to the ItemTypeReader. Any other
                                        // child name adds nothing and is passed over by the
                                        // advance below.
                                        if (localName == "FileAttachment")
                                        {
                                            this.contactPhotoReader = ContactPhotoReader.GetInstance("FileAttachment");
                                            // CreateAndRead gets its own subtree of the child.
                                            // SkipAttributesOfElement is then called on the outer
                                            // reader with the same name.
                                            attachments.Add(this.contactPhotoReader.CreateAndRead(attachmentsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "FileAttachment");
                                        }
                                        else if (localName == "ItemAttachment")
                                        {
                                            this.itemTypeReader = ItemTypeReader.GetInstance("ItemAttachment");
                                            attachments.Add(this.itemTypeReader.CreateAndRead(attachmentsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "ItemAttachment");
                                        }
                                    }

                                    // Runs for every node, matched or not, so the walk keeps
                                    // moving until HasMoreContent stops it.
                                    this.AdvanceReader(attachmentsReader);
                                }

                                // Replaces Actions outright, in document order. A FileAttachment
                                // followed by an ItemAttachment gives a two-entry array in that
                                // order. An Attachments element with no recognized children leaves
                                // an empty array, not null, and a second Attachments element
                                // overwrites the first.
                                request.Actions = attachments.ToArray();
                            }

                            break;
                        default:
                            // Unmatched names go to the shared response reader along with the same
                            // request and the same reader position.
                            this.responseReader.ReadContent(reader, request);
                            break;
                    }
                }

                // The reader is advanced only when HasElementName is true. Otherwise the loop
                // condition is checked at the current position.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
