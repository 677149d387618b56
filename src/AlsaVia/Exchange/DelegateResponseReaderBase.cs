/*
 * Reads the part shared by the delegate result responses. A ResponseMessages element becomes the
 * response's Delegates array: each DelegateUserResponseMessageType child is read by
 * DelegateUserResponseReader into one DelegateUserEntry. Every other element or attribute goes to
 * ResponseMessageReader2 for the common response fields. The add, remove, update and
 * meeting-delivery readers each pass their own response type into ReadResponse as a
 * DelegateResponseBase.
 */
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateResponseReaderBase : XmlElementObject
    {
        /// <summary>
        /// Fetched once in the constructor with a null name and used for every node that is not
        /// ResponseMessages.
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        /// Assigned only when a DelegateUserResponseMessageType child is met, not in the
        /// constructor, so it stays null until the first such child.
        /// </summary>
        private DelegateUserResponseReader delegateUserResponseReader;

        public DelegateResponseReaderBase(string elementName) : base((elementName))
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static DelegateResponseReaderBase Create(string elementName)
        {
            DelegateResponseReaderBase serializer = ElementObjectRegistry.FindElement<DelegateResponseReaderBase>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateResponseReaderBase(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public void ReadResponse(XmlReader reader, DelegateResponseBase response)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ResponseMessages":
                            {
                                // Serialize DelegateUserResponseMessageTypeArrayType element
                                XmlReader subtreeReader = reader.ReadSubtree();
                                // A fresh list for each ResponseMessages element, so a second such
                                // element replaces the earlier Delegates array rather than adding
                                // to it.
                                System.Collections.Generic.List<DelegateUserEntry> delegateList = new System.Collections.Generic.List<DelegateUserEntry>();
                                // The subtree reader cannot read past the ResponseMessages end
                                // tag, which keeps this inner loop inside the collection;
                                // AdvanceReader steps over children with other names.
                                while (HasMoreContent(subtreeReader))
                                {
                                    // If it's an element, determine which "subserializer" to use.
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        switch (subtreeReader.LocalName)
                                        {
                                            // Each matching child yields one DelegateUserEntry,
                                            // appended in document order.
                                            case "DelegateUserResponseMessageType":
                                                // Set serializer for DelegateUserResponseMessageType[]
                                                delegateUserResponseReader = DelegateUserResponseReader.Create("DelegateUserResponseMessageType");

                                                // Serialize DelegateUserResponseMessageType[]
                                                delegateList.Add(delegateUserResponseReader.CreateAndRead(subtreeReader.ReadSubtree()));

                                                // Ensure we are at the end of the DelegateUserResponseMessageType[]
                                                SkipAttributesOfElement(reader, "DelegateUserResponseMessageType");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtreeReader);
                                }
                                // A ResponseMessages element with no matching children still sets
                                // Delegates, but to an empty array rather than null.
                                response.Delegates = (delegateList.ToArray()
                                  );
                                break;
                            }
                        default:
                            // The same reader and response object are passed on, so the common
                            // fields are written straight onto the delegate response.
                            responseReader.ReadContent(reader, response); break;
                    }
                }
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
