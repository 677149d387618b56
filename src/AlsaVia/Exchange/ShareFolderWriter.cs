/*
 * Serializes a GetSharingInvitationRequest in four parts: common request content, an optional
 * IdOfFolderToShare element built from the Folder identity by ItemIdentitySerializer, a string
 * written as SenderSmtpAddress, and an optional Recipients list of SmtpAddress strings.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class ShareFolderWriter : ElementWriter<GetSharingInvitationRequest> {
		private ExchangeElement2 baseWriter;
		private ItemIdentitySerializer folderIdSerializer;
		public ShareFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static ShareFolderWriter Create(string elementName, string xmlNamespace) {
			ShareFolderWriter writer = NamespacedObjectRegistry.FindObject<ShareFolderWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new ShareFolderWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetSharingInvitationRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			if (request.Folder != null) {
				folderIdSerializer = ItemIdentitySerializer.GetOrCreate("IdOfFolderToShare", "http://schemas.microsoft.com/exchange/services/2006/messages");
				folderIdSerializer.WriteXml(xmlWriter, request.Folder);
			}
			// Unlike the folder, this string is handed to WriteNullableString without a null check
			// here, which leaves null handling to that helper.
			ValueWriter.WriteNullableString(xmlWriter, request.Message, "SenderSmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// A null Recipients leaves out the wrapper, while an empty collection writes an empty
			// Recipients element.
			if (request.Recipients != null) {
				xmlWriter.WriteStartElement("m", "Recipients", "http://schemas.microsoft.com/exchange/services/2006/messages");
				// Each recipient becomes an SmtpAddress element in the types namespace, while the
				// Recipients wrapper stays in the messages namespace. For two addresses, the
				// output is a Recipients element with two SmtpAddress children.
				foreach (string recipient in request.Recipients) {
					ValueWriter.WriteNullableString(xmlWriter, recipient, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
