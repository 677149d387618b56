using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a DeleteRuleResponse. It has no elements of its own, so every element goes to the
	/// shared response-message reader.
	/// </summary>
	internal class IgnoredElementReader : ElementReader<DeleteRuleResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public IgnoredElementReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the one registered reader for this element name, creating it on first call.
		/// </summary>
		public static IgnoredElementReader GetOrCreate(string elementName)
		{
			IgnoredElementReader reader = ElementObjectRegistry.FindElement<IgnoredElementReader>(elementName);
			if (reader == null)
			{
				reader = new IgnoredElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, DeleteRuleResponse response)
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
				                // Every element, whatever its name, fills only the general
				                // response fields.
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
