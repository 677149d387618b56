using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект GetAppManifestRequest.
	/// </summary>
	internal class IdReader : ElementReader<GetAppManifestRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public IdReader(string elementName) : base(elementName)
		{
			// Any element other than ID is routed to the shared reader.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static IdReader GetOrCreate(string elementName)
		{
			// Lookup is by both reader type and element name, so the same name can map to
			// different reader types.
			IdReader instance = ElementObjectRegistry.FindElement<IdReader>(elementName);
			if (instance == null)
			{
				instance = new IdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента GetAppManifestRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, GetAppManifestRequest request)
		{
			// Positions the reader on the first child element before the loop.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ID": // XML-узел ID
							// An empty ID element leaves AppId unset, so a missing and an empty ID
							// look the same to the caller.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ID
								request.AppId = value;
							}
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// The do-while handles the first child without a prior CanReadElement check.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
