using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads an ImportItemsResponse. It has no elements of its own, so all elements go to the
	/// shared response-message reader.
	/// </summary>
	internal class NoopElementReader : ElementReader<ImportItemsResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public NoopElementReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader under this element name, or creates and registers one.
		/// </summary>
		public static NoopElementReader GetOrCreate(string elementName)
		{
			NoopElementReader reader = ElementObjectRegistry.FindElement<NoopElementReader>(elementName);
			if (reader == null)
			{
				reader = new NoopElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ImportItemsResponse response)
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
				                // Only the general response fields are filled, from every element.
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
