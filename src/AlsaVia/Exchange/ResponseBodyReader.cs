/*
 * Reads a response body element into a ResponseMessageContainer, passing any ResponseMessages
 * child to a ResponseMessagesReader and storing its result in the container's Choices. GetInstance
 * reuses the reader registered under an element name, creating and registering one only when none
 * is found.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ResponseBodyReader : ElementReader<ResponseMessageContainer>
    {
        // serializers
        private ResponseMessagesReader responseMessagesReader;

        public ResponseBodyReader(string elementName) : base(elementName)
        {
        }

        public static ResponseBodyReader GetInstance(string elementName)
        {
            ResponseBodyReader instance = ElementObjectRegistry.FindElement<ResponseBodyReader>(elementName);

            if (instance == null)
            {
                instance = new ResponseBodyReader(elementName);

                ElementObjectRegistry.RegisterElement(instance);
            };

            return instance;
        }

        public override void ReadContent(XmlReader reader, ResponseMessageContainer container)
        {
            if (ReadUntilElement(reader)) { AdvanceReader(reader); }

            // Loops until CanReadElement returns false; children with any other local name are
            // passed over without being read.
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ResponseMessages":
                            {
                                responseMessagesReader = ResponseMessagesReader.GetInstance("ResponseMessages");

                                // ReadSubtree limits the child reader to this element and its
                                // descendants, so it cannot consume sibling nodes.
                                container.Choices = responseMessagesReader.CreateAndRead(reader.ReadSubtree());

                                SkipAttributesOfElement(reader, "ResponseMessages");
                            }
                            break;
                    }
                }

                // The reader is advanced only when this element has a name.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }

                if (!CanReadElement(reader))
                {
                    break;
                }
            }
        }
    }
}
