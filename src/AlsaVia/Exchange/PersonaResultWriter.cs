/*
 * Writes an ItemIdResponse2 as an optional wrapper, the shared response fields and, when ItemId is
 * set, a single persona through PersonaElement.WriteContents.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PersonaResultWriter : ElementWriter<ItemIdResponse2>
	{
		private ResponseMessageSerializer2 responseWriter;

		private PersonaElement personaWriter;

		public PersonaResultWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PersonaResultWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<PersonaResultWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new PersonaResultWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, ItemIdResponse2 response)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, response);
			if (response.ItemId != null)
			{
				// Here the Persona writer is requested under the messages namespace, whereas
				// PersonaListWriter requests it under the types namespace.
				this.personaWriter = PersonaElement.GetOrCreate("Persona", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.personaWriter.WriteContents(writer, response.ItemId);
			}
			// With a null ElementName no end tag is written, which matches the skipped start tag.
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
