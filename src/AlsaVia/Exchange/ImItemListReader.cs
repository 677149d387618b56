using System;
using System.Xml;


namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a GetRulesSetResponse. "ImItemList" goes into RuleSet, and every other element goes to
	/// the shared response-message reader.
	/// </summary>
	internal class ImItemListReader : ElementReader<GetRulesSetResponse>
	{
		private ResponseMessageReader2 responseReader;
		private GroupsAndPersonasReader imItemListReader;
		
		public ImItemListReader (string elementName) : base(elementName)
		{
			// The shared reader takes a null name; it handles the general response fields common
			// to all response types.
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, or creates and registers a new one.
		/// </summary>
		public static ImItemListReader GetOrCreate(string elementName)
		{
			ImItemListReader reader = ElementObjectRegistry.FindElement<ImItemListReader>(elementName);
			if (reader == null)
			{
				reader = new ImItemListReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, GetRulesSetResponse response)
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
		                case "ImItemList":
			                {
				                imItemListReader = GroupsAndPersonasReader.GetOrCreate("ImItemList");
				                response.RuleSet = imItemListReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "ImItemList");
				                break;
			                }
		                default:
			                {
				                // Unknown element names go here, so general response data such as
				                // status is filled on the same object.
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
