using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetItemRequest.
	/// </summary>
	internal class MoveItemsReader : ElementReader<GetItemRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента RecurringMasterItemIdRanges.
		/// </summary>
		private ItemRangesReader itemRangesReader;
		/// <summary>
		/// Обработчик элемента RecurringMasterItemId.
		/// </summary>
		private OccurrenceItemIdReader occurrenceItemIdReader;
		/// <summary>
		/// Обработчик элемента ItemId.
		/// </summary>
		private ItemIdReader itemIdReader;
		/// <summary>
		/// Обработчик элемента OccurrenceItemId.
		/// </summary>
		private RecurringMasterItemIdReader recurringMasterItemIdReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public MoveItemsReader(string elementName) : base(elementName)
		{
			// The shared reader handles every child except ItemIds, IsJunk and MoveItem.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static MoveItemsReader GetOrCreate(string elementName)
		{
			// One registered instance per element name, reused by every later call.
			MoveItemsReader instance = ElementObjectRegistry.FindElement<MoveItemsReader>(elementName);
			if (instance == null)
			{
				instance = new MoveItemsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetItemRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetItemRequest request)
		{
			// Moves onto the first child element before dispatch.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ItemIds": // XML-узел ItemIds
							// The subtree reader is bounded to ItemIds, so the inner loop stops at
							// its end tag without consuming siblings.
							XmlReader idsReader = reader.ReadSubtree();
							// Identifiers are collected in document order; mixed kinds go into one
							// list as ItemIdentity.
							List<ItemIdentity> itemIds = new List<ItemIdentity>();
							// An ItemIds element with no children yields an empty array, not null.
							while (HasMoreContent(idsReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									// Children with other names are skipped without error.
									switch (idsReader.LocalName)
									{
										case "RecurringMasterItemIdRanges": // XML-узел ItemIds/RecurringMasterItemIdRanges
											itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
											// Each child type has its own reader, and the result
											// is cast to the common ItemIdentity base.
											itemIds.Add((ItemIdentity)itemRangesReader.CreateAndRead(idsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
											break;
										case "RecurringMasterItemId": // XML-узел ItemIds/RecurringMasterItemId
											occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
											itemIds.Add((ItemIdentity)occurrenceItemIdReader.CreateAndRead(idsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "RecurringMasterItemId");
											break;
										case "ItemId": // XML-узел ItemIds/ItemId
											itemIdReader = ItemIdReader.GetInstance("ItemId");
											itemIds.Add((ItemIdentity)itemIdReader.CreateAndRead(idsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "ItemId");
											break;
										case "OccurrenceItemId": // XML-узел ItemIds/OccurrenceItemId
											recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
											itemIds.Add((ItemIdentity)recurringMasterItemIdReader.CreateAndRead(idsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "OccurrenceItemId");
											break;
									}
								}
								// Moves to the next child within ItemIds after each node.
								AdvanceReader(idsReader);
							}
							// The array replaces any ItemIds set earlier, so a second ItemIds
							// element overwrites the first.
							request.ItemIds = itemIds.ToArray();
							break;
						case "IsJunk": // XML-узел IsJunk
							// ReadContentAsBoolean uses XML Schema rules: "true", "false", "1" and
							// "0" are accepted.
							request.IncludeMimeContent = reader.ReadContentAsBoolean(); //значение IsJunk
							break;
						case "MoveItem": // XML-узел MoveItem
							request.IncludeBody = reader.ReadContentAsBoolean(); //значение MoveItem
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// Advances the outer reader past the current child.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
