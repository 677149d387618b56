/*
 * Fills a GetSearchKeyRequest from an XML element. SearchFilter text is copied into SearchKey, and
 * ExpandGroupMembership is parsed with XmlConvert.ToBoolean into IncludeDeleted, with
 * IncludeArchive forced true after the parse. All other names go to the shared common reader, and
 * instances are reused per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchFilterReader : ElementReader<GetSearchKeyRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public SearchFilterReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static SearchFilterReader GetOrCreate(string elementName)
		{
			SearchFilterReader instance = ElementObjectRegistry.FindElement<SearchFilterReader>(elementName);
			if (instance == null)
			{
				instance = new SearchFilterReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, GetSearchKeyRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						// The filter text is stored verbatim; no syntax check happens here.
						case "SearchFilter":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string searchFilter = reader.Value;
								request.SearchKey = searchFilter;
							}
							break;

						case "ExpandGroupMembership":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string expandGroupMembership = reader.Value;
								// XmlConvert.ToBoolean accepts "1" or "0" too; the flag is set only
								// after a successful parse.
								request.IncludeDeleted = XmlConvert.ToBoolean(expandGroupMembership);
								request.IncludeArchive = true;
							}
							break;

						// Names other than the two above go to the common reader; matching uses
						// the local name only, so any namespace prefix is ignored.
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
