/*
 * Writes one SourceInfo as keyword statistics: Name becomes Keyword, Count becomes ItemHits
 * through WriteInt, and Size becomes Size through WriteLong. SearchMailboxesResult calls it for
 * each entry of its Sources list, inside a KeywordStats wrapper.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class KeywordStat : ElementWriter<SourceInfo>
	{
		public KeywordStat(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// Returns the instance found under namespace + "/" + elementName. When FindObject returns
		/// null, it constructs and registers a new one.
		/// </summary>
		public static KeywordStat GetOrCreate(string elementName, string xmlNamespace)
		{
			KeywordStat instance = NamespacedObjectRegistry.FindObject<KeywordStat>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new KeywordStat(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SourceInfo stat)
		{
			// The wrapper is optional; with a null ElementName the three children are written into
			// the caller's open element.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, stat.Name, "Keyword", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteInt(writer, stat.Count, "ItemHits", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, stat.Size, "Size", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
