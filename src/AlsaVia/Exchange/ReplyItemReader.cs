/*
 * Fills an ItemBase2 by handing every element or attribute node under the current element to
 * ItemDescriptorReader.ReadItemDescriptor. ForwardReader uses it for all children other than
 * NewBodyContent, so the readers built on ForwardReader reach ItemDescriptorReader through it.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ReplyItemReader:ElementReader<ItemBase2>
	{
		private ItemDescriptorReader _idr_ItemDescriptorReader;

		public ReplyItemReader(string xmlName):base(xmlName)
		{
			// Resolved once, with a null name, at construction.
			_idr_ItemDescriptorReader = ItemDescriptorReader.GetOrCreate(null);
		}
		
		public static ReplyItemReader GetInstance(string xmlName)
		{
			ReplyItemReader _ret = ElementObjectRegistry.FindElement<ReplyItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ReplyItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ItemBase2 _ItemBaseData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_idr_ItemDescriptorReader.ReadItemDescriptor(XmlReaderData,_ItemBaseData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
