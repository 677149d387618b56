/*
 * Writes one RangeEntry as a mailbox statistic: Name as MailboxId, Value as DisplayName, and then
 * Minimum and Maximum as the long children ItemCount and Size. SearchMailboxesResult emits one of
 * these for each entry of Ranges, inside MailboxStats.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxStat : ElementWriter<RangeEntry>
	{
		public MailboxStat(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// Returns the instance registered under namespace + "/" + elementName, constructing and
		/// registering one on a miss.
		/// </summary>
		public static MailboxStat GetOrCreate(string elementName, string xmlNamespace)
		{
			MailboxStat instance = NamespacedObjectRegistry.FindObject<MailboxStat>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MailboxStat(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, RangeEntry range)
		{
			// The wrapper is optional; with a null ElementName the four children go directly into
			// the caller's open element.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, range.Name, "MailboxId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, range.Value, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, range.Minimum, "ItemCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, range.Maximum, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
