/*
 * Writes a PermissionPrincipal as a Value element with its Name, followed by a BodyType element
 * with its BodyType enum, optionally inside a wrapper. PersonaBodyValueSerializer fetches it under
 * the name Value.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class BodyTypeValueSerializer: ElementWriter<PermissionPrincipal>
	{
		public BodyTypeValueSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static BodyTypeValueSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			BodyTypeValueSerializer serializer = NamespacedObjectRegistry.FindObject<BodyTypeValueSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new BodyTypeValueSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, PermissionPrincipal principal)
		{
			// A null ElementName writes the two children straight into whatever element is open.
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Both children are written with no checks, always in this order: Value, then
			// BodyType.
			ValueWriter.WriteString(writer, principal.Name, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteEnum(writer, principal.BodyType, "BodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
