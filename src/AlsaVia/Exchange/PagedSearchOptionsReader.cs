/*
 * Fills a FindPagedItemRequest with paging and scope settings read from an XML element. LegacyDN
 * children of Mailboxes become FolderIds, and PageSize and PageItemReference set the page length
 * and cursor. PageDirection is parsed by SearchPageDirectionTypeParser, and SearchArchiveOnly is
 * read as a boolean. Several cases also force a companion flag to true once their value parses.
 * Unmatched names fall through to the shared common reader, and instances are reused per element
 * name via ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PagedSearchOptionsReader : ElementReader<FindPagedItemRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public PagedSearchOptionsReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static PagedSearchOptionsReader GetOrCreate(string elementName)
		{
			PagedSearchOptionsReader instance = ElementObjectRegistry.FindElement<PagedSearchOptionsReader>(elementName);
			if (instance == null)
			{
				instance = new PagedSearchOptionsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, FindPagedItemRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "Mailboxes":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<string> list = new List<string>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "LegacyDN")
											{
												subReader.Read();
												string item = subReader.Value;
												list.Add(item);
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.FolderIds = list.ToArray();
							}
							break;

						case "PageSize":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageSize = reader.Value;
								// "25" gives PageSize 25. Convert.ToInt32 throws FormatException
								// on text such as "ten" or "", and OverflowException past
								// 2147483647; in either case neither PageSize nor
								// IncludeTotalCount changes.
								request.PageSize = System.Convert.ToInt32(pageSize);
								request.IncludeTotalCount = true;
							}
							break;

						case "PageItemReference":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageItemReference = reader.Value;
								// The cursor text is treated as opaque and copied as is.
								request.PagingCursor = pageItemReference;
							}
							break;

						case "PageDirection":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageDirection = reader.Value;
								request.PageDirection = SearchPageDirectionTypeParser.Parse(pageDirection);
								// IncludeLastItem is set to true whichever direction was parsed.
								request.IncludeLastItem = true;
							}
							break;

						case "SearchArchiveOnly":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string searchArchiveOnly = reader.Value;
								// Convert.ToBoolean is case-insensitive, so "TRUE" and "true" both
								// give IncludeArchive true, after which IncludeHidden is set to
								// true.
								request.IncludeArchive = System.Convert.ToBoolean(searchArchiveOnly);
								request.IncludeHidden = true;
							}
							break;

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
