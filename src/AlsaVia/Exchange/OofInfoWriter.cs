/*
 * Serializes an OutOfOfficeWrapper as an out-of-office response. It writes an optional
 * ResponseMessage, optional OofSettings and an optional AllowExternalOof value, in that order.
 * Each part has its own condition, so with a null ElementName, no Response, no Settings and
 * IsEnabled false, nothing is written.
 */
namespace AlsaVia.Exchange
{
    internal class OofInfoWriter : ElementWriter<OutOfOfficeWrapper>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private OofSettingsWriter oofSettingsWriter;


        public OofInfoWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static OofInfoWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            OofInfoWriter writer = NamespacedObjectRegistry.FindObject<OofInfoWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new OofInfoWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, OutOfOfficeWrapper oofInfo)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (oofInfo.Response != null)
            {
                // The response serializer is fetched here, on demand, and not in the constructor.
                // The field stays null until a wrapper with a Response is written.
                this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate("ResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.responseMessageSerializer.WriteContent(xmlWriter, oofInfo.Response);
            }
            // Settings are written only when their runtime type is exactly OofConfiguration, so an
            // instance of a subclass is skipped.
            if (oofInfo.Settings != null && oofInfo.Settings.GetType() == typeof(OofConfiguration))
            {
                this.oofSettingsWriter = OofSettingsWriter.GetOrCreate("OofSettings", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.oofSettingsWriter.WriteXml(xmlWriter, oofInfo.Settings);
            }
            // IsEnabled decides whether the element is written, and Audience supplies its value.
            // With IsEnabled false, Audience is ignored.
            if (oofInfo.IsEnabled)
            {
                ValueWriter.WriteEnum(xmlWriter, oofInfo.Audience, "AllowExternalOof", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
