/*
 * Writes a FolderPermission: an optional wrapper, its Principal through BodyTypeValueSerializer as
 * a Value element, then its Rights as Attribution elements under Attributions. Instances come from
 * the namespace registry and are reused across writes.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PersonaBodyValueSerializer: ElementWriter<FolderPermission>
	{
		/// <summary>
		/// Fetched during each write that has a Principal; otherwise it keeps the previous
		/// instance.
		/// </summary>
		private BodyTypeValueSerializer bodyTypeValueSerializer;
	
		public PersonaBodyValueSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static PersonaBodyValueSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			PersonaBodyValueSerializer serializer = NamespacedObjectRegistry.FindObject<PersonaBodyValueSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new PersonaBodyValueSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, FolderPermission permission)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// A null Principal skips the Value element entirely, and no BodyType is written.
			if(permission.Principal != null)
			{
				bodyTypeValueSerializer = BodyTypeValueSerializer.GetOrCreate("Value", "http://schemas.microsoft.com/exchange/services/2006/types");
				bodyTypeValueSerializer.WriteXml(writer, permission.Principal);
			}
	
			// Rights are written under the Attributions and Attribution names; a null list writes
			// nothing, and an empty one writes an empty Attributions element.
			if(permission.Rights != null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach(string attribution in permission.Rights)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
	
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
