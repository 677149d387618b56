/*
 * Fills a DeclineItemData by handing each element or attribute node under the current element to
 * MeetingTimeReader, which writes into the same object. Like the other readers, it is shared
 * through the element registry and created on the first request for a name.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ExtensionReader:ElementReader<DeclineItemData>
	{
		private MeetingTimeReader _mtr_MeetingTimeReader;

		public ExtensionReader(string xmlName):base(xmlName)
		{
			// MeetingTimeReader is reached through GetOrCreate with a null name, resolved once
			// here.
			_mtr_MeetingTimeReader = MeetingTimeReader.GetOrCreate(null);
		}
		
		public static ExtensionReader GetInstance(string xmlName)
		{
			ExtensionReader _ret = ElementObjectRegistry.FindElement<ExtensionReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ExtensionReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, DeclineItemData _DeclineItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					_mtr_MeetingTimeReader.ReadContent(XmlReaderData,_DeclineItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
