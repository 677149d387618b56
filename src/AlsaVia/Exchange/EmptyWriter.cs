/*
 * Writes an empty element for any ProtectionBase value. Create caches one instance per namespace
 * and element name.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class EmptyWriter : ElementWriter<ProtectionBase>
    {
        public EmptyWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static EmptyWriter Create(string elementName, string xmlNamespace)
        {
            // Returns the instance already registered under the namespace, slash and element name.
            // A new one is built and registered only when none is found.
            EmptyWriter instance = NamespacedObjectRegistry.FindObject<EmptyWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new EmptyWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// The value is never read, so only the element itself is written, or nothing when the name
        /// is null.
        /// </summary>
        public override void WriteXml(XmlWriter writer, ProtectionBase value)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // This is guarded by the same check as the start call, so a null name leaves the
            // XmlWriter untouched.
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
