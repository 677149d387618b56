/*
 * Writes a GetRulesSetResponse: an optional wrapper, the common response content from
 * ResponseMessageSerializer2, then response.RuleSet as an ImItemList element in the messages
 * namespace. Instances are shared through the registry, so the fields below persist between
 * writes.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImItemContainerSerializer: ElementWriter<GetRulesSetResponse>
	{
		private ResponseMessageSerializer2 responseSerializer;
		/// <summary>
		/// Fetched lazily inside WriteXml, and only when a RuleSet is present.
		/// </summary>
		private ImItemListWriter imItemListWriter;
	
		public ImItemContainerSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
	
		public static ImItemContainerSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ImItemContainerSerializer serializer = NamespacedObjectRegistry.FindObject<ImItemContainerSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ImItemContainerSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, GetRulesSetResponse response)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Response content is written first, so ImItemList always follows it.
			responseSerializer.WriteContent(writer, response);
			// A null RuleSet leaves out ImItemList and writes only the response parts.
			if(response.RuleSet != null)
			{
				imItemListWriter = ImItemListWriter.GetOrCreate("ImItemList", "http://schemas.microsoft.com/exchange/services/2006/messages");
				imItemListWriter.WriteXml(writer, response.RuleSet);
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
