/*
 * Writes a RecipientResponse: shared response content, then, when Recipient is not null, the
 * Recipient value as a SharingFolderId child in the messages namespace, through
 * ItemIdentitySerializer.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class SharingFolderResponseSerializer : ElementWriter<RecipientResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private ItemIdentitySerializer itemIdentitySerializer_;

		public SharingFolderResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// Created with a null name so its content merges into this element before
			// SharingFolderId.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SharingFolderResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			SharingFolderResponseSerializer serializer = NamespacedObjectRegistry.FindObject<SharingFolderResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new SharingFolderResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, RecipientResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			//SharingFolderId
			if (response.Recipient != null) 
			{
				// Looked up on each write under the fixed name "SharingFolderId"; the field keeps
				// only the last instance returned.
				itemIdentitySerializer_ = ItemIdentitySerializer.GetOrCreate("SharingFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				itemIdentitySerializer_.WriteXml(writer, response.Recipient);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
