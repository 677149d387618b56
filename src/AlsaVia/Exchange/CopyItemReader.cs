/*
 * Fills a ForwardItemData by delegating each element or attribute node under the current element
 * to ForwardReader, so this reader adds no fields of its own. Instances are shared through the
 * element registry and created on the first request for a name.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class CopyItemReader:ElementReader<ForwardItemData>
	{
		private ForwardReader _fr_ForwardReader;

		public CopyItemReader(string xmlName):base(xmlName)
		{
			_fr_ForwardReader = ForwardReader.GetInstance(null);
		}
		
		public static CopyItemReader GetInstance(string xmlName)
		{
			CopyItemReader _ret = ElementObjectRegistry.FindElement<CopyItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new CopyItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ForwardItemData _ForwardItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					// ForwardItemData must be assignable to FolderBase for this call to compile.
					_fr_ForwardReader.ReadContent(XmlReaderData,_ForwardItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
