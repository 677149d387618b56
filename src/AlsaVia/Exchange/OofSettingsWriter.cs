/*
 * Serializes an OofConfiguration as an out-of-office settings element in the types namespace. The
 * State and ExternalAudience enums are written first. Then come an optional Duration built from
 * Window and optional InternalReply and ExternalReply bodies. Child serializers are obtained
 * through Create at the point of use, each with the element name it should write.
 */
namespace AlsaVia.Exchange
{
    internal class OofSettingsWriter : ElementWriter<OofConfiguration>
    {
        private DurationSerializer durationSerializer;
        private ReplyBodySerializer replyBodySerializer;


        public OofSettingsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static OofSettingsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            OofSettingsWriter writer = NamespacedObjectRegistry.FindObject<OofSettingsWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new OofSettingsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, OofConfiguration settings)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // State and ExternalAudience are written unconditionally, so they appear even when
            // every optional part below is null.
            ValueWriter.WriteEnum(xmlWriter, settings.State, "OofState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(xmlWriter, settings.ExternalAudience, "ExternalAudience", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (settings.Window != null)
            {
                this.durationSerializer = DurationSerializer.Create("Duration", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.durationSerializer.WriteXml(xmlWriter, settings.Window);
            }
            if (settings.InternalMessage != null)
            {
                // One replyBodySerializer field serves both replies and is reassigned for each
                // element name. When both messages are set, InternalReply is written before
                // ExternalReply, and the field ends up holding the last serializer created.
                this.replyBodySerializer = ReplyBodySerializer.Create("InternalReply", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.replyBodySerializer.WriteXml(xmlWriter, settings.InternalMessage);
            }
            if (settings.ExternalMessage != null)
            {
                this.replyBodySerializer = ReplyBodySerializer.Create("ExternalReply", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.replyBodySerializer.WriteXml(xmlWriter, settings.ExternalMessage);
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
