using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект FindMailboxItemsRequest.
	/// </summary>
	internal class ReadFlagUpdateReader : ElementReader<FindMailboxItemsRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента DistinguishedFolderId.
		/// </summary>
		private DistinguishedFolderIdParser distinguishedFolderIdParser;
		/// <summary>
		/// Обработчик элемента FolderId.
		/// </summary>
		private FolderIdParser folderIdParser;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public ReadFlagUpdateReader(string elementName) : base(elementName)
		{
			// The shared reader handles children other than ReadFlag, SuppressReadReceipts and
			// FolderIds.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static ReadFlagUpdateReader GetOrCreate(string elementName)
		{
			// One registered instance per element name is reused by later calls.
			ReadFlagUpdateReader instance = ElementObjectRegistry.FindElement<ReadFlagUpdateReader>(elementName);
			if (instance == null)
			{
				instance = new ReadFlagUpdateReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента FindMailboxItemsRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, FindMailboxItemsRequest request)
		{
			// Moves onto the first child before dispatch.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ReadFlag": // XML-узел ReadFlag
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ReadFlag
								// Convert.ToBoolean accepts only "True" or "False" in any case;
								// "1" or "0" throws FormatException.
								request.IncludeSubfolders = Convert.ToBoolean(value);
							}
							break;
						case "SuppressReadReceipts": // XML-узел SuppressReadReceipts
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение SuppressReadReceipts
								// An empty SuppressReadReceipts element leaves IncludeDeleted
								// unchanged.
								request.IncludeDeleted = Convert.ToBoolean(value);
							}
							break;
						case "FolderIds": // XML-узел FolderIds
							// The subtree reader is bounded to FolderIds.
							XmlReader foldersReader = reader.ReadSubtree();
							List<FolderIdentity> folders = new List<FolderIdentity>();
							// Both identifier kinds are collected in document order; no children
							// yields an empty array.
							while (HasMoreContent(foldersReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (foldersReader.LocalName)
									{
										case "DistinguishedFolderId": // XML-узел FolderIds/DistinguishedFolderId
											distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
											// Each result is cast to the common FolderIdentity
											// base.
											folders.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(foldersReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "DistinguishedFolderId");
											break;
										case "FolderId": // XML-узел FolderIds/FolderId
											folderIdParser = FolderIdParser.GetOrCreate("FolderId");
											folders.Add((FolderIdentity)folderIdParser.CreateAndRead(foldersReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "FolderId");
											break;
									}
								}
								AdvanceReader(foldersReader);
							}
							// Replaces any earlier value, so a repeated FolderIds keeps only the
							// last list.
							request.ItemShape = folders.ToArray();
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
