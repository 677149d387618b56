/*
 * Fills an UnindexedFieldPropertyPath from XML. FieldURI text is parsed into the path's field URI,
 * and every other element or attribute is handed to the shared property reader's SkipElement.
 * GetInstance keeps one reader per name through the element registry.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class UnindexedFieldReader : ElementReader<UnindexedFieldPropertyPath>
	{
		private CommonPropertyReader propertyReader;
		public UnindexedFieldReader(string name) : base(name)
		{
			propertyReader = CommonPropertyReader.GetOrCreate(null);
		}
		public static UnindexedFieldReader GetInstance(string name)
		{
			UnindexedFieldReader reader = ElementObjectRegistry.FindElement<UnindexedFieldReader>(name);
			if (reader == null)
			{
				reader = new UnindexedFieldReader(name);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader xmlReader, UnindexedFieldPropertyPath path)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			// The do-while inspects the current node once before CanReadElement is checked, so a
			// FieldURI at the starting position is still read.
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					if (xmlReader.LocalName == "FieldURI")
					{
						path.FieldUri = UnindexedFieldUriParser.ParseUnindexedFieldUri(xmlReader.ReadContentAsString());
					}
					else
					{
						propertyReader.SkipElement(xmlReader, path);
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
