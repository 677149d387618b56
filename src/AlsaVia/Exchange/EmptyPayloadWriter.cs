/*
 * Writes an empty element carrying only its name and namespace prefix. The payload's contents are
 * never read, so a null payload gives the same output, and with a null element name nothing is
 * written at all.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class EmptyPayloadWriter : ElementWriter<ProtectionPayload>
    {
        public EmptyPayloadWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the instance found under the namespace and element-name key, creating and
        /// registering one when none is found.
        /// </summary>
        public static EmptyPayloadWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            EmptyPayloadWriter instance = NamespacedObjectRegistry.FindObject<EmptyPayloadWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new EmptyPayloadWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ProtectionPayload payload)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
