/*
 * Writes a GroupList: an optional wrapper, then list.Owner as a Value element through a
 * MailboxSerializer, then list.Values as Attribution children of one Attributions element. The
 * child serializer is fetched from the registry during the write, not in the constructor.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedMailboxSerializer: ElementWriter<GroupList>
	{
		/// <summary>
		/// Holds the last MailboxSerializer fetched; it stays null until a list with an Owner is
		/// written.
		/// </summary>
		private MailboxSerializer mailboxSerializer;
	
		public AttributedMailboxSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		/// <summary>
		/// Returns the instance found for this namespace and name, or creates and registers one on
		/// first request.
		/// </summary>
		public static AttributedMailboxSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			AttributedMailboxSerializer serializer = NamespacedObjectRegistry.FindObject<AttributedMailboxSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new AttributedMailboxSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, GroupList list)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			if(list.Owner!=null)
			{
				mailboxSerializer = MailboxSerializer.GetOrCreate("Value", "http://schemas.microsoft.com/exchange/services/2006/types");
				mailboxSerializer.WriteXml(writer, list.Owner);
			}
	
			// Attributions uses the fixed prefix "t", not a prefix looked up for this serializer's
			// namespace.
			if(list.Values != null)
			{
				writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach(string attribution in list.Values)
					ValueWriter.WriteString(writer, attribution, "Attribution", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
	
				writer.WriteEndElement();
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
