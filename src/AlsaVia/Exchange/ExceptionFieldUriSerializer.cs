/*
 * Serializes an exception property path. It writes an optional wrapper element in the configured
 * namespace, then the shared path writer's output, then one FieldURI element from the path's
 * property URI. GetCached hands out one instance per namespace and element name pair.
 */
namespace AlsaVia.Exchange
{
	using System.Xml;

	internal class ExceptionFieldUriSerializer : ElementWriter<ExceptionPropertyPath>
	{
		private PathWriter pathWriter;

		public ExceptionFieldUriSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.pathWriter = PathWriter.GetOrCreate(null, xmlNamespace);
		}

		public static ExceptionFieldUriSerializer GetCached(string elementName, string xmlNamespace)
		{
			ExceptionFieldUriSerializer serializer = NamespacedObjectRegistry.FindObject<ExceptionFieldUriSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new ExceptionFieldUriSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, ExceptionPropertyPath path)
		{
			// A null element name skips the wrapper, so the path's elements go straight into
			// whatever element the caller has open.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			this.pathWriter.WriteElement(writer, path);
			ValueWriter.WriteEnum(writer, path.PropertyUri, "FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
