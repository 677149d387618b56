/*
 * Parses a response element into a QueryRequest. A RootItemId child is read by a RootItemIdReader
 * into the request's Definition, and every other element goes to a ResponseMessageReader2 fetched
 * once in the constructor. Instances are cached by name in ElementObjectRegistry.
 */
using System;


namespace AlsaVia.Exchange
{
    using System.Xml;

    /// <summary>
    /// Reads a response that holds a root item id.
    /// </summary>
    internal class RootItemIdContainerReader : AlsaVia.Exchange.ElementReader<AlsaVia.Exchange.QueryRequest>
    {
        /// <summary>
        /// Receives every element name other than RootItemId, sharing the same XmlReader and
        /// request.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Holds the reader last fetched from RootItemIdReader.GetInstance for a RootItemId child.
        /// </summary>
        private RootItemIdReader rootItemIdReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="RootItemIdContainerReader" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public RootItemIdContainerReader(string name)
            : base(name)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Gets the specified RootItemIdContainerReader.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>RootItemIdContainerReader.</returns>
        public static RootItemIdContainerReader GetRootItemIdContainerReader(string name)
        {
            // A reader already registered under this name is returned as is; otherwise a new one
            // is built and registered for later calls.
            RootItemIdContainerReader element = ElementObjectRegistry.FindElement<RootItemIdContainerReader>(name);
            if (element == null)
            {
                element = new RootItemIdContainerReader(name);
                ElementObjectRegistry.RegisterElement(element);
            }

            return element;
        }

        /// <summary>
        /// Load element from xml reader.
        /// </summary>
        /// <param name="reader">Xml reader.</param>
        /// <param name="request">Loaded element item.</param>
        public override void ReadContent(System.Xml.XmlReader reader, AlsaVia.Exchange.QueryRequest request)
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
                        case "RootItemId":
                            // The RootItemId subtree is read into Definition. A second RootItemId
                            // element would overwrite the first.
                            this.rootItemIdReader = RootItemIdReader.GetInstance("RootItemId");
                            request.Definition = this.rootItemIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "RootItemId");
                            break;
                        default:
                            // All other names are delegated to the shared response reader with the
                            // same request.
                            this.responseReader.ReadContent(reader, request);
                            break;
                    }
                }

                // The reader is advanced only when HasElementName is true. The loop continues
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
