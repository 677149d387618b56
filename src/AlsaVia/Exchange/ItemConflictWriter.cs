/*
 * Serializes a GroupMemberAddRequest in three steps: it first calls an ItemResponseWriter2 with no
 * element name, which writes the response fields and an optional Items element; then it adds an
 * Attachments list; then it adds an optional ConflictResults element. Passing the request to that
 * writer requires a GroupMemberAddRequest to be usable as a GroupMemberRequest, which the call
 * itself enforces at compile time.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemConflictWriter : ElementWriter<GroupMemberAddRequest>
	{
		private ItemResponseWriter2 responseWriter;

		private ItemAttachmentSerializer itemAttachmentWriter;

		private ContactPhotoAttachmentSerializer fileAttachmentWriter;

		private ConflictResultsWriter conflictResultsWriter;

		public ItemConflictWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// This writer builds on ItemResponseWriter2 rather than using
			// ResponseMessageSerializer2 directly, so any Items element comes before Attachments
			// in the output.
			this.responseWriter = ItemResponseWriter2.GetOrCreate(null, xmlNamespace);
		}

		public static ItemConflictWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<ItemConflictWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new ItemConflictWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, GroupMemberAddRequest request)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			// This uses WriteXml rather than WriteContent, but because the writer was created with
			// a null element name it opens no wrapper, and its output lands inside this element.
			this.responseWriter.WriteXml(writer, request);
			if (request.Additions != null)
			{
				writer.WriteStartElement("m", "Attachments", "http://schemas.microsoft.com/exchange/services/2006/messages");
				// Entries are routed by exact runtime type, as in ItemAttachmentsWriter, but
				// ItemAttachment is checked first. Any other runtime type produces no output.
				foreach (AttachmentBase attachment in request.Additions)
				{
					if (attachment.GetType() == typeof(ItemAttachment))
					{
						this.itemAttachmentWriter = ItemAttachmentSerializer.GetCached("ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.itemAttachmentWriter.WriteXml(writer, (ItemAttachment)attachment);
					}
					if (attachment.GetType() == typeof(FileAttachment))
					{
						this.fileAttachmentWriter = ContactPhotoAttachmentSerializer.GetCached("FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.fileAttachmentWriter.WriteXml(writer, (FileAttachment)attachment);
					}
				}
				writer.WriteEndElement();
			}
			// When Options is not null, a ConflictResults element in the messages namespace is
			// written last.
			if (request.Options != null)
			{
				this.conflictResultsWriter = ConflictResultsWriter.GetOrCreate("ConflictResults", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.conflictResultsWriter.WriteXml(writer, request.Options);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
