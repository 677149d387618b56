/*
 * Serializes a dictionary property path as XML. It writes an optional wrapper element, then the
 * shared path writer's output, then a FieldURI element from the dictionary URI and a FieldIndex
 * element from the dictionary key, both in the Exchange types namespace. Instances are reused
 * through a registry keyed by namespace and element name.
 */
namespace AlsaVia.Exchange
{
	using System.Xml;

	internal class DictionaryFieldUriSerializer : ElementWriter<DictionaryPropertyPath>
	{
		private PathWriter pathWriter;

		public DictionaryFieldUriSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.pathWriter = PathWriter.GetOrCreate(null, xmlNamespace);
		}

		public static DictionaryFieldUriSerializer GetCached(string elementName, string xmlNamespace)
		{
			// Looks up the key "namespace/elementName" first, so repeated calls with the same pair
			// share one instance; for example ("t", "Path") yields key "t/Path".
			DictionaryFieldUriSerializer serializer = NamespacedObjectRegistry.FindObject<DictionaryFieldUriSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new DictionaryFieldUriSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DictionaryPropertyPath path)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			this.pathWriter.WriteElement(writer, path);
			ValueWriter.WriteEnum(writer, path.DictionaryUri, "FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(writer, path.DictionaryKey, "FieldIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
