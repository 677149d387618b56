/*
 * Writes a FileAttachment in three steps. First the shared attachment fields go out through
 * AttachmentSerializer, then IsContactPhoto when IsReference is true, then Content as bytes. The
 * inner serializer is fetched once in the constructor and kept for every later write.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ContactPhotoAttachmentSerializer XmlSerializable element.
	/// </summary>
	internal class ContactPhotoAttachmentSerializer : ElementWriter<FileAttachment> {
	    private AttachmentSerializer attachmentSerializer;

	    /// <summary>ContactPhotoAttachmentSerializer Constructor.</summary>
	    public ContactPhotoAttachmentSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	        // Fetched with a null service name under this serializer's namespace, so it is cached
	        // under the key namespaceUri + "/". ItemAttachmentSerializer fetches it the same way,
	        // so both share that instance.
	        attachmentSerializer = AttachmentSerializer.GetCached(null, namespaceUri);
	    }

	    public static ContactPhotoAttachmentSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<ContactPhotoAttachmentSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ContactPhotoAttachmentSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, FileAttachment attachment) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // The shared fields come first, inside this element's wrapper when ElementName is set,
	        // before the file-specific fields.
	        attachmentSerializer.WriteXml(writer, attachment);
	        // IsContentIncluded goes out as IsContactPhoto only when IsReference is true. Content
	        // below is written either way.
	        if (attachment.IsReference) {
	            ValueWriter.WriteBoolean(writer, attachment.IsContentIncluded, "IsContactPhoto", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        // Content is written through WriteBytes, a different value path from the string fields.
	        ValueWriter.WriteBytes(writer, attachment.Content, "Content", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
