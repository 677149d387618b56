/*
 * Collects the text of Value elements into a StringList, appending to any items it already holds.
 * Other nodes are ignored. The array is written back only after the loop finishes. GetInstance
 * keeps one reader per name through the element registry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class ValueListReader : ElementReader<StringList>
	{
		public ValueListReader(string name) : base(name)
		{
		}
		public static ValueListReader GetInstance(string name)
		{
			ValueListReader reader = ElementObjectRegistry.FindElement<ValueListReader>(name);
			if (reader == null)
			{
				reader = new ValueListReader(name);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader xmlReader, StringList stringList)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			List<string> list;
			// A null Items starts an empty list; otherwise the existing items are copied first.
			// For example, two Values read into a list holding one item leave three.
			if (stringList.Items == null)
			{
				list = new List<string>();
			}
			else
			{
				list = new List<string>(stringList.Items);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					if (xmlReader.LocalName == "Value")
					{
						// Moves onto the text node; an empty Value element yields an empty string.
						string text = string.Empty;
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							text = xmlReader.Value;
						}
						list.Add(text);
					}
				}
				if (this.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
			stringList.Items = list.ToArray();
		}
	}
}
