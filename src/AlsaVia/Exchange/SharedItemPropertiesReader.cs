/*
 * Walks an element's nodes on the caller's XmlReader without recording anything on the
 * AvailabilityBase argument. Several readers in this namespace call ReadSharedProperties for every
 * child name they do not recognise, so its only effect is to move the caller's reader forward.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SharedItemPropertiesReader : XmlElementObject
	{
		public SharedItemPropertiesReader(string name) : base(name)
		{
		}

		public static SharedItemPropertiesReader GetOrCreate(string name)
		{
			SharedItemPropertiesReader instance = ElementObjectRegistry.FindElement<SharedItemPropertiesReader>(name);
			if (instance == null)
			{
				instance = new SharedItemPropertiesReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public void ReadSharedProperties(XmlReader xmlReader, AvailabilityBase availability)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
