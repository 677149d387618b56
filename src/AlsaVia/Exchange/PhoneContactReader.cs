using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект CreateFolderRequest.
	/// </summary>
	internal class PhoneContactReader : ElementReader<CreateFolderRequest>
	{
		/// <summary>
		/// Обработчик элементов, не разобранных этим классом.
		/// </summary>
		private ReaderBase commonReader;
		/// <summary>
		/// Обработчик элемента GroupId.
		/// </summary>
		private ItemIdReader itemIdReader;
		/// <summary>
		/// Инициализирует обработчик XML-элемента.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		public PhoneContactReader(string elementName) : base(elementName)
		{
			// The shared reader is fetched once per instance and handles every child element this
			// class does not list.
			commonReader = ReaderBase.GetOrCreate(null);
		}
		/// <summary>
		/// Возвращает зарегистрированный обработчик элемента или создаёт и регистрирует новый.
		/// </summary>
		/// <param name="elementName">Имя элемента.</param>
		/// <returns>Обработчик.</returns>
		public static PhoneContactReader GetOrCreate(string elementName)
		{
			// Only one instance per element name is kept: repeated calls return the registered
			// object, so per-call state must not live in fields.
			PhoneContactReader instance = ElementObjectRegistry.FindElement<PhoneContactReader>(elementName);
			if (instance == null)
			{
				instance = new PhoneContactReader(elementName);
				// Registering before returning lets the next lookup for this name find this
				// instance instead of building another.
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента CreateFolderRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, CreateFolderRequest request)
		{
			// If the reader is positioned before the first child, it is moved onto it so the loop
			// starts on real content.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				// Text, whitespace and end tags fall through untouched; only elements and
				// attributes are dispatched by name.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "TelUriAddress": // XML-узел TelUriAddress
							// An empty element such as <TelUriAddress/> has no text node, so the
							// property keeps its previous value.
							if (!reader.IsEmptyElement)
							{
								// This moves onto the text node; Value is the element text, or an
								// empty string if the element holds markup instead of text.
								reader.Read();
								string value = reader.Value; //значение TelUriAddress
								request.DisplayName = value;
							}
							break;
						case "ImContactSipUriAddress": // XML-узел ImContactSipUriAddress
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ImContactSipUriAddress
								request.FolderClass = value;
							}
							break;
						case "ImTelephoneNumber": // XML-узел ImTelephoneNumber
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ImTelephoneNumber
								request.ParentFolderId = value;
							}
							break;
						case "GroupId": // XML-узел GroupId
							// The child reader is looked up by name on each occurrence, so the
							// field only holds the last one used.
							itemIdReader = ItemIdReader.GetInstance("GroupId");
							// ReadSubtree limits the child reader to this element; the outer
							// reader stays on the start tag until the subtree is consumed.
							request.ParentFolder = itemIdReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "GroupId");
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// The reader is advanced only when this reader is bound to a named element;
				// otherwise CanReadElement alone decides when the loop ends.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
