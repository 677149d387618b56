/*
 * Writes a string list as an optional wrapper element containing one Value element per item, in
 * the order the Items collection enumerates them. ExtendedPropertySerializer uses it for condition
 * values that are StringList instances.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ValuesSerializer : ElementWriter<StringList>
	{
		public ValuesSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ValuesSerializer GetCached(string elementName, string xmlNamespace)
		{
			ValuesSerializer serializer = NamespacedObjectRegistry.FindObject<ValuesSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new ValuesSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, StringList list)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			// A null Items collection leaves the wrapper empty. With two items "a" and "b", the
			// output is two Value children, "a" then "b".
			if (list.Items != null)
			{
				foreach (string text in list.Items)
				{
					if (text.GetType() == typeof(string))
					{
						ValueWriter.WriteString(writer, text, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
					}
				}
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
