using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект FindPeopleRequest.
	/// </summary>
	internal class BrandingTextReader2 : ElementReader<FindPeopleRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public BrandingTextReader2(string elementName) : base(elementName)
		{
			// The shared reader handles children other than the four text elements below.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static BrandingTextReader2 GetOrCreate(string elementName)
		{
			// One registered instance per element name is shared by all callers.
			BrandingTextReader2 instance = ElementObjectRegistry.FindElement<BrandingTextReader2>(elementName);
			if (instance == null)
			{
				instance = new BrandingTextReader2(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента FindPeopleRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, FindPeopleRequest request)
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
						case "ImageBase64": // XML-узел ImageBase64
							// An empty element leaves the mapped property as it was.
							if (!reader.IsEmptyElement)
							{
								// Moves onto the text node; the value is stored as raw text
								// without decoding.
								reader.Read();
								string value = reader.Value; //значение ImageBase64
								request.Query = value;
							}
							break;
						case "EmailText": // XML-узел EmailText
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение EmailText
								request.MailboxAddress = value;
							}
							break;
						case "PortalText": // XML-узел PortalText
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение PortalText
								request.ContactFolderId = value;
							}
							break;
						case "DisclaimerText": // XML-узел DisclaimerText
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение DisclaimerText
								// The text is stored as-is in PagingCursor.
								request.PagingCursor = value;
							}
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// Advances the outer reader after each child.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
