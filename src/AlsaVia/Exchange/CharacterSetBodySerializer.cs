/*
 * Writes an ItemIdentifier as an element in the same shape as BodySerializer. Id goes out under
 * CharacterSet with WriteOptions.NameOnly, and ChangeKey becomes the element's text.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// CharacterSetBodySerializer XmlSerializable element.
	/// </summary>
	internal class CharacterSetBodySerializer : ElementWriter<ItemIdentifier> {

	    /// <summary>CharacterSetBodySerializer Constructor.</summary>
	    public CharacterSetBodySerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    /// <summary>
	    /// Returns one instance per namespace and service-name pair, found or created and
	    /// registered through NamespacedObjectRegistry.
	    /// </summary>
	    public static CharacterSetBodySerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<CharacterSetBodySerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new CharacterSetBodySerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, ItemIdentifier body) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // Id is written before ChangeKey. With ElementName null, both values go into the
	        // caller's open element instead of a wrapper.
	        ValueWriter.WriteNullableString(writer, body.Id, "CharacterSet", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
	        // ChangeKey goes out through WriteString with no element name, as direct content of the
	        // current element.
	        ValueWriter.WriteString(writer, body.ChangeKey);
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
