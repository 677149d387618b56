using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a set-folder-rules response: the shared status content, then the folder as a Persona
	/// element when the folder is present.
	/// </summary>
	internal class PersonaTaggedWriter : ElementWriter<SetFolderRulesResponse>	{
		private ResponseMessageSerializer2 responseSerializer;
		private PersonaElement personaElement;

		public PersonaTaggedWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PersonaTaggedWriter GetCached(string elementName, string xmlNamespace)
		{
			PersonaTaggedWriter writer = NamespacedObjectRegistry.FindObject<PersonaTaggedWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new PersonaTaggedWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, SetFolderRulesResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null folder leaves out Persona; the wrapper is still closed below, so the output
			// stays well formed.
			if (response.Folder != null)
			{
				this.personaElement = PersonaElement.GetOrCreate("Persona", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.personaElement.WriteContents(xmlWriter, response.Folder);
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
