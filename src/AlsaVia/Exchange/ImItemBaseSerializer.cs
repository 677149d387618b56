/*
 * Writes a DeleteRuleResponse as an optional wrapper around the shared response content from
 * ResponseMessageSerializer2, adding no fields of its own.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImItemBaseSerializer: ElementWriter<DeleteRuleResponse>
	{
		/// <summary>
		/// Fetched in the constructor under a null element name, once per cached instance.
		/// </summary>
		private ResponseMessageSerializer2 responseSerializer;
	
		public ImItemBaseSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
	
		public static ImItemBaseSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ImItemBaseSerializer serializer = NamespacedObjectRegistry.FindObject<ImItemBaseSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ImItemBaseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, DeleteRuleResponse response)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Only the common response parts are written; the wrapper is closed straight after
			// them.
			responseSerializer.WriteContent(writer, response);
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
