/*
 * Serializes an ActionListRequest as an optional wrapper, the shared response fields, then an
 * Attachments list. Each entry in the list is routed by its exact runtime type to a cached
 * FileAttachment or ItemAttachment serializer.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemAttachmentsWriter : ElementWriter<ActionListRequest>
	{
		private ResponseMessageSerializer2 responseWriter;

		private ContactPhotoAttachmentSerializer fileAttachmentWriter;

		private ItemAttachmentSerializer itemAttachmentWriter;

		public ItemAttachmentsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ItemAttachmentsWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<ItemAttachmentsWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new ItemAttachmentsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, ActionListRequest request)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, request);
			if (request.Actions != null)
			{
				writer.WriteStartElement("m", "Attachments", "http://schemas.microsoft.com/exchange/services/2006/messages");
				// The check compares GetType() for equality rather than using "is". An entry whose
				// runtime type is a subclass of FileAttachment or ItemAttachment, or any other
				// AttachmentBase type, therefore writes nothing. Since one exact type cannot equal
				// two types, at most one of the two branches runs for each entry.
				foreach (AttachmentBase attachment in request.Actions)
				{
					if (attachment.GetType() == typeof(FileAttachment))
					{
						// The serializer is fetched again for every matching entry and stored in
						// the field, so the field holds only the one used most recently.
						this.fileAttachmentWriter = ContactPhotoAttachmentSerializer.GetCached("FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.fileAttachmentWriter.WriteXml(writer, (FileAttachment)attachment);
					}
					if (attachment.GetType() == typeof(ItemAttachment))
					{
						this.itemAttachmentWriter = ItemAttachmentSerializer.GetCached("ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemAttachmentWriter.WriteXml(writer, (ItemAttachment)attachment);
					}
				}
				// A null Actions list writes no Attachments element, while an empty list writes an
				// empty one.
				writer.WriteEndElement();
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
