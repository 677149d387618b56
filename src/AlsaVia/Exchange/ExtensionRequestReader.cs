using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект FindConversationRequest.
	/// </summary>
	internal class ExtensionRequestReader : ElementReader<FindConversationRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента UserParameters.
		/// </summary>
		private UserConfigurationExtensionsReader userParametersReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public ExtensionRequestReader(string elementName) : base(elementName)
		{
			// The shared reader handles every child except the three listed below.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static ExtensionRequestReader GetOrCreate(string elementName)
		{
			// Returns the registered instance for this name, creating it on the first call only.
			ExtensionRequestReader instance = ElementObjectRegistry.FindElement<ExtensionRequestReader>(elementName);
			if (instance == null)
			{
				instance = new ExtensionRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента FindConversationRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, FindConversationRequest request)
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
						case "RequestedExtensionIds": // XML-узел RequestedExtensionIds
							// The subtree reader is bounded to RequestedExtensionIds.
							XmlReader idsReader = reader.ReadSubtree();
							List<string> extensionIds = new List<string>();
							while (HasMoreContent(idsReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									switch (idsReader.LocalName)
									{
										case "String": // XML-узел RequestedExtensionIds/String
											// Moves to the text node of String; an empty <String/>
											// gives whatever node follows it.
											idsReader.Read();
											string extensionId = idsReader.Value; //значение String
											extensionIds.Add(extensionId);
											break;
									}
								}
								AdvanceReader(idsReader);
							}
							// Ids keep document order; with no String children the array is empty.
							request.ConversationIds = extensionIds.ToArray();
							break;
						case "UserParameters": // XML-узел UserParameters
							userParametersReader = UserConfigurationExtensionsReader.GetOrCreate("UserParameters");
							// The whole UserParameters subtree goes to the child reader.
							request.Paging = userParametersReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "UserParameters");
							break;
						case "IsDebug": // XML-узел IsDebug
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение IsDebug
								// Convert.ToBoolean accepts "True" or "False" in any case and
								// throws FormatException otherwise.
								request.IncludeHiddenItems = Convert.ToBoolean(value);
								// SortByLastDelivery is set only when IsDebug has text, alongside
								// the parsed value.
								request.SortByLastDelivery = true;
							}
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
