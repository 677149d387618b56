/*
 * Writes a server time-zones response: the common response-message content and, when request.Batch
 * is set, a TimeZoneDefinitions child. The data runs from BatchRequest to BatchEntries to each
 * TimezoneDefinition, with TimeZoneDefinitionsSerializer handling the collection and its wrapper.
 * The response-message serializer is fetched once per instance, and the collection serializer on
 * each call that needs it.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<xs:complexType name="GetServerTimeZonesResponseMessageType">
	//		<xs:complexContent>
	//			<xs:extension base="m:ResponseMessageType">
	//				<xs:sequence>
	//					<xs:element ref="m:TimeZoneDefinitions" minOccurs="0" maxOccurs="1" />
	//				</xs:sequence>
	//			</xs:extension>
	//		</xs:complexContent>
	//	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class TimeZoneInfoSerializer : ElementWriter<BatchRequest>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Assigned inside WriteXml, and only when Batch is non-null.
		/// </summary>
		private TimeZoneDefinitionsSerializer timeZoneDefinitionsSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public TimeZoneInfoSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static TimeZoneInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			TimeZoneInfoSerializer genericClass = NamespacedObjectRegistry.FindObject<TimeZoneInfoSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new TimeZoneInfoSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, BatchRequest request)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, request);
			// A null Batch omits TimeZoneDefinitions altogether. A Batch with null or empty
			// Entries still writes an empty TimeZoneDefinitions element.
			if (request.Batch != null)
				{
				timeZoneDefinitionsSerializer = TimeZoneDefinitionsSerializer.GetOrCreate("TimeZoneDefinitions", "http://schemas.microsoft.com/exchange/services/2006/messages");
				timeZoneDefinitionsSerializer.WriteXml(xmlWriter, request.Batch);
				}
			// Closes the outer element only when it was opened above, keeping the start and end
			// writes paired.
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of TimeZoneInfoSerializer
} // End of namespace
