/*
 * Moves the reader through an element's content without storing anything, and hands out one
 * registry-held instance per name. Other readers call SkipElement on children they do not
 * recognise.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class CommonPropertyReader : XmlElementObject
	{
		public CommonPropertyReader(string name) : base(name)
		{
		}

		public static CommonPropertyReader GetOrCreate(string name)
		{
			CommonPropertyReader instance = ElementObjectRegistry.FindElement<CommonPropertyReader>(name);
			if (instance == null)
			{
				instance = new CommonPropertyReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public void SkipElement(XmlReader xmlReader, PropertyPath propertyPath)
		{
			if (ReadUntilElement(xmlReader))
			{
				AdvanceReader(xmlReader);
			}
			do
			{
				// Inside a do-while, continue jumps straight to the CanReadElement test, so the
				// reader is advanced only when HasElementName is set.
				if (!HasElementName)
				{
					continue;
				}
				AdvanceReader(xmlReader);
			}
			while (CanReadElement(xmlReader));
		}
	}
}
