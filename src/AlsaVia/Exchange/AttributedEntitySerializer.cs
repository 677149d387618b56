/*
 * Writes a ConditionList: an optional wrapper, its Condition through an ExtendedPropertySerializer
 * under the name Value, then one Attribution element per string inside Attributions. Instances are
 * shared through the namespace registry, keyed by namespace and element name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedEntitySerializer: ElementWriter<ConditionList>
	{
		/// <summary>
		/// Set only when a Condition is present, and overwritten on each such write.
		/// </summary>
		private ExtendedPropertySerializer extendedPropertySerializer;
	
		public AttributedEntitySerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static AttributedEntitySerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// On a miss a new instance is built and registered, so later calls with the same
			// namespace and name can reuse it.
			AttributedEntitySerializer serializer = NamespacedObjectRegistry.FindObject<AttributedEntitySerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new AttributedEntitySerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, ConditionList list)
		{
			// With a null ElementName no wrapper is opened; the matching check at the end keeps
			// start and end paired.
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			if(list.Condition != null)
			{
				extendedPropertySerializer = ExtendedPropertySerializer.GetCached("Value", "http://schemas.microsoft.com/exchange/services/2006/types");
				extendedPropertySerializer.WriteXml(writer, list.Condition);
			}
	
			if(list.Values != null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				// Each string becomes its own Attribution element, in list order.
				foreach(string attribution in list.Values)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
	
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
