/*
 * Fills a SuppressReadReceiptData by sending every element or attribute node under the current
 * element to the shared ContactItemReader, which writes into that same object. The reader itself
 * is fetched from the element registry by name and registered there on first use.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ContactListReader:ElementReader<SuppressReadReceiptData>
	{
		private ContactItemReader _cir_ContactItemReader;

		public ContactListReader(string xmlName):base(xmlName)
		{
			// Taken once at construction, so every call to ReadContent reuses this child reader.
			_cir_ContactItemReader = ContactItemReader.GetInstance(null);
		}
		
		public static ContactListReader GetInstance(string xmlName)
		{
			ContactListReader _ret = ElementObjectRegistry.FindElement<ContactListReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ContactListReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, SuppressReadReceiptData _SuppressReadReceiptData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_cir_ContactItemReader.ReadContent(XmlReaderData,_SuppressReadReceiptData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
