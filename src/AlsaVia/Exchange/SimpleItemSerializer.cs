/*
 * Writes a response element for a PingResponse that holds the common response-message content and
 * nothing else. GetOrCreate reuses a registered instance for the namespace and element name. A
 * null ElementName drops the wrapper, so the content goes into the caller's open element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetUserAvailabilityResponse">
	//	</define>                        
	//-----------------------------------------------------------------------------
	internal class SimpleItemSerializer : ElementWriter<PingResponse>
	{
		/// <summary>
		/// Obtained once in the constructor from the same namespace with a null element name, then
		/// used by every WriteXml call.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public SimpleItemSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SimpleItemSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			SimpleItemSerializer genericClass = NamespacedObjectRegistry.FindObject<SimpleItemSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new SimpleItemSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, PingResponse response)
			{
			// The start and end element writes are guarded by the same ElementName test, which
			// keeps the XmlWriter's open elements balanced.
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of SimpleItemSerializer
} // End of namespace
