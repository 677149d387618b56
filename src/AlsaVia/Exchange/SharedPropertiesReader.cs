/*
 * Advances the caller's XmlReader through an element's nodes without matching any names or setting
 * anything on the ActionBase argument. The state-definition readers call ReadContent for child
 * names they do not handle, so the call changes only the reader's position.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SharedPropertiesReader : ElementReader<ActionBase>
	{
		public SharedPropertiesReader(string name) : base(name)
		{
		}

		public static SharedPropertiesReader GetOrCreate(string name)
		{
			SharedPropertiesReader instance = ElementObjectRegistry.FindElement<SharedPropertiesReader>(name);
			if (instance == null)
			{
				instance = new SharedPropertiesReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ActionBase action)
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
