/*
 * Writes a RangeList as two optional string lists inside an optional wrapper: Starts as Value
 * elements under Values, then Ends as Attribution elements under Attributions.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class StringListSerializer: ElementWriter<RangeList>
	{
		public StringListSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static StringListSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// Instances are keyed by namespace and element name and reused across writes.
			StringListSerializer serializer = NamespacedObjectRegistry.FindObject<StringListSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new StringListSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, RangeList list)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// A null Starts skips Values; an empty list still writes an empty Values element.
			if(list.Starts != null)
			{
				writer.WriteStartElement("t", "Values", "http://schemas.microsoft.com/exchange/services/2006/types");
				// Each string becomes one Value element, in list order.
				foreach(string value in list.Starts)
					ValueWriter.WriteString(writer, value, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
				writer.WriteEndElement();
			}
	
			// Ends is handled after Starts, so Values always comes before Attributions when both
			// are present.
			if(list.Ends != null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach(string attribution in list.Ends)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
