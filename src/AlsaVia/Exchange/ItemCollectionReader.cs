/*
 * Reads a collection element into a ResponseKindL by passing every element or attribute node to a
 * ResponseBodyReader, which handles the child names. This class adds only the loop that walks the
 * element and the name-keyed registry lookup.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemCollectionReader : ElementReader<ResponseKindL>
	{
		private ResponseBodyReader responseBodyReader;

		public ItemCollectionReader(string name) : base(name)
		{
			// Obtained once at construction through GetInstance with a null name.
			this.responseBodyReader = ResponseBodyReader.GetInstance(null);
		}

		public static ItemCollectionReader GetOrCreate(string name)
		{
			ItemCollectionReader instance = ElementObjectRegistry.FindElement<ItemCollectionReader>(name);
			if (instance == null)
			{
				instance = new ItemCollectionReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindL response)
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
