/*
 * Writes a response element whose body is the common response-message content followed by an
 * AudioData child holding response.Data encoded as base64. Instances come from GetOrCreate, which
 * reuses a registered instance for a given namespace and element name. When ElementName is null,
 * no wrapper is written and the children go straight into the caller's open element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.SpeechConvertToSsmlResponseMessage">
	// 		<element name="m:AudioData">
	//			<ref name="type.base64Binary"/>
	//		</element>                                        
	// 	</define>                        
	//-----------------------------------------------------------------------------
	internal class AudioDataSerializer : ElementWriter<BinaryPayloadResponse>
	{
		/// <summary>
		/// Fetched once in the constructor with a null element name and the same namespace, then
		/// reused by every WriteXml call on this instance.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public AudioDataSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static AudioDataSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// The lookup key joins the namespace and the element name with a slash. A null element
			// name concatenates as empty, so the key becomes the namespace plus a trailing slash.
			AudioDataSerializer genericClass = NamespacedObjectRegistry.FindObject<AudioDataSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new AudioDataSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, BinaryPayloadResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			// Written after the response-message content, so AudioData follows it in document
			// order. It always goes into the messages namespace, whatever XmlNamespace holds.
			ValueWriter.WriteBase64(xmlWriter, response.Data, "AudioData", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of AudioDataSerializer
} // End of namespace
