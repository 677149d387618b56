/*
 * Writes a response element that contains only the common response-message content and no further
 * children. GetOrCreate reuses a registered instance for a given namespace and element name. The
 * wrapper element appears only when ElementName is non-null.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetRoomsResponseMessage">
	// 	</define>                        
	//-----------------------------------------------------------------------------
	internal class BareElementSerializer : ElementWriter<FlushResponse>
	{
		/// <summary>
		/// Obtained once in the constructor, using this serializer's namespace and a null element
		/// name.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public BareElementSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static BareElementSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// On a miss, the new instance is constructed and registered. Repeated calls with the
			// same key can then return the registered instance instead of constructing another.
			BareElementSerializer genericClass = NamespacedObjectRegistry.FindObject<BareElementSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new BareElementSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, FlushResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of BareElementSerializer
} // End of namespace
