/*
 * Serializes a folder share request as up to three elements after the base content, in this order:
 * SmtpAddress, an optional DataType enum and SharedFolderId, inside an optional wrapper. Create
 * reuses one registered writer per namespace and element name.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a sharing member entry; note which property goes to which element.
	/// </summary>
	internal class SharingMemberWriter : ElementWriter<ShareFolderRequest> {
		private ExchangeElement2 baseWriter;
		public SharingMemberWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static SharingMemberWriter Create(string elementName, string xmlNamespace) {
			// Returns the registered instance when one exists under "namespace/elementName";
			// otherwise it builds and registers a new one, so later calls with the same pair get
			// that instance.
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
			baseWriter.WriteElement(xmlWriter, request);
			// FolderId goes out as SmtpAddress, and RecipientAddress goes out as SharedFolderId
			// further down.
			ValueWriter.WriteNullableString(xmlWriter, request.FolderId, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			// DataType is written only when IncludeSubfolders is set.
			if (request.IncludeSubfolders) {
				// The (Enum) cast boxes the SharingData value so that the shared enum writer can
				// take it. When IncludeSubfolders is false, no DataType element appears, whatever
				// SharingData holds.
				ValueWriter.WriteEnum(xmlWriter, (Enum) request.SharingData, "DataType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(xmlWriter, request.RecipientAddress, "SharedFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
