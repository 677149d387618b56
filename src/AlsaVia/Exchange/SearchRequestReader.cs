/*
 * Builds a SearchMailboxesRequest from a search request XML element. SearchQueries yields a list
 * of MailboxQuery results read by a nested MailboxQueryReader. PreviewItemResponseShape and SortBy
 * are each read whole from a subtree by their own registered readers. The remaining children are
 * scalar: strings are copied as is, ResultType and PageDirection are parsed by their parser
 * classes, and Deduplication and PageSize are converted with a companion flag set afterwards.
 * Unmatched names go to the shared common reader, and instances are shared per element name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class SearchRequestReader : ElementReader<SearchMailboxesRequest>
	{
		private ReaderBase commonReader;
		/// <summary>
		/// These nested-reader fields are overwritten from the registry each time their element
		/// appears, so each keeps the last one used.
		/// </summary>
		private MailboxQueryReader mailboxQueryReader;
		private PreviewItemReader previewItemReader;
		private FieldOrderParser fieldOrderParser;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public SearchRequestReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static SearchRequestReader GetOrCreate(string elementName)
		{
			SearchRequestReader instance = ElementObjectRegistry.FindElement<SearchRequestReader>(elementName);
			if (instance == null)
			{
				instance = new SearchRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, SearchMailboxesRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "SearchQueries":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<SearchMailboxResult> list = new List<SearchMailboxResult>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "MailboxQuery")
											{
												mailboxQueryReader = MailboxQueryReader.GetOrCreate("MailboxQuery");
												// Each MailboxQuery subtree produces one
												// SearchMailboxResult, added in document order; the
												// finished array replaces Mailboxes.
												list.Add(mailboxQueryReader.CreateAndRead(subReader.ReadSubtree()));
												SkipAttributesOfElement(reader, "MailboxQuery");
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.Mailboxes = list.ToArray();
							}
							break;

						case "ResultType":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string resultType = reader.Value;
								request.ResultType = SearchResultTypeParser.ParseSearchResultType(resultType);
							}
							break;

						case "PreviewItemResponseShape":
							previewItemReader = PreviewItemReader.GetOrCreate("PreviewItemResponseShape");
							// Unlike the scalar cases there is no IsEmptyElement check, so a
							// self-closing PreviewItemResponseShape is still passed to the nested
							// reader.
							request.Preview = (previewItemReader.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "PreviewItemResponseShape");
							break;

						case "SortBy":
							fieldOrderParser = FieldOrderParser.GetOrCreate("SortBy");
							// The SortBy result is stored in SearchScope.
							request.SearchScope = (fieldOrderParser.CreateAndRead(reader.ReadSubtree()));
							SkipAttributesOfElement(reader, "SortBy");
							break;

						case "Language":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string language = reader.Value;
								request.Query = language;
							}
							break;

						case "Deduplication":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string deduplication = reader.Value;
								// Convert.ToBoolean accepts "True" or "false" in any case but
								// throws on "1"; only on success is IncludeStatistics also set.
								request.PreviewItemResponse = System.Convert.ToBoolean(deduplication);
								request.IncludeStatistics = true;
							}
							break;

						case "PageSize":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageSize = reader.Value;
								// "50" gives PageSize 50 and then IncludeDuplicates true;
								// non-numeric text throws FormatException and leaves both
								// unchanged.
								request.PageSize = System.Convert.ToInt32(pageSize);
								request.IncludeDuplicates = true;
							}
							break;

						case "PageItemReference":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageItemReference = reader.Value;
								request.PagingCursor = pageItemReference;
							}
							break;

						case "PageDirection":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string pageDirection = reader.Value;
								request.PageDirection = SearchPageDirectionTypeParser.Parse(pageDirection);
								// SortResults becomes true whenever a direction parses, regardless
								// of which direction.
								request.SortResults = true;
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
