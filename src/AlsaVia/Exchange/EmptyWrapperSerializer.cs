/*
 * Writes an empty element for a mailbox without reading the mailbox at all, and reuses instances
 * looked up by namespace and element name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes nothing but an empty wrapper element. With a null ElementName it writes nothing at
	/// all.
	/// </summary>
	internal class EmptyWrapperSerializer: ElementWriter<MailboxBase>
	{
		public EmptyWrapperSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static EmptyWrapperSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// A null element name joins as an empty string, so the key ends in a bare slash.
			EmptyWrapperSerializer serializer = NamespacedObjectRegistry.FindObject<EmptyWrapperSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new EmptyWrapperSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, MailboxBase mailbox)
		{
			// Both writes test the same condition, so the start and end elements always stay
			// paired.
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
