/*
 * Writes a reference attachment as XML: an optional wrapping element, then the common attachment
 * children from a cached attachment writer that has no element name, then SourceUrl as
 * AttachLongPathName. GetCached looks up a writer by namespace and name in the registry and
 * creates and registers one if none is found.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ReferenceAttachmentSerializer XmlSerializable element.
	/// </summary>
	internal class ReferenceAttachmentSerializer : ElementWriter<ReferenceAttachment> {
	    private AttachmentSerializer attachmentSerializer;

	    /// <summary>ReferenceAttachmentSerializer Constructor.</summary>
	    public ReferenceAttachmentSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	        // Same cached null-name attachment writer as the other attachment serializers share.
	        attachmentSerializer = AttachmentSerializer.GetCached(null, namespaceUri);
	    }

	    public static ReferenceAttachmentSerializer GetCached(string serviceName, string namespaceUri) {
	        // The lookup key is namespace, slash, name; for example, namespace "urn:a" with name
	        // "Ref" gives "urn:a/Ref".
	        var serializer = NamespacedObjectRegistry.FindObject<ReferenceAttachmentSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ReferenceAttachmentSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ReferenceAttachment attachment) {
	        // A null ElementName opens no wrapper, so the children land in whatever element the
	        // caller has open.
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // Base children must precede AttachLongPathName, so this call has to stay first.
	        attachmentSerializer.WriteXml(writer, attachment);
	        // How a null SourceUrl is written is left to WriteNullableString.
	        ValueWriter.WriteNullableString(writer, attachment.SourceUrl, "AttachLongPathName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
