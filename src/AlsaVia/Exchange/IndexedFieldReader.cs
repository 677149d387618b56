/*
 * Fills a DictionaryPropertyPath from an indexed-field XML element. FieldURI text is parsed into
 * the dictionary URI, and FieldIndex text becomes the key. Any other element or attribute goes to
 * the shared property reader's SkipElement. GetInstance keeps one reader per name through the
 * element registry.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class IndexedFieldReader : ElementReader<DictionaryPropertyPath>
	{
		private CommonPropertyReader propertyReader;
		public IndexedFieldReader(string name) : base(name)
		{
			propertyReader = CommonPropertyReader.GetOrCreate(null);
		}
		public static IndexedFieldReader GetInstance(string name)
		{
			// Reuses the reader already registered under this name. A new one is created and
			// registered only when the lookup returns null.
			IndexedFieldReader reader = ElementObjectRegistry.FindElement<IndexedFieldReader>(name);
			if (reader == null)
			{
				reader = new IndexedFieldReader(name);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader xmlReader, DictionaryPropertyPath path)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
					case "FieldURI":
						path.DictionaryUri = DictionaryUriParser.ParseDictionaryUri(xmlReader.ReadContentAsString());
						break;
					case "FieldIndex":
						path.DictionaryKey = xmlReader.ReadContentAsString();
						break;
					default:
						propertyReader.SkipElement(xmlReader, path);
						break;
					}
				}
				if (this.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
