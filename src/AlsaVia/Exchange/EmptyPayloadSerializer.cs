/*
 * Writes a response element for a CloseResponse that holds just the common response-message
 * content, with no payload children. The outer element is written only when ElementName is
 * non-null. GetOrCreate hands back a registered instance when one exists for the namespace and
 * name.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.GetUserPhotoResponse">
	//	</define>                        
	//-----------------------------------------------------------------------------
	internal class EmptyPayloadSerializer : ElementWriter<CloseResponse>
	{
		/// <summary>
		/// Looked up once per instance in the constructor, using this serializer's namespace and a
		/// null element name.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public EmptyPayloadSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static EmptyPayloadSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// The registry key is the namespace, a slash and the element name, so two requests
			// that differ only in element name produce different keys.
			EmptyPayloadSerializer genericClass = NamespacedObjectRegistry.FindObject<EmptyPayloadSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new EmptyPayloadSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, CloseResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of EmptyPayloadSerializer
} // End of namespace
