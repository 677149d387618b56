/*
 * Writes the Context of an ErrorContext as the text of one element. When ElementName is null, the
 * text goes straight into the caller's open element. Instances are cached by namespace and element
 * name, and nothing else is emitted.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class PrincipalNameWriter : ElementWriter<ErrorContext> {
    // Constructor.
    public PrincipalNameWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    }
    // Methods.
    public static PrincipalNameWriter Create(string elementName, string xmlNamespace) {
    PrincipalNameWriter instance = NamespacedObjectRegistry.FindObject<PrincipalNameWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new PrincipalNameWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, ErrorContext value) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    ValueWriter.WriteString(writer, value.Context);
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
