/*
 * Serializes an EmptyFolderAsyncRequest by placing the shared move/copy body inside this writer's
 * element. This matches the copy writer except for the outer element name and the request type.
 * The inner writer is created once, in the constructor, with a null element name. As a result it
 * adds no wrapper, and instances are cached per namespace and element name.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class MoveFolderWriter : ElementWriter<EmptyFolderAsyncRequest> {
    private MoveCopyFolderWriter moveCopyWriter;
    // Constructor.
    public MoveFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    moveCopyWriter = MoveCopyFolderWriter.Create(null, xmlNamespace);
    }
    // Methods.
    public static MoveFolderWriter Create(string elementName, string xmlNamespace) {
    MoveFolderWriter instance = NamespacedObjectRegistry.FindObject<MoveFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new MoveFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, EmptyFolderAsyncRequest request) {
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
