/*
 * Serializes a request by writing the shared move/copy body inside this writer's own element, so
 * the copy and move writers differ only in their outer element name. Instances are cached per
 * namespace and element name. The inner writer is fetched once, in the constructor, with a null
 * element name, so it adds no wrapper of its own.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class CopyFolderWriter : ElementWriter<EmptyFolderRequest> {
    private MoveCopyFolderWriter moveCopyWriter;
    // Constructor.
    public CopyFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    moveCopyWriter = MoveCopyFolderWriter.Create(null, xmlNamespace);
    }
    // Methods.
    public static CopyFolderWriter Create(string elementName, string xmlNamespace) {
    CopyFolderWriter instance = NamespacedObjectRegistry.FindObject<CopyFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new CopyFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, EmptyFolderRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    moveCopyWriter.WriteXml(writer, request);
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
