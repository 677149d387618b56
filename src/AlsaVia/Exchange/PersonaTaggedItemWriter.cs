using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a get-folder-rules response: the shared status content, then the folder as a Persona
	/// element when the folder is present.
	/// </summary>
	internal class PersonaTaggedItemWriter : ElementWriter<GetFolderRulesResponse>	{
		private ResponseMessageSerializer2 responseSerializer;
		private PersonaElement personaElement;

		public PersonaTaggedItemWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PersonaTaggedItemWriter GetCached(string elementName, string xmlNamespace)
		{
			PersonaTaggedItemWriter writer = NamespacedObjectRegistry.FindObject<PersonaTaggedItemWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new PersonaTaggedItemWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		/// <summary>
		/// The status content is always written before Persona, so the element order in the output
		/// is fixed by the order of these calls.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, GetFolderRulesResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null folder leaves out the Persona element entirely rather than writing an empty
			// one.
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
