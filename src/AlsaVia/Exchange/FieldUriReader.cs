/*
 * Reads a FieldURI value into an ExceptionPropertyPath by parsing its text with
 * ExceptionPropertyUriParser. Any other element or attribute at that level goes to a
 * CommonPropertyReader, fetched once in the constructor under a null name, to be passed over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FieldUriReader : ElementReader<ExceptionPropertyPath>
	{
		private CommonPropertyReader commonReader;

		public FieldUriReader(string name) : base(name)
		{
			commonReader = CommonPropertyReader.GetOrCreate(null);
		}

		public static FieldUriReader GetOrCreate(string name)
		{
			FieldUriReader instance = ElementObjectRegistry.FindElement<FieldUriReader>(name);
			if (instance == null)
			{
				instance = new FieldUriReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ExceptionPropertyPath propertyPath)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName;
					string value;
					if ((localName = xmlReader.LocalName) != null && localName == "FieldURI")
					{
						// The content read at the FieldURI node is parsed into the PropertyUri
						// value; the other fields of the path are not touched here.
						value = xmlReader.ReadContentAsString();
						propertyPath.PropertyUri = ExceptionPropertyUriParser.Parse(value);
					}
					else
					{
						commonReader.SkipElement(xmlReader, propertyPath);
					}
				}
				if (!HasElementName)
				{
					continue;
				}
				base.AdvanceReader(xmlReader);
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
