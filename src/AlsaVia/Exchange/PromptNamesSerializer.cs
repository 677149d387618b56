/*
 * Writes a speech-to-text response: the common response-message content, followed by a PromptNames
 * wrapper when response.Names is non-null. The wrapper holds one String child per name. It goes
 * into the messages namespace with an explicit m prefix, and the String children go into the types
 * namespace. Only the outer element depends on ElementName; the PromptNames wrapper is written
 * whenever Names exists.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.SpeechConvertToTextResponseMessage">
	// 		<element name="m:PromptNames" ns="m" minOccurs="0">
	//			<define name="type.ArrayOfStrings">
	//				<oneOrMore>
	//					<element name="t:String">
	//						<ref name="type.string"/>
	//					</element>
	//				</oneOrMore>
	//			</define>
	//		</element>                        
	// 	</define>                        
	//-----------------------------------------------------------------------------
	internal class PromptNamesSerializer : ElementWriter<MultiValueResponse>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public PromptNamesSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PromptNamesSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			PromptNamesSerializer genericClass = NamespacedObjectRegistry.FindObject<PromptNamesSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PromptNamesSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, MultiValueResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			// A null Names omits PromptNames entirely, but an empty Names collection still writes
			// an empty PromptNames element.
			if (response.Names != null)
				{
				xmlWriter.WriteStartElement("m", "PromptNames", "http://schemas.microsoft.com/exchange/services/2006/messages");
				// Names are written in enumeration order; for example, a collection of two names
				// yields two String children in that same order.
				foreach (string name in response.Names)
					ValueWriter.WriteString(xmlWriter, name, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				// Closes PromptNames before the outer element is closed below.
				xmlWriter.WriteEndElement();
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PromptNamesSerializer
} // End of namespace
