using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Common;
using AlsaVia.Mime;
using AlsaVia.Util;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a sharing member entry; note which property goes to which element.
	/// </summary>
	internal class SharingMemberWriter : ElementWriter<ShareFolderRequest> {
		private BaseRequestWriter baseWriter;
		public SharingMemberWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = BaseRequestWriter.smethod_0(null, xmlNamespace);
		}

		public static SharingMemberWriter Create(string elementName, string xmlNamespace) {
			SharingMemberWriter writer = NamespacedObjectRegistry.FindObject<SharingMemberWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new SharingMemberWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, ShareFolderRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.method_0(xmlWriter, request);
			// FolderId goes out as SmtpAddress, and RecipientAddress goes out as SharedFolderId
			// further down.
			ValueWriter.method_6(xmlWriter, request.FolderId, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// DataType is written only when IncludeSubfolders is set.
			if (request.IncludeSubfolders) {
				ValueWriter.method_8(xmlWriter, (Enum) request.SharingData, "DataType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			ValueWriter.method_6(xmlWriter, request.RecipientAddress, "SharedFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
