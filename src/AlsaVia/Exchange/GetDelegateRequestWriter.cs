/*
 * Writes a ForwardMeetingRequest as XML. The output is an optional wrapper element, mailbox
 * content from a MailboxWriter2, the SaveCopy flag as an IncludePermissions element, then each
 * DelegateUserId in Occurrences as a UserId element inside a UserIds list. GetOrCreate reuses the
 * instance registered under the namespace and element name, creating and registering one on first
 * use.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class GetDelegateRequestWriter : ElementWriter<ForwardMeetingRequest> 
	{
		MailboxWriter2 mailboxWriter;
		DelegateUserIdSerializer userIdSerializer;

		public GetDelegateRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// Created with a null element name and this writer's namespace. WriteXml runs it
			// first, ahead of IncludePermissions.
			mailboxWriter = MailboxWriter2.Create(null, xmlNamespace);
		}

public static GetDelegateRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetDelegateRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetDelegateRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetDelegateRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, ForwardMeetingRequest exportItemsTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            mailboxWriter.WriteMailbox(xmlWriter, exportItemsTypeObject);
            ValueWriter.WriteBoolean(xmlWriter, exportItemsTypeObject.SaveCopy,
                                                "IncludePermissions",
                                                "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            // A null Occurrences omits UserIds entirely, while an empty one writes an empty
            // UserIds element.
            if (null != exportItemsTypeObject.Occurrences) {
                xmlWriter.WriteStartElement("m", "UserIds",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (DelegateUserId array in exportItemsTypeObject.Occurrences) {
                    // The serializer is fetched again for every entry and kept in the field. Every
                    // entry goes to the same UserId writer.
                    userIdSerializer = DelegateUserIdSerializer.GetOrCreate("UserId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    userIdSerializer.WriteXml(xmlWriter, array);
                }
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
