using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a GetFolderRulesResponse. "Persona" goes into Folder, and other elements go to the
	/// shared response-message reader.
	/// </summary>
	internal class PersonaReader2 : ElementReader<GetFolderRulesResponse>
	{
		private ResponseMessageReader2 responseReader;
		private PersonaReader personaReader;
		
		public PersonaReader2 (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, or creates and registers one.
		/// </summary>
		public static PersonaReader2 GetOrCreate(string elementName)
		{
			PersonaReader2 reader = ElementObjectRegistry.FindElement<PersonaReader2>(elementName);
			if (reader == null)
			{
				reader = new PersonaReader2(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, GetFolderRulesResponse response)
		{
		    if (ReadUntilElement(xmlReader))
            {
                AdvanceReader (xmlReader);	
            }

		    do
			{
				if( xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
	                switch (xmlReader.LocalName)
	                {
		                case "Persona":
			                {
				                // PersonaReader.Create is called for each Persona element rather
				                // than a registry lookup.
				                personaReader = PersonaReader.Create("Persona");
				                response.Folder = personaReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "Persona");
				                break;
			                }
		                default:
			                {
				                // Elements other than Persona fill the general response data on
				                // the same object.
				                responseReader.ReadContent(xmlReader, response);
				                break;
			                }
	                }
				}
				if (HasElementName)
                { 
                    AdvanceReader (xmlReader);
                }
			}
			while (CanReadElement (xmlReader));
		}        
	}
}
