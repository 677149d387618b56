using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetSearchableMailboxesRequest.
	/// </summary>
	internal class IgnoredElementReader4 : ElementReader<GetSearchableMailboxesRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public IgnoredElementReader4(string elementName) : base(elementName)
		{
			// Every child element is passed to the shared reader.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static IgnoredElementReader4 GetOrCreate(string elementName)
		{
			// One registered instance per element name is created and then reused.
			IgnoredElementReader4 instance = ElementObjectRegistry.FindElement<IgnoredElementReader4>(elementName);
			if (instance == null)
			{
				instance = new IgnoredElementReader4(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetSearchableMailboxesRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetSearchableMailboxesRequest request)
		{
			// Moves onto the first child before the loop.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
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
