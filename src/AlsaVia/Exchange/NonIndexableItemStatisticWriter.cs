/*
 * Serializes an ExpandEntry as Mailbox, ItemCount and ErrorMessage children, wrapped in an
 * ElementName element unless that name is null. GetOrCreate caches writers per namespace and
 * element name. None of the three children has a presence flag, so each one is handed to
 * ValueWriter on every call.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes one statistic as Mailbox, ItemCount and ErrorMessage, in that order.
	/// </summary>
	internal class NonIndexableItemStatisticWriter : ElementWriter<ExpandEntry>
	{
		
		public NonIndexableItemStatisticWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static NonIndexableItemStatisticWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// The cache key is the namespace, a slash and the element name, so a null name gets
			// its own key ending in the slash.
			NonIndexableItemStatisticWriter instance = NamespacedObjectRegistry.FindObject<NonIndexableItemStatisticWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new NonIndexableItemStatisticWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ExpandEntry statistic)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // Name is written as Mailbox.
            ValueWriter.WriteNullableString(writer, statistic.Name, "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Size is written as ItemCount through WriteLong, a different value writer from the
            // WriteInt used for counts elsewhere.
            ValueWriter.WriteLong(writer, statistic.Size, "ItemCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Path is written as ErrorMessage.
            ValueWriter.WriteNullableString(writer, statistic.Path, "ErrorMessage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Paired with the opening check above so that start and end elements stay balanced.
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
