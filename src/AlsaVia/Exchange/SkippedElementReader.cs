using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads an ApplyRulesResponse. It has no own elements; every element is passed to the shared
	/// response-message reader.
	/// </summary>
	internal class SkippedElementReader : ElementReader<ApplyRulesResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public SkippedElementReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Looks up the registered reader for this element name, and creates and registers one if
		/// missing.
		/// </summary>
		public static SkippedElementReader GetOrCreate(string elementName)
		{
			SkippedElementReader reader = ElementObjectRegistry.FindElement<SkippedElementReader>(elementName);
			if (reader == null)
			{
				reader = new SkippedElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ApplyRulesResponse response)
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
				                // Every element here ends up in the general response fields.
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
