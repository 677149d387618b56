/*
 * Writes a rule condition list as an optional wrapper element holding one ExtendedProperty element
 * per qualifying condition. Each of those elements is produced by the cached
 * ExtendedPropertySerializer for the Exchange types namespace.
 */
namespace AlsaVia.Exchange
{
	using System.Xml;

	internal class ExtendedPropertiesSerializer : ElementWriter<RuleConditionList>
	{
		private ExtendedPropertySerializer extendedPropertySerializer;

		public ExtendedPropertiesSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ExtendedPropertiesSerializer GetCached(string elementName, string xmlNamespace)
		{
			ExtendedPropertiesSerializer serializer = NamespacedObjectRegistry.FindObject<ExtendedPropertiesSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null)
			{
				serializer = new ExtendedPropertiesSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, RuleConditionList list)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			// A null Conditions collection yields only the wrapper element, or nothing at all when
			// the element name is also null.
			if (list.Conditions != null)
			{
				foreach (RuleCondition condition in list.Conditions)
				{
					// This is an exact type comparison, so instances of classes derived from
					// RuleCondition fail the test and are left out of the output.
					if (condition.GetType() == typeof(RuleCondition))
					{
						this.extendedPropertySerializer = ExtendedPropertySerializer.GetCached("ExtendedProperty", "http://schemas.microsoft.com/exchange/services/2006/types");
						this.extendedPropertySerializer.WriteXml(writer, condition);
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
