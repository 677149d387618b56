/*
 * Fills a CancelCalendarItemData by passing each element or attribute node below the current
 * element to ForwardReader, which writes into the same object. The reader is looked up in the
 * element registry by name and is created and registered only on a miss.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ReplyAllReader:ElementReader<CancelCalendarItemData>
	{
		private ForwardReader _fr_ForwardReader;

		public ReplyAllReader(string xmlName):base(xmlName)
		{
			_fr_ForwardReader = ForwardReader.GetInstance(null);
		}
		
		public static ReplyAllReader GetInstance(string xmlName)
		{
			ReplyAllReader _ret = ElementObjectRegistry.FindElement<ReplyAllReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ReplyAllReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, CancelCalendarItemData _CancelCalendarItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					// CancelCalendarItemData must be assignable to FolderBase for this call to
					// compile.
					_fr_ForwardReader.ReadContent(XmlReaderData,_CancelCalendarItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
