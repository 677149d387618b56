using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a ConversationActionResponse. It has no elements of its own; every element goes to the
	/// shared response-message reader.
	/// </summary>
	internal class FallbackReader : ElementReader<ConversationActionResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public FallbackReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, or creates and registers one if
		/// missing.
		/// </summary>
		public static FallbackReader GetOrCreate(string elementName)
		{
			FallbackReader reader = ElementObjectRegistry.FindElement<FallbackReader>(elementName);
			if (reader == null)
			{
				reader = new FallbackReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ConversationActionResponse response)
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
				                // Every element fills only the general response data.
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
