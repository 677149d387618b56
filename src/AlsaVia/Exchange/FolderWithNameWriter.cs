/*
 * Serializes a NamedAddressList as an XML element holding its target-folder content followed by a
 * Name child. Create reuses one writer per namespace and element-name pair: it looks the pair up
 * in the registry and builds and registers a new instance only on a miss. When ElementName is
 * null, no wrapper element is written, so the folder content and Name become direct children of
 * whatever element the caller has open.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class FolderWithNameWriter : ElementWriter<NamedAddressList>
    {
        private TargetFolderIdWriter targetFolderWriter;

        public FolderWithNameWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            this.targetFolderWriter = TargetFolderIdWriter.Create(null, xmlNamespace);
        }

        public static FolderWithNameWriter Create(string elementName, string xmlNamespace)
        {
            FolderWithNameWriter instance = NamespacedObjectRegistry.FindObject<FolderWithNameWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new FolderWithNameWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, NamedAddressList folder)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The folder content is written before Name, so the output order is the folder-id
            // content first and the Name element second.
            this.targetFolderWriter.WriteXml(writer, folder);
            ValueWriter.WriteNullableString(writer, folder.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
