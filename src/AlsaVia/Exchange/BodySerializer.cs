/*
 * Writes a TextContent as a body element. BodyType comes first and, when IsEmpty is true,
 * IsTruncated follows; both use WriteOptions.NameOnly. Content then goes in as the element's text.
 * GetCached supplies shared instances keyed by namespace and service name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// BodySerializer XmlSerializable element.
	/// </summary>
	internal class BodySerializer : ElementWriter<TextContent> {

	    /// <summary>BodySerializer Constructor.</summary>
	    public BodySerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    public static BodySerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<BodySerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new BodySerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, TextContent body) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        ValueWriter.WriteEnum(writer, body.BodyType, "BodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
	        // IsTruncated is written only when IsEmpty is true and is otherwise left out.
	        if (body.IsEmpty) {
	            ValueWriter.WriteBoolean(writer, body.IsTruncated, "IsTruncated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
	        }
	        // Content is written last, through WriteString, as the element's own text.
	        ValueWriter.WriteString(writer, body.Content);
	        // When ElementName is null there is no wrapper of this class's own, so Content lands
	        // as text inside whatever element the caller has open.
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
