using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetRoomListsRequest.
	/// </summary>
	internal class UnhandledElementReader : ElementReader<GetRoomListsRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public UnhandledElementReader(string elementName) : base(elementName)
		{
			// This reader has no own elements: every child goes to the shared reader.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static UnhandledElementReader GetOrCreate(string elementName)
		{
			// One instance per element name is registered and reused.
			UnhandledElementReader instance = ElementObjectRegistry.FindElement<UnhandledElementReader>(elementName);
			if (instance == null)
			{
				instance = new UnhandledElementReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetRoomListsRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetRoomListsRequest request)
		{
			// Moves onto the first child before the loop.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				// Only elements and attributes are handed on; other node kinds are skipped.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// The request is filled only by what the shared reader recognises.
					commonReader.ReadCommonElement(reader, request);
				}
				// Advances to the next sibling for a named element reader.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
