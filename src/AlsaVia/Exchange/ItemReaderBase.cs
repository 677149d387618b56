/*
 * Reads an element into a ResponseKindXLIX by sending each element or attribute node to a
 * ResponseBodyReader obtained at construction; the class itself matches no child names.
 * GetOrCreate returns the instance registered under the given name, and creates and registers one
 * when FindElement returns null.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemReaderBase : ElementReader<ResponseKindXLIX>
	{
		private ResponseBodyReader responseBodyReader;

		public ItemReaderBase(string name) : base(name)
		{
			this.responseBodyReader = ResponseBodyReader.GetInstance(null);
		}

		public static ItemReaderBase GetOrCreate(string name)
		{
			ItemReaderBase instance = ElementObjectRegistry.FindElement<ItemReaderBase>(name);
			if (instance == null)
			{
				instance = new ItemReaderBase(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXLIX response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					this.responseBodyReader.ReadContent(xmlReader, response);
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
