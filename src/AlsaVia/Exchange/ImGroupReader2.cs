using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a CreateRuleResponse. "ImGroup" is parsed into Rule, and all other elements go to the
	/// shared response-message reader.
	/// </summary>
	internal class ImGroupReader2 : ElementReader<CreateRuleResponse>
	{
		private ResponseMessageReader2 responseReader;
		private ImGroupReader imGroupReader;
		
		public ImGroupReader2 (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Reuses the reader already registered under this element name; otherwise creates and
		/// registers one.
		/// </summary>
		public static ImGroupReader2 GetOrCreate(string elementName)
		{
			ImGroupReader2 reader = ElementObjectRegistry.FindElement<ImGroupReader2>(elementName);
			if (reader == null)
			{
				reader = new ImGroupReader2(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, CreateRuleResponse response)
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
		                case "ImGroup":
			                {
				                imGroupReader = ImGroupReader.GetOrCreate("ImGroup");
				                // ReadSubtree limits the nested reader to the ImGroup element, so
				                // it cannot consume sibling elements.
				                response.Rule = imGroupReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "ImGroup");
				                break;
			                }
		                default:
			                {
				                // Elements other than ImGroup fill the common response fields.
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
