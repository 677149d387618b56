/*
 * Fills an ExtendedItemData by handing every element or attribute node under the current element
 * to ItemDescriptorReader.ReadItemDescriptor, which writes into that object. ResponseReader2 uses
 * it as its fallback for children other than NewBodyContent. Instances are shared through the
 * element registry.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class OpenItemReader:ElementReader<ExtendedItemData>
	{
		private ItemDescriptorReader _idr_ItemDescriptorReader;

		public OpenItemReader(string xmlName):base(xmlName)
		{
			// ItemDescriptorReader is resolved once, with a null name, when the reader is built.
			_idr_ItemDescriptorReader = ItemDescriptorReader.GetOrCreate(null);
		}
		
		public static OpenItemReader GetInstance(string xmlName)
		{
			OpenItemReader _ret = ElementObjectRegistry.FindElement<OpenItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new OpenItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ExtendedItemData _ExtendedItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_idr_ItemDescriptorReader.ReadItemDescriptor(XmlReaderData,_ExtendedItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
