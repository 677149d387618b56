/*
 * Serializes a sharing metadata request as the base request content followed by an optional
 * SharingFolderId element, inside a wrapper named by the writer when that name is set. Create
 * hands out one cached instance per namespace and element name.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a sharing metadata request that holds a single folder id.
	/// </summary>
	internal class SharingFolderIdWriter : ElementWriter<GetSharingMetadataRequest> {
		private ExchangeElement2 baseWriter;
		private ItemIdentitySerializer folderIdSerializer;
		public SharingFolderIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base writer is looked up with a null name, so it adds its content inline rather
			// than in an element of its own.
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static SharingFolderIdWriter Create(string elementName, string xmlNamespace) {
			// The key joins namespace and name with a slash: "ns" and "Req" give "ns/Req", and a
			// null name gives "ns/".
			SharingFolderIdWriter writer = NamespacedObjectRegistry.FindObject<SharingFolderIdWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new SharingFolderIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetSharingMetadataRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// The folder is written as SharingFolderId, and only when it is not null.
			if (request.Folder != null) {
				folderIdSerializer = ItemIdentitySerializer.GetOrCreate("SharingFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				folderIdSerializer.WriteXml(xmlWriter, request.Folder);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
