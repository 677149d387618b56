/*
 * Writes a collection element with one TimeZoneDefinition child per qualifying entry of
 * batchEntries.Entries, all in the types namespace. TimeZoneInfoSerializer reaches it under the
 * name TimeZoneDefinitions in the messages namespace. The per-entry writer is fetched from
 * TimeZoneDefinitionDetailsWriter.GetCached inside the loop.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<xs:complexType name="TimeZoneDefinitionCollectionType">
	//		<xs:sequence>
	//			<xs:element name="TimeZoneDefinition" type="t:TimeZoneDefinitionType" maxOccurs="unbounded" />
	//		</xs:sequence>
	//	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class TimeZoneDefinitionsSerializer : ElementWriter<BatchEntries>
	{
		/// <summary>
		/// Null until the first qualifying entry is written; it is reassigned on every pass of the
		/// loop.
		/// </summary>
		private TimeZoneDefinitionDetailsWriter timeZoneDefinitionWriter = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public TimeZoneDefinitionsSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TimeZoneDefinitionsSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			TimeZoneDefinitionsSerializer genericClass = NamespacedObjectRegistry.FindObject<TimeZoneDefinitionsSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new TimeZoneDefinitionsSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, BatchEntries batchEntries)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// Whether Entries is null or empty, only the wrapper is written, if ElementName gives
			// one.
			if (batchEntries.Entries != null)
				{     
				foreach (TimezoneDefinition definition in batchEntries.Entries)
					{
					// This is an exact type match. Entries whose runtime type is a subclass of
					// TimezoneDefinition are skipped rather than written.
					if  (definition.GetType() == typeof(TimezoneDefinition))
						{
						timeZoneDefinitionWriter = TimeZoneDefinitionDetailsWriter.GetCached("TimeZoneDefinition", "http://schemas.microsoft.com/exchange/services/2006/types");
						timeZoneDefinitionWriter.WriteXml(xmlWriter, definition);
						}
					}
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of TimeZoneDefinitionsSerializer
} // End of namespace
