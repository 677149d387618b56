/*
 * Writes the fields that attachments share from an AttachmentBase, in a fixed order: the
 * occurrence reference, then four strings, then three flagged values. The file and item attachment
 * serializers fetch it with a null service name and call it to put these fields inside their own
 * elements. GetCached shares instances, keyed by namespace and service name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// AttachmentSerializer XmlSerializable element.
	/// </summary>
	internal class AttachmentSerializer : ElementWriter<AttachmentBase> {
	    /// <summary>
	    /// Holds the reference writer fetched most recently in WriteXml. It is reassigned on each
	    /// write that has an Occurrence, on a cached instance that every caller shares.
	    /// </summary>
	    private RootItemReferenceWriter attachmentIdWriter;

	    /// <summary>AttachmentSerializer Constructor.</summary>
	    public AttachmentSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    public static AttachmentSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<AttachmentSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new AttachmentSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, AttachmentBase attachment) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // When Occurrence is null, no AttachmentId element is written. Otherwise the writer
	        // named AttachmentId writes the Occurrence first.
	        if (attachment.Occurrence != null) {
	            attachmentIdWriter = RootItemReferenceWriter.GetOrCreate("AttachmentId", "http://schemas.microsoft.com/exchange/services/2006/types");
	            attachmentIdWriter.WriteXml(writer, attachment.Occurrence);
	        }
	        // Each string property goes out under the element name given in its call. For example,
	        // the AttachmentId property is written as Name, and the Name property as ContentType.
	        // WriteNullableString decides what a null value produces.
	        ValueWriter.WriteNullableString(writer, attachment.AttachmentId, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        ValueWriter.WriteNullableString(writer, attachment.Name, "ContentType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        ValueWriter.WriteNullableString(writer, attachment.ContentType, "ContentId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        ValueWriter.WriteNullableString(writer, attachment.ContentId, "ContentLocation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        // Size is written only when IsInline is true, LastModified only when IsContactPhoto is
	        // true, and IsDownloadable only when IsHidden is true. The three checks are
	        // independent of one another.
	        if (attachment.IsInline) {
	            ValueWriter.WriteInt(writer, attachment.Size, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (attachment.IsContactPhoto) {
	            ValueWriter.WriteDateTime(writer, attachment.LastModified, "LastModifiedTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (attachment.IsHidden) {
	            ValueWriter.WriteBoolean(writer, attachment.IsDownloadable, "IsInline", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
