using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект DisableAppRequest.
	/// </summary>
	internal class DisableReasonReader : ElementReader<DisableAppRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public DisableReasonReader(string elementName) : base(elementName)
		{
			// Unlisted elements, including unknown ones, are passed to the shared reader rather
			// than rejected here.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static DisableReasonReader GetOrCreate(string elementName)
		{
			// The registry returns the same instance for the same element name, so parsing state
			// is kept in the request and not in this object.
			DisableReasonReader instance = ElementObjectRegistry.FindElement<DisableReasonReader>(elementName);
			if (instance == null)
			{
				instance = new DisableReasonReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента DisableAppRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, DisableAppRequest request)
		{
			// Moves from the parent start tag to its first child before dispatch begins.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ID": // XML-узел ID
							// With an empty ID element no text node exists to read, so AppId stays
							// as it was.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ID
								request.AppId = value;
							}
							break;
						case "DisableReason": // XML-узел DisableReason
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение DisableReason
								// The text is converted to an enum value by the parser, so
								// unrecognised text is handled by DisableReasonTypeParser.
								request.DisableReason = DisableReasonTypeParser.Parse(value);
							}
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// The outer reader moves to the next sibling only for a named element reader.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
