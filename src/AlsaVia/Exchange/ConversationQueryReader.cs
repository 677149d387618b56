/*
 * Fills a FindItemRequest from the children of one XML element, choosing a branch by each child's
 * local name. Simple values are read from the text node right after the start tag, while
 * ItemShape, folder lists and conversation lists are passed as subtrees to nested readers fetched
 * from ElementObjectRegistry. Children with no matching case go to a common reader. Instances come
 * from GetOrCreate, so one reader per element name is reused, and the nested-reader fields are
 * overwritten each time their element appears.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект FindItemRequest.
	/// </summary>
	internal class ConversationQueryReader : ElementReader<FindItemRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента ItemShape.
		/// </summary>
		private BodyResponseShapeReader itemShapeReader;
		/// <summary>
		/// Обработчик элемента DistinguishedFolderId.
		/// </summary>
		private DistinguishedFolderIdParser distinguishedFolderIdParser;
		/// <summary>
		/// Обработчик элемента FolderId.
		/// </summary>
		private FolderIdParser folderIdParser;
		/// <summary>
		/// Обработчик элемента Conversation.
		/// </summary>
		private ConversationSyncReader conversationReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public ConversationQueryReader(string elementName) : base(elementName)
		{
			// Only the common reader is fetched once per instance; the nested readers are looked
			// up each time their element is met.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static ConversationQueryReader GetOrCreate(string elementName)
		{
			// Lookup by element name: the first call for a name creates and registers the reader,
			// and later calls return that registered instance.
			ConversationQueryReader instance = ElementObjectRegistry.FindElement<ConversationQueryReader>(elementName);
			if (instance == null)
			{
				instance = new ConversationQueryReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента FindItemRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, FindItemRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ItemShape": // XML-узел ItemShape
							// ReadSubtree limits the nested reader to ItemShape's own content, and
							// its result is stored in ItemParentFolder.
							itemShapeReader = BodyResponseShapeReader.GetCachedBodyResponseShapeReader("ItemShape");
							request.ItemParentFolder = itemShapeReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "ItemShape");
							break;
						case "FoldersToIgnore": // XML-узел FoldersToIgnore
							XmlReader foldersReader = reader.ReadSubtree();
							List<FolderIdentity> folders = new List<FolderIdentity>();
							// Each DistinguishedFolderId or FolderId child becomes a
							// FolderIdentity in document order, and other children are passed
							// over; an empty FoldersToIgnore still yields an empty array, not
							// null.
							while (HasMoreContent(foldersReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (foldersReader.LocalName)
									{
										case "DistinguishedFolderId": // XML-узел FoldersToIgnore/DistinguishedFolderId
											distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
											folders.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(foldersReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "DistinguishedFolderId");
											break;
										case "FolderId": // XML-узел FoldersToIgnore/FolderId
											folderIdParser = FolderIdParser.GetOrCreate("FolderId");
											folders.Add((FolderIdentity)folderIdParser.CreateAndRead(foldersReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "FolderId");
											break;
									}
								}
								AdvanceReader(foldersReader);
							}
							// The folder array goes to ItemShape, so a repeated FoldersToIgnore
							// replaces the earlier array.
							request.ItemShape = folders.ToArray();
							break;
						case "MaxItemsToReturn": // XML-узел MaxItemsToReturn
							// An empty element leaves both MaxResults and IncludeDuplicates
							// unchanged; text "25" gives MaxResults 25 and sets IncludeDuplicates.
							// Convert.ToInt32 throws on text that is not a number or lies outside
							// the Int32 range, such as "3000000000".
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение MaxItemsToReturn
								request.MaxResults = Convert.ToInt32(value);
								request.IncludeDuplicates = true;
							}
							break;
						case "SortOrder": // XML-узел SortOrder
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение SortOrder
								// IncludeArchive is set only together with a parsed SortOrder, so
								// an empty SortOrder element changes neither.
								request.SortOrder = ConversationNodeSortOrderParser.Parse(value);
								request.IncludeArchive = true;
							}
							break;
						case "MailboxScope": // XML-узел MailboxScope
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение MailboxScope
								// IncludeHidden is set only when MailboxScope has text to parse.
								request.SearchLocation = MailboxSearchLocationTypeParser.ParseMailboxSearchLocationType(value);
								request.IncludeHidden = true;
							}
							break;
						case "Conversations": // XML-узел Conversations
							XmlReader conversationsReader = reader.ReadSubtree();
							List<RawContent> conversations = new List<RawContent>();
							// Same loop as for folders: each Conversation child is read by the
							// nested reader into a RawContent, in document order.
							while (HasMoreContent(conversationsReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (conversationsReader.LocalName)
									{
										case "Conversation": // XML-узел Conversations/Conversation
											conversationReader = ConversationSyncReader.GetOrCreate("Conversation");
											conversations.Add(conversationReader.CreateAndRead(conversationsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "Conversation");
											break;
									}
								}
								AdvanceReader(conversationsReader);
							}
							// The conversations array replaces any earlier SortFields value.
							request.SortFields = conversations.ToArray();
							break;
						default:
							// Every other element name is passed to the common reader with the
							// same request, so it can still set fields there.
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
