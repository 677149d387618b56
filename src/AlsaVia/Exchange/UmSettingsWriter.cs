/*
 * Serializes the settings as base content from an unnamed EmptyWriter, followed by UmEnabled,
 * PlayOnPhoneDialString and PlayOnPhoneEnabled. These three are taken from IsEnabled, State and
 * IsStateSet respectively.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class UmSettingsWriter : ElementWriter<ProtectionStatus>
    {
        private EmptyWriter baseWriter;

        public UmSettingsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // A null name makes the base output go directly inside this element.
            this.baseWriter = EmptyWriter.Create(null, xmlNamespace);
        }

        public static UmSettingsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            UmSettingsWriter instance = NamespacedObjectRegistry.FindObject<UmSettingsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new UmSettingsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionStatus status)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content is written before the three values, and this order is part of the
            // output.
            this.baseWriter.WriteXml(writer, status);
            ValueWriter.WriteBoolean(writer, status.IsEnabled, "UmEnabled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, status.State, "PlayOnPhoneDialString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, status.IsStateSet, "PlayOnPhoneEnabled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
