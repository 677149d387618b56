/*
 * Writes one rule condition as an element holding the condition's property path, written through
 * the cached ExtendedFieldUriSerializer, and then its value, written either as a Values list or as
 * a single Value string. Both child serializers are taken from the namespace registry on each call
 * and stored in fields, so the fields only hold the most recently used instances.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ExtendedPropertySerializer : ElementWriter<RuleCondition>
	{
		private ExtendedFieldUriSerializer extendedFieldUriSerializer;

		private ValuesSerializer valuesSerializer;

		public ExtendedPropertySerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ExtendedPropertySerializer GetCached(string elementName, string xmlNamespace)
		{
			ExtendedPropertySerializer serializer = NamespacedObjectRegistry.FindObject<ExtendedPropertySerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new ExtendedPropertySerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, RuleCondition condition)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			if (condition.Property != null)
			{
				this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.extendedFieldUriSerializer.WriteXml(writer, condition.Property);
			}
			// Value is dispatched on its exact runtime type. A StringList becomes a Values element
			// and a string becomes one Value element. Any other type, including a subclass of
			// StringList, writes nothing.
			if (condition.Value != null)
			{
				if (condition.Value.GetType() == typeof(StringList))
				{
					this.valuesSerializer = ValuesSerializer.GetCached("Values", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.valuesSerializer.WriteXml(writer, (StringList) condition.Value);
				}
				if (condition.Value.GetType() == typeof(string))
				{
					ValueWriter.WriteString(writer, (string) condition.Value, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
