using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetSharingFolderRequest.
	/// </summary>
	internal class ActionsReader : ElementReader<GetSharingFolderRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента Action.
		/// </summary>
		private ClientExtensionReader2 actionReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public ActionsReader(string elementName) : base(elementName)
		{
			// The shared reader handles children other than Actions.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static ActionsReader GetOrCreate(string elementName)
		{
			// One registered instance per element name is reused.
			ActionsReader instance = ElementObjectRegistry.FindElement<ActionsReader>(elementName);
			if (instance == null)
			{
				instance = new ActionsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetSharingFolderRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetSharingFolderRequest request)
		{
			// Moves onto the first child before the loop.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "Actions": // XML-узел Actions
							// The subtree reader is bounded to Actions, so the inner loop ends at
							// its end tag.
							XmlReader actionsReader = reader.ReadSubtree();
							List<ClientExtensionAction> actions = new List<ClientExtensionAction>();
							// An Actions element with no Action children yields an empty array.
							while (HasMoreContent(actionsReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (actionsReader.LocalName)
									{
										case "Action": // XML-узел Actions/Action
											// The Action reader is looked up by name for each
											// child and stored only in this field.
											actionReader = ClientExtensionReader2.GetOrCreate("Action");
											// Each Action subtree is read into its own object, in
											// document order.
											actions.Add(actionReader.CreateAndRead(actionsReader.ReadSubtree()));
											SkipAttributesOfElement(reader, "Action");
											break;
									}
								}
								// Moves to the next child within Actions.
								AdvanceReader(actionsReader);
							}
							// Replaces any earlier value, so a repeated Actions element keeps only
							// the last list.
							request.FolderRequests = actions.ToArray();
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
