/*
 * Fills an ExtendedPropertyPath from the children or attributes of an ExtendedFieldURI element by
 * switching on the local name. Each recognised name sets one field, two of them also set a flag,
 * and anything else goes to a CommonPropertyReader to be passed over. Values are read with
 * ReadContentAsString or ReadContentAsInt at the current node.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PropertyIdentifierReader : ElementReader<ExtendedPropertyPath>
	{
		private CommonPropertyReader commonReader;

		public PropertyIdentifierReader(string name) : base(name)
		{
			commonReader = CommonPropertyReader.GetOrCreate(null);
		}

		public static PropertyIdentifierReader GetOrCreate(string name)
		{
			PropertyIdentifierReader instance = ElementObjectRegistry.FindElement<PropertyIdentifierReader>(name);
			if (instance == null)
			{
				instance = new PropertyIdentifierReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ExtendedPropertyPath propertyPath)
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
					switch (localName = xmlReader.LocalName)
					{
					case "DistinguishedPropertySetId":
					{
						string value = xmlReader.ReadContentAsString();
						// A distinguished set id is parsed into PropertySet and also marks the
						// path as named through IsNamed.
						propertyPath.PropertySet = DistinguishedPropertySetParser.Parse(value);
						propertyPath.IsNamed = true;
						break;
					}
					case "PropertySetId":
						// Field names differ from element names here: PropertySetId text is stored
						// in PropertyName, and PropertyName text below goes into PropertyId.
						propertyPath.PropertyName = xmlReader.ReadContentAsString();
						break;
					case "PropertyTag":
						propertyPath.PropertyTag = xmlReader.ReadContentAsString();
						break;
					case "PropertyName":
						propertyPath.PropertyId = xmlReader.ReadContentAsString();
						break;
					case "PropertyId":
						// ReadContentAsInt parses the text as an xs:int, so "32773" gives 32773
						// while hexadecimal text such as "0x8005" is rejected; reading PropertyId
						// also sets IsArray.
						propertyPath.PropertyIdValue = xmlReader.ReadContentAsInt();
						propertyPath.IsArray = true;
						break;
					case "PropertyType":
					{
						string value = xmlReader.ReadContentAsString();
						// PropertyType text goes through MapiPropertyTypeParser.Parse rather than
						// being stored as a string.
						propertyPath.PropertyType = MapiPropertyTypeParser.Parse(value);
						break;
					}
					default:
						commonReader.SkipElement(xmlReader, propertyPath);
						break;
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
