using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetRoomsRequest.
	/// </summary>
	internal class SkippedElementReader2 : ElementReader<GetRoomsRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public SkippedElementReader2(string elementName) : base(elementName)
		{
			// No child is handled here; all go to the shared reader.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static SkippedElementReader2 GetOrCreate(string elementName)
		{
			// Returns the registered instance for this name, or creates and registers one.
			SkippedElementReader2 instance = ElementObjectRegistry.FindElement<SkippedElementReader2>(elementName);
			if (instance == null)
			{
				instance = new SkippedElementReader2(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetRoomsRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetRoomsRequest request)
		{
			// Moves to the first child element before dispatch.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// The switch has only a default branch, so every element name takes the same
					// path.
					switch (reader.LocalName)
					{
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// Advances past the current node before the loop condition is checked.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
