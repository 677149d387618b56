/*
 * Writes a CreateRuleResponse: an optional wrapper, the common response content from
 * ResponseMessageSerializer2, then response.Rule as an ImGroup element in the messages namespace.
 * The response serializer is fixed at construction; the ImGroupWriter is fetched only when a Rule
 * exists.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImGroupContainerSerializer: ElementWriter<CreateRuleResponse>
	{
		/// <summary>
		/// Obtained under a null element name and reused for every write by this instance.
		/// </summary>
		private ResponseMessageSerializer2 responseSerializer;
		private ImGroupWriter imGroupWriter;
	
		public ImGroupContainerSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
	
		public static ImGroupContainerSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ImGroupContainerSerializer serializer = NamespacedObjectRegistry.FindObject<ImGroupContainerSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ImGroupContainerSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, CreateRuleResponse response)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// The shared response parts are written before ImGroup, so they lead the element.
			responseSerializer.WriteContent(writer, response);
			if(response.Rule != null)
			{
				// ImGroup is named in the messages namespace, while most children in these files
				// use the types namespace.
				imGroupWriter = ImGroupWriter.GetOrCreate("ImGroup", "http://schemas.microsoft.com/exchange/services/2006/messages");
				imGroupWriter.WriteXml(writer, response.Rule);
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
