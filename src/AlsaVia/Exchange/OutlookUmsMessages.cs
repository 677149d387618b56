/*
 * Fills voicemail-setting and meeting-inquiry replies from XML. Each reader matches its own
 * element names and passes every other element to a ResponseMessageReader2 fetched under null,
 * which writes the common status fields into the same reply object. ClientIntentResponseReader
 * reads a nested ClientIntent through ClientIntentReader over a subtree reader and stores the
 * result. VoiceMailInfoReader takes each field from the node that follows a non-empty element.
 * Instances are obtained through GetInstance, which checks ElementObjectRegistry before
 * constructing one.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads voicemail settings into a VoiceMailResponse. Any element not named below is passed to
    /// the shared status reader, which fills the common reply fields.
    /// </summary>
    internal class VoiceMailInfoReader : ElementReader<VoiceMailResponse>
    {
        /// <summary>
        /// VoiceMailResponse is passed straight to this reader, so it must be usable as a
        /// ResponseBase.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        public VoiceMailInfoReader(string parserName) : base(parserName)
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static VoiceMailInfoReader GetInstance(string parserName)
        {
            VoiceMailInfoReader parser = ElementObjectRegistry.FindElement<VoiceMailInfoReader>(parserName);
            if (parser == null)
            {
                parser = new VoiceMailInfoReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Writes into voiceMail in place. A failed conversion throws before its property is
        /// assigned, so that property keeps its earlier value.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, VoiceMailResponse voiceMail)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "IsOOF":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // IsOOF maps to IsEnabled. Convert.ToBoolean rejects "1"/"0" with
                                // FormatException.
                                voiceMail.IsEnabled = Convert.ToBoolean(s);
                            }
                            break;
                        // The raw text goes to TranscriptionSettingParser unchanged. What it
                        // accepts is decided there.
                        case "IsTranscriptionEnabledInMailboxConfig":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                voiceMail.TranscriptionSetting =
                                    TranscriptionSettingParser.ParseTranscriptionSetting(s);
                            }
                            break;
                        // Element names differ from property names: IsMailboxQuotaExceeded maps to
                        // IsLocked, and TaskTimedOut below maps to IsDefault.
                        case "IsMailboxQuotaExceeded":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                voiceMail.IsLocked = Convert.ToBoolean(s);
                            }
                            break;
                        // Greeting holds the audio bytes, while GreetingName fills the Greeting
                        // property. For example, "AAEC" decodes to the three bytes 0x00, 0x01 and
                        // 0x02.
                        case "Greeting":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // Convert.FromBase64String throws FormatException on text that is
                                // not valid base64. An empty Greeting element leaves AudioData
                                // unchanged.
                                voiceMail.AudioData = Convert.FromBase64String(s);
                            }
                            break;
                        case "GreetingName":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                // Stored as given, without trimming or parsing.
                                voiceMail.Greeting = s;
                            }
                            break;
                        case "TaskTimedOut":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                voiceMail.IsDefault = Convert.ToBoolean(s);
                            }
                            break;
                        default:
                            // Status elements such as ResponseCode reach this point and are read
                            // by the shared instance.
                            responseReader.ReadContent(xmlReader,
                                voiceMail);
                            break;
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
    /// Reads a reply that may contain a ClientIntent. The parsed inquiry is stored in Inquiry and
    /// all other elements go to the status reader.
    /// </summary>
    internal class ClientIntentResponseReader : ElementReader<MeetingInquiryResponse>
    {
        private ResponseMessageReader2 responseReader;

        private ClientIntentReader clientIntentReader;

        public ClientIntentResponseReader(string parserName) : base(parserName)
        {
            responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ClientIntentResponseReader GetInstance(string parserName)
        {
            ClientIntentResponseReader parser = ElementObjectRegistry.FindElement<ClientIntentResponseReader>(parserName);
            if (parser == null)
            {
                parser = new ClientIntentResponseReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Writes into the response in place. A ClientIntent child replaces Inquiry, and the ItemId
        /// inside it is read in turn through ItemIdReader.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, MeetingInquiryResponse response)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    if (xmlReader.LocalName == "ClientIntent")
                    {
                        // Fetched under "ClientIntent" each time, the name under which
                        // ClientIntentReader instances are looked up.
                        this.clientIntentReader = ClientIntentReader.GetInstance("ClientIntent");
                        // ReadSubtree keeps ClientIntentReader inside this element. The attributes
                        // are then skipped so the outer loop resumes after it.
                        response.Inquiry = this.clientIntentReader.CreateAndRead(xmlReader.ReadSubtree());
                        this.SkipAttributesOfElement(xmlReader, "ClientIntent");
                    }
                    else
                    {
                        // Every other element, status elements included, is read into this
                        // response by the shared status reader.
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
