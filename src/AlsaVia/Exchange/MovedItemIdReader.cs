using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a MailboxSearchResponse. "MovedItemId" is parsed by the shared ItemIdReader into
	/// Mailbox, and other elements go to the shared response-message reader.
	/// </summary>
	internal class MovedItemIdReader : ElementReader<MailboxSearchResponse>
	{
		private ResponseMessageReader2 responseReader;
		private ItemIdReader itemIdReader;
		
		public MovedItemIdReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, creating and registering it if none
		/// exists.
		/// </summary>
		public static MovedItemIdReader GetOrCreate(string elementName)
		{
			MovedItemIdReader reader = ElementObjectRegistry.FindElement<MovedItemIdReader>(elementName);
			if (reader == null)
			{
				reader = new MovedItemIdReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, MailboxSearchResponse response)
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
		                case "MovedItemId":
			                {
				                // The item-id reader is fetched under the name "MovedItemId", so
				                // it matches that element.
				                itemIdReader = ItemIdReader.GetInstance("MovedItemId");
				                response.Mailbox = itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
				                SkipAttributesOfElement (xmlReader, "MovedItemId");
				                break;
			                }
		                default:
			                {
				                // Elements other than MovedItemId go to the general response
				                // fields.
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
