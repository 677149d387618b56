/*
 * Writes a protection configuration response as XML. It writes an optional wrapper element, then
 * the common response content from a shared serializer, then up to four configuration sections.
 * The sections come from the response's Settings, Status, Rules and Payload fields. Create caches
 * one instance per namespace and element name, so repeated requests for the same pair reuse one
 * writer. Each section writer is fetched from its own factory at write time and stored in a field,
 * which then holds the writer fetched most recently.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class ConfigurationResponseWriter : ElementWriter<ProtectionResponse>
    {
        /// <summary>
        /// Created once in the constructor with a null element name. It adds the shared response
        /// content straight into this element with no wrapper of its own.
        /// </summary>
        private ResponseMessageSerializer2 responseMessageSerializer;
        private MailTipsWriter mailTipsWriter;
        private UmSettingsWriter umSettingsWriter;
        private RuleSettingsWriter ruleSettingsWriter;
        private EmptyPayloadWriter payloadWriter;

        public ConfigurationResponseWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static ConfigurationResponseWriter Create(string elementName, string xmlNamespace)
        {
            // Instances are looked up under the namespace, a slash and the element name. For
            // example, namespace "urn:a" and name "X" give the key "urn:a/X". A new writer is
            // built and registered only when that lookup finds nothing.
            ConfigurationResponseWriter instance = NamespacedObjectRegistry.FindObject<ConfigurationResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ConfigurationResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// After the common response content, each of the four configuration sections is written
        /// only when its field is non-null, in a fixed order.
        /// </summary>
        public override void WriteXml(XmlWriter writer, ProtectionResponse response)
        {
            if (this.ElementName != null)
            {
                // The prefix is looked up for this instance's namespace, so the wrapper follows
                // whatever namespace the writer was created with.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The common content is written before any configuration section, so inside the
            // wrapper the sections come after it.
            this.responseMessageSerializer.WriteContent(writer, response);
            if (response.Settings != null)
            {
                // Section writers are fetched on each call, not in the constructor. After the
                // first request, the factory hands back the cached instance for the same name and
                // namespace.
                this.mailTipsWriter = MailTipsWriter.GetOrCreate("MailTipsConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.mailTipsWriter.WriteXml(writer, response.Settings);
            }
            if (response.Status != null)
            {
                this.umSettingsWriter = UmSettingsWriter.GetOrCreate("UnifiedMessagingConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.umSettingsWriter.WriteXml(writer, response.Status);
            }
            if (response.Rules != null)
            {
                this.ruleSettingsWriter = RuleSettingsWriter.GetOrCreate("ProtectionRulesConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.ruleSettingsWriter.WriteXml(writer, response.Rules);
            }
            // A non-null Payload writes the configuration element with whatever the payload writer
            // produces.
            if (response.Payload != null)
            {
                this.payloadWriter = EmptyPayloadWriter.GetOrCreate("PolicyNudgeRulesConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.payloadWriter.WriteXml(writer, response.Payload);
            }
            if (this.ElementName != null)
            {
                // The wrapper is closed only when it was opened, which keeps the start and end
                // calls balanced.
                writer.WriteEndElement();
            }
        }
    }
}
