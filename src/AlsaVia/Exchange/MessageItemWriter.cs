/*
 * Serializes a BinaryAttachmentRecord as a message element: the shared item fields go first
 * through an ItemWriter obtained with no element name, then the message-specific children follow
 * in a fixed order. The binary content is written as base64, flags gate the boolean and date
 * values, and the sender-type members go to SenderSerializer under two different element names.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MessageItemWriter : ElementWriter<BinaryAttachmentRecord>
	{
		/// <summary>
		/// Obtained once in the constructor with a null element name and reused by every
		/// WriteContent call.
		/// </summary>
		private ItemWriter itemWriter;

		/// <summary>
		/// Reassigned before each use; holds only the serializer fetched last.
		/// </summary>
		private SenderSerializer senderSerializer;

		public MessageItemWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.itemWriter = ItemWriter.Create(null, xmlNamespace);
		}

		public static MessageItemWriter Create(string elementName, string xmlNamespace)
		{
			MessageItemWriter instance = NamespacedObjectRegistry.FindObject<MessageItemWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MessageItemWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, BinaryAttachmentRecord record)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.itemWriter.WriteXml(writer, record);
			// The content bytes are written base64-encoded through WriteBase64.
			ValueWriter.WriteBase64(writer, record.Content, "ConversationIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, record.Name, "ConversationTopic", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// The From and Sender children share SenderSerializer and differ only in the element
			// name passed to GetCached; each is skipped when its member is null.
			if (record.Body4 != null)
			{
				this.senderSerializer = SenderSerializer.GetCached("From", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.senderSerializer.WriteXml(writer, record.Body4);
			}
			ValueWriter.WriteString(writer, record.ContentType, "InternetMessageId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (record.IsInlineSet)
			{
				ValueWriter.WriteBoolean(writer, record.IsInline, "IsRead", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsLastModifiedSet)
			{
				ValueWriter.WriteDateTime(writer, record.LastModified, "PostedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, record.ContentId, "References", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (record.Preview3 != null)
			{
				this.senderSerializer = SenderSerializer.GetCached("Sender", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.senderSerializer.WriteXml(writer, record.Preview3);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
