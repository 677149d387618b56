/*
 * Writes a ResolveRecipientsRequest as XML in a fixed order. It writes an optional wrapper, then
 * the shared request content, then a FolderNames list with one FolderName per string in Names,
 * then Recipient as a Mailbox element. Each optional part is skipped when its source is null.
 * GetOrCreate reuses one registered instance per namespace and element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class GetFolderRequestWriter : ElementWriter<ResolveRecipientsRequest> 
	{
		ExchangeElement2 requestWriter;
		MailboxSerializer mailboxSerializer;

		public GetFolderRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static GetFolderRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetFolderRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetFolderRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetFolderRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, ResolveRecipientsRequest getFolderTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getFolderTypeObject);
            // A null Names omits FolderNames, while an empty Names writes an empty FolderNames
            // element.
            if (null != getFolderTypeObject.Names) {
                xmlWriter.WriteStartElement("m", "FolderNames",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string array in getFolderTypeObject.Names) {
                    // The FolderNames list sits in the messages namespace, but each FolderName
                    // item is written in the types namespace.
                    ValueWriter.WriteNullableString(xmlWriter, array,
                                                        "FolderName",
                                                        "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            // Recipient is written as Mailbox in the messages namespace, after FolderNames. When
            // Recipient is null nothing is written between the list and the closing tag.
            if (null != getFolderTypeObject.Recipient) {
                mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/messages");
                mailboxSerializer.WriteXml(xmlWriter, getFolderTypeObject.Recipient);
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
