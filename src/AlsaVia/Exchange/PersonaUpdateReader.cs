using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a SetFolderRulesResponse. "Persona" is parsed into Folder, and every other element
	/// goes to the shared response-message reader.
	/// </summary>
	internal class PersonaUpdateReader : ElementReader<SetFolderRulesResponse>
	{
		private ResponseMessageReader2 responseReader;
		private PersonaReader personaReader;
		
		public PersonaUpdateReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Gives back the registered reader for this element name, creating and registering it if
		/// absent.
		/// </summary>
		public static PersonaUpdateReader GetOrCreate(string elementName)
		{
			PersonaUpdateReader reader = ElementObjectRegistry.FindElement<PersonaUpdateReader>(elementName);
			if (reader == null)
			{
				reader = new PersonaUpdateReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, SetFolderRulesResponse response)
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
				                personaReader = PersonaReader.Create("Persona");
				                // The nested reader gets only the Persona subtree; the outer
				                // reader is then moved past the element.
				                response.Folder = personaReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "Persona");
				                break;
			                }
		                default:
			                {
				                // Any other element is passed to the shared reader for general
				                // response data.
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
