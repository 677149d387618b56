/*
 * Fills a ResponseBase2 by sending each element or attribute node under the current element to
 * ItemDescriptorReader.ReadItemDescriptor, which writes into the same object. GetInstance returns
 * the registered reader for a name, registering a new one when none is found.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class MessageReader2:ElementReader<ResponseBase2>
	{
		private ItemDescriptorReader _idr_ItemDescriptorReader;

		public MessageReader2(string xmlName):base(xmlName)
		{
			_idr_ItemDescriptorReader = ItemDescriptorReader.GetOrCreate(null);
		}
		
		public static MessageReader2 GetInstance(string xmlName)
		{
			MessageReader2 _ret = ElementObjectRegistry.FindElement<MessageReader2>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new MessageReader2(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ResponseBase2 _ResponseBaseData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_idr_ItemDescriptorReader.ReadItemDescriptor(XmlReaderData,_ResponseBaseData);
				}
				// The loop advances the reader itself only when HasElementName is true.
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
