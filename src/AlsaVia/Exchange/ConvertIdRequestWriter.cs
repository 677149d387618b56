/*
 * Serializes a ConvertIdRequest to XML. It writes an optional wrapper element named by
 * ElementName, then the shared request content from an ExchangeElement2 writer, then TargetFormat
 * as a DestinationFormat element. Last comes a SourceIds list whose entries are sent, by exact
 * runtime type, to one of three id writers. GetOrCreate returns the instance registered under the
 * namespace and element name, or constructs and registers a new one.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class ConvertIdRequestWriter : ElementWriter<ConvertIdRequest> 
	{
		ExchangeElement2 requestWriter;
		ArchivedMailboxWriter alternateIdWriter;
		FolderIdSerializer publicFolderIdSerializer;
		ItemIdWithChangeKeyWriter publicFolderItemIdWriter;

		public ConvertIdRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Built once per instance with a null element name and this writer's namespace.
			// WriteXml calls it first, so the shared request content always comes before this
			// type's own children.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static ConvertIdRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    // The lookup key is the namespace, a slash and the element name: "ns" and "ConvertId" give
    // "ns/ConvertId". A null element name adds nothing to the concatenation, so the key becomes
    // "ns/".
    ConvertIdRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<ConvertIdRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new ConvertIdRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, ConvertIdRequest convertItemIdsTypeObject) {
            // With a null ElementName no wrapper is opened and the children go straight into
            // whatever element the caller has open. The matching check at the end keeps the start
            // and end calls paired.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, convertItemIdsTypeObject);
            ValueWriter.WriteEnum(xmlWriter, convertItemIdsTypeObject.TargetFormat,
                                                "DestinationFormat",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            // A null Ids omits SourceIds altogether. An empty Ids still writes an empty SourceIds
            // element with the fixed "m" prefix.
            if (null != convertItemIdsTypeObject.Ids) {
                xmlWriter.WriteStartElement("m", "SourceIds",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Each entry is matched on its exact runtime type. A subclass of one of the three
                // types, or any other IdFormatBase, writes nothing, and a null entry throws at
                // GetType.
                foreach (IdFormatBase array in convertItemIdsTypeObject.Ids) {
                    if (array.GetType() == typeof(IdFormatEntry)) {
                        alternateIdWriter = ArchivedMailboxWriter.GetOrCreate("AlternateId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        alternateIdWriter.WriteXml(xmlWriter, (IdFormatEntry) array);
                    }
                    if (array.GetType() == typeof(IdEntry)) {
                        publicFolderIdSerializer = FolderIdSerializer.GetOrCreate("AlternatePublicFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        publicFolderIdSerializer.WriteXml(xmlWriter, (IdEntry) array);
                    }
                    if (array.GetType() == typeof(ChangeKeyEntry)) {
                        publicFolderItemIdWriter = ItemIdWithChangeKeyWriter.GetOrCreate("AlternatePublicFolderItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        publicFolderItemIdWriter.WriteXml(xmlWriter, (ChangeKeyEntry) array);
                    }
                }
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
