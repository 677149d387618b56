/*
 * Reads a PostReplyItemData. A NewBodyContent child is parsed by a BodyReader and stored in
 * Folder, and every other element or attribute node is passed to OpenItemReader, which fills the
 * same object through ItemDescriptorReader. It mirrors ForwardReader but falls back to
 * OpenItemReader instead of ReplyItemReader. Instances are shared through the element registry.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ResponseReader2:ElementReader<PostReplyItemData>
	{
		private OpenItemReader _oir_OpenItemReader;
		/// <summary>
		/// Null until the first NewBodyContent node, then fetched again by GetOrCreate on every
		/// such node.
		/// </summary>
		private BodyReader _bnt_newBodyContentReader;

		public ResponseReader2(string xmlName):base(xmlName)
		{
			_oir_OpenItemReader = OpenItemReader.GetInstance(null);
		}
		
		public static ResponseReader2 GetInstance(string xmlName)
		{
			ResponseReader2 _ret = ElementObjectRegistry.FindElement<ResponseReader2>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ResponseReader2(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, PostReplyItemData oItem_PostReplyItem)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					switch (XmlReaderData.LocalName)
					{
						case "NewBodyContent":
							{
								_bnt_newBodyContentReader = BodyReader.GetOrCreate("NewBodyContent");
								oItem_PostReplyItem.Folder=_bnt_newBodyContentReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData, "NewBodyContent");
								break;
							}
						default:
						{
							// PostReplyItemData must be assignable to ExtendedItemData for this
							// call to compile.
							_oir_OpenItemReader.ReadContent(XmlReaderData, oItem_PostReplyItem);
							break;
						}
					}
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
