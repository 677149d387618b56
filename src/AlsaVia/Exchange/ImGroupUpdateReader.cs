using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads an UpdateRuleResponse. "ImGroup" goes into Rule through the shared ImGroupReader, and
	/// everything else goes to the shared response-message reader.
	/// </summary>
	internal class ImGroupUpdateReader : ElementReader<UpdateRuleResponse>
	{
		private ResponseMessageReader2 responseReader;
		private ImGroupReader imGroupReader;
		
		public ImGroupUpdateReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered instance for this element name, creating and registering it if
		/// none exists.
		/// </summary>
		public static ImGroupUpdateReader GetOrCreate(string elementName)
		{
			ImGroupUpdateReader reader = ElementObjectRegistry.FindElement<ImGroupUpdateReader>(elementName);
			if (reader == null)
			{
				reader = new ImGroupUpdateReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, UpdateRuleResponse response)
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
				                // The nested reader only sees the ImGroup subtree; the outer
				                // reader is then moved past the element.
				                response.Rule = imGroupReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "ImGroup");
				                break;
			                }
		                default:
			                {
				                // Any element not handled above is passed to the shared reader for
				                // general response data.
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
