/*
 * Writes a ResolutionResponse in three parts: shared response content, an optional
 * EncryptedSharedFolderDataCollection list, and an optional InvalidRecipients list. Each list
 * element is opened only when its collection is not null. It holds one child per item, written by
 * EncryptedSharedFolderDataSerializer or InvalidRecipientSerializer under types-namespace names.
 * The two lists are checked separately, so either, both or neither may appear, in that order.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class SharingInvitationResultSerializer : ElementWriter<ResolutionResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private EncryptedSharedFolderDataSerializer encryptedSharedFolderDataSerializer_;
		private InvalidRecipientSerializer invalidRecipientSerializer_;

		public SharingInvitationResultSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name lets the shared content merge into this element ahead of both lists.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SharingInvitationResultSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			SharingInvitationResultSerializer serializer = NamespacedObjectRegistry.FindObject<SharingInvitationResultSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new SharingInvitationResultSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, ResolutionResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			//EncryptedSharedFolderDataCollection
			if (response.Resolutions != null) 
			{
				// The collection wrapper is in the messages namespace with the fixed prefix "m",
				// while its items use the types namespace. An empty list still writes an empty
				// wrapper.
				writer.WriteStartElement("m", "EncryptedSharedFolderDataCollection", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (Resolution resolution in response.Resolutions) 
				{
					encryptedSharedFolderDataSerializer_ = EncryptedSharedFolderDataSerializer.GetOrCreate("EncryptedSharedFolderData", "http://schemas.microsoft.com/exchange/services/2006/types");
					encryptedSharedFolderDataSerializer_.WriteXml(writer, resolution);
				}
				writer.WriteEndElement();
			}
			//InvalidRecipients
			if (response.InvalidRecipients != null) 
			{
				// For example, two invalid recipients give one InvalidRecipients element with two
				// InvalidRecipient children, each holding SmtpAddress, ResponseCode and
				// MessageText.
				writer.WriteStartElement("m", "InvalidRecipients", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (InvalidRecipient2 recipient in response.InvalidRecipients) 
				{
					invalidRecipientSerializer_ = InvalidRecipientSerializer.GetOrCreate("InvalidRecipient", "http://schemas.microsoft.com/exchange/services/2006/types");
					invalidRecipientSerializer_.WriteXml(writer, recipient);
				}
				writer.WriteEndElement();
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
