/*
 * Writes the Code of an ErrorCode as the text of a single element, or, when ElementName is null,
 * as text inside the caller's open element. Instances are cached per namespace and element name,
 * and no child elements are produced.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class PrimarySmtpAddressWriter : ElementWriter<ErrorCode> {
    // Constructor.
    public PrimarySmtpAddressWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    }
    // Methods.
    public static PrimarySmtpAddressWriter Create(string elementName, string xmlNamespace) {
    PrimarySmtpAddressWriter instance = NamespacedObjectRegistry.FindObject<PrimarySmtpAddressWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new PrimarySmtpAddressWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, ErrorCode value) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    ValueWriter.WriteString(writer, value.Code);
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
