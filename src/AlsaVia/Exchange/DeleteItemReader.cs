/*
 * Fills a ReplyToItemData by passing every element or attribute node below the current element to
 * ForwardReader, which writes into the same object. The class adds no handling of its own, and
 * GetInstance reuses the registry entry for a name or creates and registers it.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class DeleteItemReader:ElementReader<ReplyToItemData>
	{
		private ForwardReader _fr_ForwardReader;

		public DeleteItemReader(string xmlName):base(xmlName)
		{
			_fr_ForwardReader = ForwardReader.GetInstance(null);
		}
		
		public static DeleteItemReader GetInstance(string xmlName)
		{
			DeleteItemReader _ret = ElementObjectRegistry.FindElement<DeleteItemReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new DeleteItemReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, ReplyToItemData _ReplyToItemData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					// ReplyToItemData must be assignable to FolderBase for this call to compile.
					_fr_ForwardReader.ReadContent(XmlReaderData,_ReplyToItemData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
