/*
 * Writes a SyncFolderItemsRequest as XML in a fixed order. It writes an optional wrapper, the
 * shared request content, ItemShape from ItemParentFolder, SyncFolderId, SyncState, an Ignore list
 * of ItemId elements from the ItemShape collection, and MaxChangesReturned. SyncScope is added
 * last, but only when IgnoreExtendedProperties is true. Object parts are skipped when null, while
 * SyncState and MaxChangesReturned are written on every call. GetOrCreate returns one instance
 * registered per namespace and element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  SyncFolderItemsRequestType
	/// </summary>
	internal class SyncFolderItemsRequestWriter : ElementWriter<SyncFolderItemsRequest> 
	{
		ExchangeElement2 requestWriter;
		ItemResponseShapeWriter itemShapeWriter;
		TargetFolderIdWriter syncFolderIdWriter;
		ItemIdWriter itemIdWriter;

		public SyncFolderItemsRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static SyncFolderItemsRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    SyncFolderItemsRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<SyncFolderItemsRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new SyncFolderItemsRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, SyncFolderItemsRequest syncFolderItemsRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, syncFolderItemsRequestTypeObject);
            // ItemParentFolder supplies the ItemShape element, which is skipped when
            // ItemParentFolder is null.
            if (null != syncFolderItemsRequestTypeObject.ItemParentFolder) {
                itemShapeWriter = ItemResponseShapeWriter.GetOrCreate("ItemShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
                itemShapeWriter.WriteXml(xmlWriter, syncFolderItemsRequestTypeObject.ItemParentFolder);
            }
            if (null != syncFolderItemsRequestTypeObject.SyncFolderId) {
                syncFolderIdWriter = TargetFolderIdWriter.Create("SyncFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                syncFolderIdWriter.WriteXml(xmlWriter, syncFolderItemsRequestTypeObject.SyncFolderId);
            }
            ValueWriter.WriteNullableString(xmlWriter, syncFolderItemsRequestTypeObject.SyncState,
                                                "SyncState",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // The ItemShape collection feeds the Ignore list. A null collection omits Ignore, and
            // an empty one writes an empty Ignore element. Each EmailAddress becomes an ItemId in
            // the types namespace.
            if (null != syncFolderItemsRequestTypeObject.ItemShape) {
                xmlWriter.WriteStartElement("m", "Ignore",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (EmailAddress array in syncFolderItemsRequestTypeObject.ItemShape) {
                    itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    itemIdWriter.WriteXml(xmlWriter, array);
                }
                xmlWriter.WriteEndElement();
            }
            // MaxChanges is written on every call, immediately after the Ignore list or SyncState.
            ValueWriter.WriteInt(xmlWriter, syncFolderItemsRequestTypeObject.MaxChanges,
                                                "MaxChangesReturned",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // IgnoreExtendedProperties gates SyncScope. When it is false, no SyncScope element
            // appears. When it is true, SyncScope is written as the last child.
            if (syncFolderItemsRequestTypeObject.IgnoreExtendedProperties) {
                ValueWriter.WriteEnum(xmlWriter, syncFolderItemsRequestTypeObject.SyncScope,
                                                    "SyncScope",
                                                    "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }

            // Closes the wrapper opened at the top only when ElementName is non-null, after every
            // child, including SyncScope, has been written.
            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
