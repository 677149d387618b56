/*
 * Reads a configuration response into a ProtectionResponse by dispatching each child element on
 * its local name. Four configuration sections are each parsed by their own reader from a subtree
 * and stored in Settings, Status, Rules or Payload. Every other element is passed to a
 * response-message reader fetched once in the constructor, which reads into the same response
 * object. The loop continues until CanReadElement returns false.
 */
using System;
using System.Xml;
using AlsaVia.Exchange;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class ConfigurationResponseReader : ElementReader<ProtectionResponse>
    {
        private ResponseMessageReader2 responseReader;
        private MailTipsConfigurationReader mailTipsReader;
        private UnifiedMessagingSettingsReader unifiedMessagingReader;
        private ProtectionRulesConfigurationReader protectionRulesReader;
        private EmptyPayloadReader payloadReader;
        public ConfigurationResponseReader(string elementName)
            : base(elementName)
        {
            // Fetched once and kept for the reader's lifetime, since it handles every child not
            // matched in ReadContent.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ConfigurationResponseReader GetReader(string elementName)
        {
            ConfigurationResponseReader instance = ElementObjectRegistry.FindElement<ConfigurationResponseReader>(elementName);
            if (instance == null)
            {
                instance = new ConfigurationResponseReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ProtectionResponse response)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are dispatched; text, whitespace and end tags
                // fall straight through to the advance step.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    // A section that appears twice is read twice, and the later result replaces
                    // the earlier one in the response.
                    if (localName == "MailTipsConfiguration")
                    {
                        this.mailTipsReader = MailTipsConfigurationReader.GetReader("MailTipsConfiguration");
                        response.Settings = this.mailTipsReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "MailTipsConfiguration");
                    }
                    else if (localName == "UnifiedMessagingConfiguration")
                    {
                        this.unifiedMessagingReader = UnifiedMessagingSettingsReader.Create("UnifiedMessagingConfiguration");
                        response.Status = this.unifiedMessagingReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "UnifiedMessagingConfiguration");
                    }
                    else if (localName == "ProtectionRulesConfiguration")
                    {
                        this.protectionRulesReader = ProtectionRulesConfigurationReader.GetReader("ProtectionRulesConfiguration");
                        response.Rules = this.protectionRulesReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "ProtectionRulesConfiguration");
                    }
                    else if (localName == "PolicyNudgeRulesConfiguration")
                    {
                        this.payloadReader = EmptyPayloadReader.Create("PolicyNudgeRulesConfiguration");
                        response.Payload = this.payloadReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "PolicyNudgeRulesConfiguration");
                    }
                    else
                    {
                        // The reader is passed still positioned on the unmatched node, so the
                        // response-message reader sees the same element this loop saw.
                        this.responseReader.ReadContent(reader, response);
                    }
                }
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
