/*
 * Builds a PreviewShape from a preview item element. BaseShape text is parsed into the shape's
 * base type. An AdditionalProperties child is scanned for ExtendedFieldURI entries, and each one
 * is read into an ExtendedPropertyPath by the PropertyIdentifierReader registered under that name.
 * The paths are gathered in a list and stored as the Fields array once the subtree is exhausted.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PreviewItemReader : ElementReader<PreviewShape>
	{
		private PropertyIdentifierReader propertyIdentifierReader;

		public PreviewItemReader(string name) : base(name)
		{
		}

		public static PreviewItemReader GetOrCreate(string name)
		{
			PreviewItemReader instance = ElementObjectRegistry.FindElement<PreviewItemReader>(name);
			if (instance == null)
			{
				instance = new PreviewItemReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, PreviewShape shape)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					if (!(localName == "BaseShape"))
					{
						if (localName == "AdditionalProperties")
						{
							// A separate subtree reader bounds the scan to AdditionalProperties
							// and its descendants. Each element gets a fresh list, so a second
							// AdditionalProperties replaces Fields rather than extending it, and
							// one with no ExtendedFieldURI children yields an empty array.
							XmlReader subtreeReader = xmlReader.ReadSubtree();
							List<ExtendedPropertyPath> list = new List<ExtendedPropertyPath>();
							while (this.HasMoreContent(subtreeReader))
							{
								if (xmlReader.NodeType == XmlNodeType.Element)
								{
									string localName2 = subtreeReader.LocalName;
									if (localName2 != null && localName2 == "ExtendedFieldURI")
									{
										this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
										list.Add(this.propertyIdentifierReader.CreateAndRead(subtreeReader.ReadSubtree()));
										base.SkipAttributesOfElement(xmlReader, "ExtendedFieldURI");
									}
								}
								base.AdvanceReader(subtreeReader);
							}
							shape.Fields = list.ToArray();
						}
					}
					else if (!xmlReader.IsEmptyElement)
					{
						xmlReader.Read();
						string value = xmlReader.Value;
						shape.BaseShape = PreviewItemBaseShapeTypeParser.ParsePreviewItemBaseShapeType(value);
					}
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
