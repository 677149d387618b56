/*
 * Serializes protection settings into a mail tips element in a fixed child order. First comes base
 * content from an unnamed EmptyWriter, then five scalar values, an optional InternalDomains list
 * of Domain elements, and two more scalars. Properties map to element names by position, not by
 * name: for example, Minimum is written as MaxRecipientsPerGetMailTipsRequest and IsExcludeSet as
 * PolicyTipsEnabled. A change on either side has to keep this mapping in step.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class MailTipsWriter : ElementWriter<ProtectionSettings>
    {
        private InternalDomainWriter domainWriter;

        private EmptyWriter baseWriter;

        public MailTipsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The base writer has a null element name, so its output is inlined into this element
            // instead of being wrapped.
            this.baseWriter = EmptyWriter.Create(null, xmlNamespace);
        }

        public static MailTipsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            MailTipsWriter instance = NamespacedObjectRegistry.FindObject<MailTipsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MailTipsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionSettings settings)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content is written first, ahead of all of this type's own children.
            this.baseWriter.WriteXml(writer, settings);
            ValueWriter.WriteBoolean(writer, settings.IsEnabled, "MailTipsEnabled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(writer, settings.Minimum, "MaxRecipientsPerGetMailTipsRequest", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(writer, settings.Maximum, "MaxMessageSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(writer, settings.Threshold, "LargeAudienceThreshold", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, settings.IsThresholdSet, "ShowExternalRecipientCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A null Exclusions omits InternalDomains entirely, while an empty array still writes
            // an empty InternalDomains element.
            if (settings.Exclusions != null)
            {
                // The wrapper uses the fixed prefix "t" rather than asking XmlNamespaceRegistry
                // for one.
                writer.WriteStartElement("t", "InternalDomains", "http://schemas.microsoft.com/exchange/services/2006/types");
                ExclusionEntry[] array = settings.Exclusions;
                for (int i = 0; i < array.Length; i++)
                {
                    ExclusionEntry domain = array[i];
                    // Each domain is written as a Domain element by the InternalDomainWriter
                    // returned from the registry.
                    this.domainWriter = InternalDomainWriter.GetOrCreate("Domain", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.domainWriter.WriteXml(writer, domain);
                }
                writer.WriteEndElement();
            }
            ValueWriter.WriteBoolean(writer, settings.IsExcludeSet, "PolicyTipsEnabled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(writer, settings.Timeout, "LargeAudienceCap", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
