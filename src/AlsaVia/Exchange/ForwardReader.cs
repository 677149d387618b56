/*
 * Reads item content into a FolderBase. A NewBodyContent child is parsed by a BodyReader into the
 * Folder property, and every other element or attribute node goes to the shared ReplyItemReader,
 * which writes into the same object. The reader instance is shared through the element registry.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ForwardReader:ElementReader<FolderBase>
	{
		private ReplyItemReader _rir_ReplyItemReader;
		/// <summary>
		/// Not set in the constructor; it is assigned only when a NewBodyContent node is met, so it
		/// stays null until then.
		/// </summary>
		private BodyReader _bnt_newBodyContentReader;

		public ForwardReader(string xmlName):base(xmlName)
		{
			_rir_ReplyItemReader =  ReplyItemReader.GetInstance(null);
		}
		
		public static ForwardReader GetInstance(string xmlName)
		{
			ForwardReader _ret = ElementObjectRegistry.FindElement<ForwardReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ForwardReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, FolderBase _FolderBaseData)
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
								_bnt_newBodyContentReader =  BodyReader.GetOrCreate("NewBodyContent");
								// ReadSubtree limits the BodyReader to this element and its
								// descendants. A later NewBodyContent child would replace Folder.
								_FolderBaseData.Folder = _bnt_newBodyContentReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"NewBodyContent");
								break;
							}
						default:
						{
							_rir_ReplyItemReader.ReadContent(XmlReaderData,_FolderBaseData);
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
