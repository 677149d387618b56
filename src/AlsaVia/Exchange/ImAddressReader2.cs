using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	/// <summary>
	/// Разбирает XML-содержимое элемента в объект UpdateFolderRequest.
	/// </summary>
	internal class ImAddressReader2 : ElementReader<UpdateFolderRequest>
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
		public ImAddressReader2(string elementName) : base(elementName)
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
		public static ImAddressReader2 GetOrCreate(string elementName)
		{
			// Only one instance per element name is kept, so concurrent or nested parses share the
			// same object and its fields.
			ImAddressReader2 instance = ElementObjectRegistry.FindElement<ImAddressReader2>(elementName);
			if (instance == null)
			{
				instance = new ImAddressReader2(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		/// <summary>
		/// Выполняет парсинг XML-контента UpdateFolderRequest.
		/// </summary>
		/// <param name="reader">Контент XML-узла.</param>
		/// <param name="request">Выходной элемент.</param>
		public override void ReadContent(XmlReader reader, UpdateFolderRequest request)
		{
			// Skips leading non-element nodes so the first dispatched node is a child element.
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "ImAddress": // XML-узел ImAddress
							// An empty element leaves the property unchanged rather than setting
							// it to an empty string.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение ImAddress
								request.FolderId = value;
							}
							break;
						case "DisplayName": // XML-узел DisplayName
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value; //значение DisplayName
								request.DisplayName = value;
							}
							break;
						case "GroupId": // XML-узел GroupId
							itemIdReader = ItemIdReader.GetInstance("GroupId");
							// The whole GroupId subtree is handed to the child reader, so its
							// attributes and nested nodes are read there.
							request.Folder = itemIdReader.CreateAndRead(reader.ReadSubtree());
							// This steps past the attributes of GroupId so they are not dispatched
							// again as unknown nodes.
							SkipAttributesOfElement(reader, "GroupId");
							break;
						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				// The loop body runs at least once, even when the parent element has no children.
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
