using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a SearchMailboxResponse. It has no elements of its own; each element is passed to the
	/// shared response-message reader.
	/// </summary>
	internal class PassThroughElementReader : ElementReader<SearchMailboxResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public PassThroughElementReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Reuses the reader registered for this element name; otherwise creates and registers a
		/// new one.
		/// </summary>
		public static PassThroughElementReader GetOrCreate(string elementName)
		{
			PassThroughElementReader reader = ElementObjectRegistry.FindElement<PassThroughElementReader>(elementName);
			if (reader == null)
			{
				reader = new PassThroughElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, SearchMailboxResponse response)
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
				                // All elements fill only the general response fields of the
				                // response.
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
