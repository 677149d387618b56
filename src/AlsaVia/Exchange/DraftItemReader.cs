/*
 * Fills a ReplyAllToItemData by handing each element or attribute node under the current element
 * to ForwardReader, which writes fields into that object. The reader is obtained through
 * GetInstance, which looks it up in the element registry by name and registers a new one only when
 * the lookup finds nothing.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class DraftItemReader:ElementReader<ReplyAllToItemData>
	{
		private ForwardReader _fr_ForwardReader;

		public DraftItemReader(string xmlName):base(xmlName)
		{
			_fr_ForwardReader = ForwardReader.GetInstance(null);
		}
		
		public static DraftItemReader GetInstance(string xmlName)
		{
			DraftItemReader _ret = ElementObjectRegistry.FindElement<DraftItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new DraftItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ReplyAllToItemData _ReplyAllToItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_fr_ForwardReader.ReadContent(XmlReaderData,_ReplyAllToItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
