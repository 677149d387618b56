/*
 * Serializes an extended property path into a sequence of child elements in the Exchange types
 * namespace, optionally wrapped in an element of its own. The write order is fixed: the shared
 * path writer's output, a property set id only for named paths, three string fields, an integer id
 * only for array paths, and finally the property type. Cached instances come from the namespace
 * registry.
 */
namespace AlsaVia.Exchange
{
	using System.Xml;

	internal class ExtendedFieldUriSerializer : ElementWriter<ExtendedPropertyPath>
	{
		private PathWriter pathWriter;

		public ExtendedFieldUriSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// The path writer is fetched once per serializer, with a null element name, and is
			// reused on every WriteXml call.
			this.pathWriter = PathWriter.GetOrCreate(null, xmlNamespace);
		}

		public static ExtendedFieldUriSerializer GetCached(string elementName, string xmlNamespace)
		{
			ExtendedFieldUriSerializer serializer = NamespacedObjectRegistry.FindObject<ExtendedFieldUriSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new ExtendedFieldUriSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, ExtendedPropertyPath path)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			this.pathWriter.WriteElement(writer, path);
			if (path.IsNamed)
			{
				ValueWriter.WriteEnum(writer, path.PropertySet, "DistinguishedPropertySetId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			ValueWriter.WriteString(writer, path.PropertyName, "PropertySetId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(writer, path.PropertyTag, "PropertyTag", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(writer, path.PropertyId, "PropertyName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// The integer id element is written only when IsArray is true; otherwise the output
			// goes from the string fields straight to PropertyType.
			if (path.IsArray)
			{
				ValueWriter.WriteInt(writer, path.PropertyIdValue, "PropertyId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			ValueWriter.WriteEnum(writer, path.PropertyType, "PropertyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
