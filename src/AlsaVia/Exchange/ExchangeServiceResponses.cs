/*
 * Turns service response XML into response objects. ResponseMessageReader2 copies the common
 * message fields onto a ResponseBase. The folder readers reuse it for any element they don't
 * handle themselves, and PinInfoResponseReader and PinInfoContainerReader send PinInfo elements to
 * a PinInfoReader. Every reader is obtained through a static GetInstance backed by
 * ElementObjectRegistry. Every ReadContent follows one loop: position with ReadUntilElement,
 * handle the current node, then step with AdvanceReader while CanReadElement allows.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the common message children by local name: MessageText, ResponseCode,
    /// DescriptiveLinkKey, MessageXml and ResponseClass. Other names are passed over.
    /// </summary>
    internal class ResponseMessageReader2 : ElementReader<ResponseBase>
    {
        /// <summary>
        /// Refetched from the registry for each MessageXml element met, then used at once to read
        /// that element.
        /// </summary>
        private MessageXmlReader messageXmlReader;

        public ResponseMessageReader2(string parserName) : base(parserName)
        {
        }

        /// <summary>
        /// Returns the reader already registered under parserName, or creates and registers one on
        /// a miss, so repeated calls with one name share an instance. Every GetInstance in this
        /// document follows this pattern.
        /// </summary>
        public static ResponseMessageReader2 GetInstance(string parserName)
        {
            ResponseMessageReader2 parser = ElementObjectRegistry.FindElement<ResponseMessageReader2>(parserName);
            if (parser == null)
            {
                parser = new ResponseMessageReader2(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader xmlReader, ResponseBase response)
        {
            // When ReadUntilElement reports a match, the reader is stepped once more before the
            // loop inspects the current node.
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                // Only element or attribute nodes are matched by name; any other node kind goes
                // straight to the advance step below.
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "MessageText":
                            // An empty element has no text child, so the field keeps its prior
                            // value. Otherwise Read moves onto the child node, whose Value is the
                            // text.
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                response.MessageText = xmlReader.Value;
                            }
                            break;
                        case "ResponseCode":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                // IsSuccess is set whenever a non-empty ResponseCode element is
                                // read, whatever code it parses to.
                                response.ResponseCode = ResponseCodeParser.ParseResponseCode(xmlReader.Value);
                                response.IsSuccess = true;
                            }
                            break;
                        case "DescriptiveLinkKey":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // Convert.ToInt32 turns "42" into Index 42. It throws
                                // FormatException on non-numeric text and OverflowException past
                                // the Int32 range, and HasWarnings is then left unset.
                                response.Index = Convert.ToInt32(s);
                                response.HasWarnings = true;
                            }
                            break;
                        case "MessageXml":
                            this.messageXmlReader = MessageXmlReader.GetInstance("MessageXml");
                            // ReadSubtree confines the nested reader to the MessageXml element, so
                            // it cannot consume siblings that this loop still has to visit.
                            response.Details = this.messageXmlReader.CreateAndRead(xmlReader.ReadSubtree());
                            this.SkipAttributesOfElement(xmlReader, "MessageXml");
                            break;
                        case "ResponseClass":
                        {
                            string typeName = xmlReader.ReadContentAsString();
                            response.ResponseClass = ResponseClassParser.ParseResponseClass(typeName);
                            break;
                        }
                        default:
                            break;
                    }
                }
                // The reader is only stepped when this reader has an element name. The loop then
                // continues while CanReadElement allows.
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Reads the MessageXml subtree into a ResponseDetails, using the same positioning loop as the
    /// other readers.
    /// </summary>
    internal class MessageXmlReader : ElementReader<ResponseDetails>
    {
        public MessageXmlReader(String parserName) : base(parserName) { }

        static public MessageXmlReader GetInstance(String parserName)
        {
            MessageXmlReader parser = ElementObjectRegistry.FindElement<MessageXmlReader>(parserName);
            if (parser == null)
            {
                parser = new MessageXmlReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader xmlReader, ResponseDetails details)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Fills a FindFolderResponse. A PinInfo element becomes Folder, and other elements are handed
    /// to the common response reader, which needs FindFolderResponse to be a ResponseBase.
    /// </summary>
    internal class PinInfoResponseReader : ElementReader<FindFolderResponse>
    {
        private ResponseMessageReader2 responseReader;

        private PinInfoReader pinInfoReader;

        public PinInfoResponseReader(string parserName) : base(parserName)
        {
            // The common reader is requested under a null name, as it is by the other two folder
            // readers, so all three use the same registry lookup.
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static PinInfoResponseReader GetInstance(string parserName)
        {
            PinInfoResponseReader parser = ElementObjectRegistry.FindElement<PinInfoResponseReader>(parserName);
            if (parser == null)
            {
                parser = new PinInfoResponseReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader xmlReader, FindFolderResponse response)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    if (xmlReader.LocalName == "PinInfo")
                    {
                        this.pinInfoReader = PinInfoReader.GetInstance("PinInfo");
                        // The PinInfo element is read through a subtree-limited reader, so
                        // PinInfoReader stays inside that element. The outer reader then moves
                        // past it with SkipAttributesOfElement.
                        response.Folder = this.pinInfoReader.CreateAndRead(xmlReader.ReadSubtree());
                        this.SkipAttributesOfElement(xmlReader, "PinInfo");
                    }
                    else
                    {
                        // Shares the same XmlReader. The common reader's own loop moves it on
                        // before control comes back here.
                        responseReader.ReadContent(xmlReader, response);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Fills a GetFolderResponse from the common message fields only: every element or attribute
    /// node is passed to the shared response reader.
    /// </summary>
    internal class PassthroughResponseReader : ElementReader<GetFolderResponse>
    {
        private ResponseMessageReader2 responseReader;

        public PassthroughResponseReader(string parserName) : base(parserName)
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static PassthroughResponseReader GetInstance(string parserName)
        {
            PassthroughResponseReader parser = ElementObjectRegistry.FindElement<PassthroughResponseReader>(parserName);
            if (parser == null)
            {
                parser = new PassthroughResponseReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader xmlReader, GetFolderResponse response)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    // The delegated ReadContent runs its own loop on the shared XmlReader, so the
                    // position can move several nodes before this loop checks HasElementName.
                    responseReader.ReadContent(xmlReader, response);
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }

    /// <summary>
    /// Handles a CreateFolderResponse the same way PinInfoResponseReader handles a
    /// FindFolderResponse: PinInfo goes to Folder and the rest goes to the common reader.
    /// </summary>
    internal class PinInfoContainerReader : ElementReader<CreateFolderResponse>
    {
        private ResponseMessageReader2 responseReader;

        private PinInfoReader pinInfoReader;

        public PinInfoContainerReader(string parserName) : base(parserName)
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static PinInfoContainerReader GetInstance(string parserName)
        {
            PinInfoContainerReader parser = ElementObjectRegistry.FindElement<PinInfoContainerReader>(parserName);
            if (parser == null)
            {
                parser = new PinInfoContainerReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader xmlReader, CreateFolderResponse response)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    if (xmlReader.LocalName == "PinInfo")
                    {
                        this.pinInfoReader = PinInfoReader.GetInstance("PinInfo");
                        // The PinInfoReader is fetched from the registry under "PinInfo", so it is
                        // the same instance that PinInfoResponseReader uses.
                        response.Folder = this.pinInfoReader.CreateAndRead(xmlReader.ReadSubtree());
                        this.SkipAttributesOfElement(xmlReader, "PinInfo");
                    }
                    else
                    {
                        responseReader.ReadContent(xmlReader, response);
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }
}
