using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads an AttachmentDataResponse. The "AppMarketplaceUrl" text is stored in ContentId, and
	/// other elements go to the shared response-message reader.
	/// </summary>
	internal class AppMarketplaceUrlReader : ElementReader<AttachmentDataResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public AppMarketplaceUrlReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, or creates and registers one.
		/// </summary>
		public static AppMarketplaceUrlReader GetOrCreate(string elementName)
		{
			AppMarketplaceUrlReader reader = ElementObjectRegistry.FindElement<AppMarketplaceUrlReader>(elementName);
			if (reader == null)
			{
				reader = new AppMarketplaceUrlReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, AttachmentDataResponse response)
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
		                case "AppMarketplaceUrl":
			                {
				                // For an empty element ContentId is left unchanged. Otherwise Read
				                // moves onto the text node, whose Value is the link text.
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.ContentId = value;
				                }
				                break;
			                }
		                default:
			                {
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
