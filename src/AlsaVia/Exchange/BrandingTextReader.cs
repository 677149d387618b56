using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a CalendarSyncResponse from branding elements. Each text element goes into one string
	/// field, and the rest go to the shared response-message reader.
	/// </summary>
	internal class BrandingTextReader : ElementReader<CalendarSyncResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public BrandingTextReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, creating and registering it if
		/// absent.
		/// </summary>
		public static BrandingTextReader GetOrCreate(string elementName)
		{
			BrandingTextReader reader = ElementObjectRegistry.FindElement<BrandingTextReader>(elementName);
			if (reader == null)
			{
				reader = new BrandingTextReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, CalendarSyncResponse response)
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
		                // The ImageBase64 text is stored as the raw string in SyncState; it is not
		                // decoded here.
		                case "ImageBase64":
			                {
				                // An empty element leaves the field unchanged; this rule applies
				                // to each text element below.
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.SyncState = value;
				                }
				                break;
			                }
		                // The EmailText text goes into Timestamp as it stands, with no date
		                // parsing.
		                case "EmailText":
			                {
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.Timestamp = value;
				                }
				                break;
			                }
		                // The PortalText text is stored in Cursor.
		                case "PortalText":
			                {
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.Cursor = value;
				                }
				                break;
			                }
		                // The DisclaimerText text is stored in Token.
		                case "DisclaimerText":
			                {
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.Token = value;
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
