/*
 * Writes an ItemAttachment: first the shared attachment fields through AttachmentSerializer, then
 * the attached item. The item is dispatched on its exact runtime type to the writer for that kind
 * of item. Each branch compares GetType() with a single type, so at most one branch runs, and an
 * item whose type is a subclass of those listed matches none and is left out. A null Item leaves
 * only the shared fields. The per-type writers are fetched on each write and stored in fields of
 * this cached instance.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ItemAttachmentSerializer XmlSerializable element.
	/// </summary>
	internal class ItemAttachmentSerializer : ElementWriter<ItemAttachment> {
	    private AttachmentSerializer attachmentSerializer;
	    /// <summary>
	    /// Each of these fields holds the writer fetched most recently for its item type. They
	    /// start null and are set only when an item of that type is written.
	    /// </summary>
	    private CalendarItemWriter2 meetingMessageWriter;
	    private CalendarEventWriter meetingCancellationWriter;
	    private CalendarItemWriter calendarItemWriter;
	    private ContactWriter contactWriter;
	    private ItemWriter itemWriter;
	    private CalendarProposalWriter meetingResponseWriter;
	    private CalendarItemWriter3 meetingRequestWriter;
	    private MessageWriter messageWriter;
	    private MessageItemWriter postItemWriter;
	    private TaskItemWriter taskWriter;

	    /// <summary>ItemAttachmentSerializer Constructor.</summary>
	    public ItemAttachmentSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	        // Uses the same cache key as ContactPhotoAttachmentSerializer, namespaceUri + "/", so
	        // both share one AttachmentSerializer instance.
	        attachmentSerializer = AttachmentSerializer.GetCached(null, namespaceUri);
	    }

	    public static ItemAttachmentSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<ItemAttachmentSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ItemAttachmentSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ItemAttachment attachment) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        attachmentSerializer.WriteXml(writer, attachment);
	        // When Item is null, the element holds only the shared attachment fields.
	        if (attachment.Item != null) {
	            // This is an exact type equality, not an is test, so an object whose type derives
	            // from ContactGroupItem does not match. A match is written under the
	            // MeetingMessage name.
	            if (attachment.Item.GetType() == typeof(ContactGroupItem)) {
	                meetingMessageWriter = CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
	                meetingMessageWriter.WriteContents(writer, (ContactGroupItem)attachment.Item);
	            }
	            // Each branch calls its writer through the method used here, which is
	            // WriteContents, WriteXml or WriteContent depending on the writer type.
	            if (attachment.Item.GetType() == typeof(DeferredItemState)) {
	                meetingCancellationWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
	                meetingCancellationWriter.WriteContents(writer, (DeferredItemState)attachment.Item);
	            }
	            // This branch builds its writer with Create on every write, as do the Item,
	            // MeetingRequest, Message, PostItem and Task branches. The remaining branches use
	            // GetOrCreate.
	            if (attachment.Item.GetType() == typeof(CalendarItem2)) {
	                calendarItemWriter = CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
	                calendarItemWriter.WriteXml(writer, (CalendarItem2)attachment.Item);
	            }
	            if (attachment.Item.GetType() == typeof(ContactItem2)) {
	                contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
	                contactWriter.WriteContents(writer, (ContactItem2)attachment.Item);
	            }
	            // Only an Item whose runtime type is exactly ItemBase reaches this branch. A
	            // derived type not listed in any branch writes no item element at all.
	            if (attachment.Item.GetType() == typeof(ItemBase)) {
	                itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
	                itemWriter.WriteXml(writer, attachment.Item);
	            }
	            if (attachment.Item.GetType() == typeof(ExpiringDeferredItemState)) {
	                meetingResponseWriter = CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types");
	                meetingResponseWriter.WriteContents(writer, (ExpiringDeferredItemState)attachment.Item);
	            }
	            if (attachment.Item.GetType() == typeof(CalendarEventRecord)) {
	                meetingRequestWriter = CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types");
	                meetingRequestWriter.WriteContent(writer, (CalendarEventRecord)attachment.Item);
	            }
	            // A CalendarItemBase is written through MessageWriter under the Message element
	            // name.
	            if (attachment.Item.GetType() == typeof(CalendarItemBase)) {
	                messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
	                messageWriter.WriteXml(writer, (CalendarItemBase)attachment.Item);
	            }
	            if (attachment.Item.GetType() == typeof(BinaryAttachmentRecord)) {
	                postItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
	                postItemWriter.WriteContent(writer, (BinaryAttachmentRecord)attachment.Item);
	            }
	            if (attachment.Item.GetType() == typeof(TaskRecord)) {
	                taskWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
	                taskWriter.WriteContent(writer, (TaskRecord)attachment.Item);
	            }
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
