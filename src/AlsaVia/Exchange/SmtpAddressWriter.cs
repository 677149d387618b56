/*
 * Writes the Message of an ErrorDetail as the text of one element. When ElementName is null, the
 * text is written inside the caller's element instead. Instances are cached by namespace and
 * element name, and no child elements are written.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class SmtpAddressWriter : ElementWriter<ErrorDetail> {
    // Constructor.
    public SmtpAddressWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    }
    // Methods.
    public static SmtpAddressWriter Create(string elementName, string xmlNamespace) {
    SmtpAddressWriter instance = NamespacedObjectRegistry.FindObject<SmtpAddressWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new SmtpAddressWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, ErrorDetail value) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    ValueWriter.WriteString(writer, value.Message);
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
