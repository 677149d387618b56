using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads an ExportItemsResponse. It has no elements of its own; all elements go to the shared
	/// response-message reader.
	/// </summary>
	internal class EmptyElementReader : ElementReader<ExportItemsResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public EmptyElementReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, creating and registering it on
		/// first use.
		/// </summary>
		public static EmptyElementReader GetOrCreate(string elementName)
		{
			EmptyElementReader reader = ElementObjectRegistry.FindElement<EmptyElementReader>(elementName);
			if (reader == null)
			{
				reader = new EmptyElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ExportItemsResponse response)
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
		                default:
			                {
				                // Every element, whatever its name, is handled as general response
				                // data.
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
