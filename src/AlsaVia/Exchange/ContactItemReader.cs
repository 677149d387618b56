/*
 * Fills a ContactItem from XML by passing each element or attribute node inside the current
 * element to an ItemDescriptorReader, which writes into the same ContactItem. GetInstance returns
 * the registry's reader for a name, creating and registering one on the first request.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ContactItemReader:ElementReader<ContactItem>
	{
		private ItemDescriptorReader _idr_ItemDescriptorReader;

		public ContactItemReader(string xmlName):base(xmlName)
		{
			_idr_ItemDescriptorReader = ItemDescriptorReader.GetOrCreate(null);
		}
		
		public static ContactItemReader GetInstance(string xmlName)
		{
			ContactItemReader _ret = ElementObjectRegistry.FindElement<ContactItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ContactItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ContactItem _ContactItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			// A do-while, so the first node is examined before CanReadElement is ever checked.
			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_idr_ItemDescriptorReader.ReadItemDescriptor(XmlReaderData,_ContactItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
