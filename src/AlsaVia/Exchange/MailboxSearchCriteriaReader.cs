/*
 * Builds an ExportItemsRequest from the children of a search-criteria XML element. Mailboxes,
 * Keywords, Senders, Recipients and MessageTypes are each walked through a subtree reader and
 * turned into arrays. UserMailbox entries are delegated to a UserMailboxReader, and MessageTypes
 * entries to SearchItemKindTypeParser. Scalar children are copied or converted, and the date and
 * boolean children also set a companion flag. Names not matched go to the shared common reader,
 * and instances are shared per element name through ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class MailboxSearchCriteriaReader : ElementReader<ExportItemsRequest>
	{
		private ReaderBase commonReader;
		/// <summary>
		/// Set from UserMailboxReader.GetOrCreate each time a UserMailbox entry is met, so it holds
		/// the last reader used and is shared by every caller of this registered instance.
		/// </summary>
		private UserMailboxReader userMailboxReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public MailboxSearchCriteriaReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static MailboxSearchCriteriaReader GetOrCreate(string elementName)
		{
			MailboxSearchCriteriaReader instance = ElementObjectRegistry.FindElement<MailboxSearchCriteriaReader>(elementName);
			if (instance == null)
			{
				instance = new MailboxSearchCriteriaReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, ExportItemsRequest request)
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
								List<SearchProgress> list = new List<SearchProgress>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "UserMailbox")
											{
												// Each UserMailbox element is read from its own
												// subtree, so the nested reader sees only that
												// entry; results are added in document order to the
												// array later stored in ItemIds.
												userMailboxReader = UserMailboxReader.GetOrCreate("UserMailbox");
												list.Add(userMailboxReader.CreateAndRead(subReader.ReadSubtree()));
												SkipAttributesOfElement(reader, "UserMailbox");
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.ItemIds = list.ToArray();
							}
							break;

						case "Keywords":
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
											if (localName == "String")
											{
												subReader.Read();
												string item = subReader.Value;
												list.Add(item);
											}
										}
									}
									AdvanceReader(subReader);
								}
								// The Keywords String texts land in MailboxIds; the Senders and
								// Recipients cases below follow the same collect-then-assign
								// pattern into FolderIds and SenderAddresses.
								request.MailboxIds = list.ToArray();
							}
							break;

						case "Language":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string language = reader.Value;
								// The Language text is stored unchanged in Query.
								request.Query = language;
							}
							break;

						case "Senders":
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
											if (localName == "SmtpAddress")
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

						case "Recipients":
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
											if (localName == "SmtpAddress")
											{
												subReader.Read();
												string item = subReader.Value;
												list.Add(item);
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.SenderAddresses = list.ToArray();
							}
							break;

						case "FromDate":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string fromDate = reader.Value;
								// Convert.ToDateTime parses with the current culture's rules, so
								// the same text can yield different dates on differently
								// configured machines; text that does not parse throws
								// FormatException before IncludeStart is set.
								request.StartDate = System.Convert.ToDateTime(fromDate);
								request.IncludeStart = true;
							}
							break;

						case "ToDate":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string toDate = reader.Value;
								// ToDate mirrors FromDate: EndDate gets the parsed value, and
								// IncludeEnd turns true only after a successful parse.
								request.EndDate = System.Convert.ToDateTime(toDate);
								request.IncludeEnd = true;
							}
							break;

						case "MessageTypes":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<SearchItemKindType> list = new List<SearchItemKindType>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "SearchItemKind")
											{
												subReader.Read();
												string itemKind = subReader.Value;
												// Each SearchItemKind text is converted by
												// SearchItemKindTypeParser before being added, so
												// ItemKinds keeps the document order of the entries.
												list.Add(SearchItemKindTypeParser.Parse(itemKind));
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.ItemKinds = list.ToArray();
							}
							break;

						case "SearchDumpster":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string searchDumpster = reader.Value;
								// Each of the three boolean children stores its parsed value in
								// one property and forces a second to true. SearchDumpster sets
								// IncludeMessages and IncludeCalendar, IncludePersonalArchive sets
								// IncludeContacts and IncludeTasks, and IncludeUnsearchableItems
								// sets IncludeNotes and IncludeAttachments.
								request.IncludeMessages = System.Convert.ToBoolean(searchDumpster);
								request.IncludeCalendar = true;
							}
							break;

						case "IncludePersonalArchive":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string includePersonalArchive = reader.Value;
								request.IncludeContacts = System.Convert.ToBoolean(includePersonalArchive);
								request.IncludeTasks = true;
							}
							break;

						case "IncludeUnsearchableItems":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string includeUnsearchableItems = reader.Value;
								request.IncludeNotes = System.Convert.ToBoolean(includeUnsearchableItems);
								request.IncludeAttachments = true;
							}
							break;

						default:
							// Any other name, including unexpected children, is passed to the
							// common reader together with this request.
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
