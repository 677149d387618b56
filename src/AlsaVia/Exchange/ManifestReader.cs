using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект UploadAttachmentRequest.
	/// </summary>
	internal class ManifestReader : ElementReader<UploadAttachmentRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public ManifestReader(string elementName) : base(elementName)
		{
			// The shared reader takes every child except Manifest.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static ManifestReader GetOrCreate(string elementName)
		{
			// Returns the registered instance for this name, creating and registering it on the
			// first call only.
			ManifestReader instance = ElementObjectRegistry.FindElement<ManifestReader>(elementName);
			if (instance == null)
			{
				instance = new ManifestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента UploadAttachmentRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, UploadAttachmentRequest request)
		{
			// Moves past the parent start tag onto the first child.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "Manifest": // XML-узел Manifest
							// An empty Manifest element leaves Content untouched instead of giving
							// an empty array.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение Manifest
								// Convert.FromBase64String throws FormatException for text that is
								// not valid Base64 or has a bad length; the error is not caught
								// here.
								request.Content = Convert.FromBase64String(value);
							}
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// Advances to the next sibling after each dispatched node.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
