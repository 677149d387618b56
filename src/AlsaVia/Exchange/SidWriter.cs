/*
 * Writes the Source of an ErrorSource as the text of one element, or as bare text in the caller's
 * element when ElementName is null. Instances are shared through the registry, keyed by namespace
 * and element name.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class SidWriter : ElementWriter<ErrorSource> {
    // Constructor.
    public SidWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    }
    // Methods.
    public static SidWriter Create(string elementName, string xmlNamespace) {
    SidWriter instance = NamespacedObjectRegistry.FindObject<SidWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new SidWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, ErrorSource value) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    ValueWriter.WriteString(writer, value.Source);
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
