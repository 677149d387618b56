/*
 * Serializes a list of protection responses. Base response content from an unnamed
 * ResponseMessageSerializer2 comes first, then an m:ResponseMessages element holding one child per
 * ProtectionResponse, each written by ConfigurationResponseWriter in the messages namespace.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ResponseMessagesWriter : ElementWriter<ProtectionStatusList>
    {
        private ResponseMessageSerializer2 baseWriter;

        private ConfigurationResponseWriter responseWriter;

        public ResponseMessagesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The base serializer is unnamed, so its content lands directly inside this element.
            this.baseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static ResponseMessagesWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ResponseMessagesWriter instance = NamespacedObjectRegistry.FindObject<ResponseMessagesWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ResponseMessagesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionStatusList list)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteContent(writer, list);
            // A null Responses omits ResponseMessages, while an empty array writes it with no
            // children.
            if (list.Responses != null)
            {
                writer.WriteStartElement("m", "ResponseMessages", "http://schemas.microsoft.com/exchange/services/2006/messages");
                ProtectionResponse[] array = list.Responses;
                for (int i = 0; i < array.Length; i++)
                {
                    ProtectionResponse response = array[i];
                    // This child writer comes from Create with an empty element name, not from
                    // GetOrCreate. What ends up as the element name for each response is decided
                    // inside ConfigurationResponseWriter.
                    this.responseWriter = ConfigurationResponseWriter.Create("", "http://schemas.microsoft.com/exchange/services/2006/messages");
                    this.responseWriter.WriteXml(writer, response);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
