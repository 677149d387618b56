/*
 * Serializes an unindexed field path as an optional wrapper element. The wrapper contains the
 * shared path writer's output followed by a single FieldURI element built from the path's FieldUri
 * value. GetCached keeps one instance per namespace and element name.
 */
namespace AlsaVia.Exchange
{
	using System.Xml;

	internal class UnindexedFieldUriSerializer : ElementWriter<UnindexedFieldPropertyPath>
	{
		private PathWriter pathWriter;

		public UnindexedFieldUriSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.pathWriter = PathWriter.GetOrCreate(null, xmlNamespace);
		}

		public static UnindexedFieldUriSerializer GetCached(string elementName, string xmlNamespace)
		{
			UnindexedFieldUriSerializer serializer = NamespacedObjectRegistry.FindObject<UnindexedFieldUriSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new UnindexedFieldUriSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, UnindexedFieldPropertyPath path)
		{
			if (base.ElementName != null)
			{
				// The prefix is looked up in XmlNamespaceRegistry for the configured namespace,
				// while the element name and namespace come from the base ElementWriter.
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			this.pathWriter.WriteElement(writer, path);
			ValueWriter.WriteEnum(writer, path.FieldUri, "FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
