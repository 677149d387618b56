/*
 * Writes a GetRoutingInfoRequest as XML. After an optional wrapper and the shared request content,
 * it writes Recipient as FolderShape, FolderId as SyncFolderId and Scope as a SyncState string.
 * The two object parts are skipped when null, while Scope is passed to WriteNullableString on
 * every call. The child writers here are obtained through Create rather than GetOrCreate. This
 * writer itself is reused per namespace and element name through GetOrCreate.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  SyncFolderHierarchyRequestType
	/// </summary>
	internal class SyncFolderHierarchyRequestWriter : ElementWriter<GetRoutingInfoRequest> 
	{
		ExchangeElement2 requestWriter;
		ItemShapeSerializer folderShapeSerializer;
		TargetFolderIdWriter syncFolderIdWriter;

		public SyncFolderHierarchyRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static SyncFolderHierarchyRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SyncFolderHierarchyRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SyncFolderHierarchyRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SyncFolderHierarchyRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetRoutingInfoRequest syncFolderHierarchyRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, syncFolderHierarchyRequestTypeObject);
            // A null Recipient skips FolderShape. Otherwise a writer from
            // ItemShapeSerializer.Create writes it and is kept in the field.
            if (null != syncFolderHierarchyRequestTypeObject.Recipient) {
                folderShapeSerializer = ItemShapeSerializer.Create("FolderShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
                folderShapeSerializer.WriteXml(xmlWriter, syncFolderHierarchyRequestTypeObject.Recipient);
            }
            // FolderId, when present, follows FolderShape and precedes SyncState, matching the
            // fixed order of calls.
            if (null != syncFolderHierarchyRequestTypeObject.FolderId) {
                syncFolderIdWriter = TargetFolderIdWriter.Create("SyncFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                syncFolderIdWriter.WriteXml(xmlWriter, syncFolderHierarchyRequestTypeObject.FolderId);
            }
            // Scope feeds SyncState on every call. This method does not check Scope for null and
            // leaves that case to WriteNullableString.
            ValueWriter.WriteNullableString(xmlWriter, syncFolderHierarchyRequestTypeObject.Scope,
                                                "SyncState",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
