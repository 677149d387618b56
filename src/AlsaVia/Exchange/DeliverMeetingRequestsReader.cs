/*
 * Reads the response to a delegate meeting-delivery request. A DeliverMeetingRequests child is
 * parsed by DeliverMeetingRequestsTypeParser into the response, and IsDeliverSet is raised. Every
 * other node goes to the shared DelegateResponseReaderBase, which reads ResponseMessages into
 * Delegates and passes the rest to the common response reader.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DeliverMeetingRequestsReader : ElementReader<DelegateMeetingResponse>
    {
        private DelegateResponseReaderBase delegateResponseReader;

        public DeliverMeetingRequestsReader(string elementName) : base((elementName))
        {
            // Same null-named lookup as the add, remove and update readers, so the delegate list
            // is read by one shared implementation.
            delegateResponseReader = DelegateResponseReaderBase.Create(null);
        }

        public static DeliverMeetingRequestsReader Create(string elementName)
        {
            DeliverMeetingRequestsReader serializer = ElementObjectRegistry.FindElement<DeliverMeetingRequestsReader>(elementName);
            if (serializer == null)
            {
                serializer = new DeliverMeetingRequestsReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DelegateMeetingResponse response)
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
                        // Checked before the default branch, so this child never reaches the
                        // shared reader. A self-closing tag leaves both DeliverMeetingRequests and
                        // IsDeliverSet unchanged.
                        case "DeliverMeetingRequests":
                            {
                                // Serialize DeliverMeetingRequestsType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string deliverText = reader.Value;
                                    response.DeliverMeetingRequests = DeliverMeetingRequestsTypeParser.ParseDeliverMeetingRequestsType((deliverText));
                                    // Raised only after the parse returns, so if the parser
                                    // throws, the flag keeps its earlier value.
                                    response.IsDeliverSet = (true);
                                }
                                break;
                            }
                        default:
                            delegateResponseReader.ReadResponse(reader, response); break;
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
