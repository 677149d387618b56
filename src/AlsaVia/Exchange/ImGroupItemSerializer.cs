/*
 * Writes an UpdateRuleResponse with the same layout as the create response: an optional wrapper,
 * the common response content from ResponseMessageSerializer2, then response.Rule as an ImGroup
 * element. Instances are shared per namespace and element name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImGroupItemSerializer: ElementWriter<UpdateRuleResponse>
	{
		private ResponseMessageSerializer2 responseSerializer;
		/// <summary>
		/// Holds the last ImGroupWriter fetched; it is refreshed only by writes that carry a Rule.
		/// </summary>
		private ImGroupWriter imGroupWriter;
	
		public ImGroupItemSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
	
		public static ImGroupItemSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ImGroupItemSerializer serializer = NamespacedObjectRegistry.FindObject<ImGroupItemSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ImGroupItemSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, UpdateRuleResponse response)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Response content always comes first; ImGroup is appended only when Rule is non-null.
			responseSerializer.WriteContent(writer, response);
			if(response.Rule != null)
			{
				imGroupWriter = ImGroupWriter.GetOrCreate("ImGroup", "http://schemas.microsoft.com/exchange/services/2006/messages");
				imGroupWriter.WriteXml(writer, response.Rule);
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
