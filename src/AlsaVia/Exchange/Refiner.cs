/*
 * Writes one StatisticEntry as a refiner, with four types-namespace children.
 * SearchMailboxesResult calls it for each entry of Statistics, inside a Refiners wrapper.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class Refiner : ElementWriter<StatisticEntry>
	{
		public Refiner(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// The registry key is namespace + "/" + elementName. A miss constructs a new instance,
		/// registers it and returns it.
		/// </summary>
		public static Refiner GetOrCreate(string elementName, string xmlNamespace)
		{
			Refiner instance = NamespacedObjectRegistry.FindObject<Refiner>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new Refiner(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, StatisticEntry statistic)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, statistic.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Property and element names do not match one to one: Type goes out as Value, and the
			// Value property goes out as Token below. Count is written as a long in between.
			ValueWriter.WriteString(writer, statistic.Type, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteLong(writer, statistic.Count, "Count", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, statistic.Value, "Token", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
