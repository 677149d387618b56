/*
 * Fills a NamedAction from a location-based state element. OrganizerLocation text becomes Name,
 * AttendeeLocation text becomes Value, and any other element or attribute node goes to the
 * SharedPropertiesReader fetched at construction. The text is taken from the node after the start
 * tag and copied as a raw string with no parsing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class LocationStateReader : ElementReader<NamedAction>
	{
		private SharedPropertiesReader sharedPropertiesReader;

		public LocationStateReader(string name) : base(name)
		{
			this.sharedPropertiesReader = SharedPropertiesReader.GetOrCreate(null);
		}

		public static LocationStateReader GetOrCreate(string name)
		{
			LocationStateReader instance = ElementObjectRegistry.FindElement<LocationStateReader>(name);
			if (instance == null)
			{
				instance = new LocationStateReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, NamedAction action)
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
					if (!(localName == "OrganizerLocation"))
					{
						if (localName == "AttendeeLocation")
						{
							// An empty element such as <AttendeeLocation/> is skipped, so Read
							// does not land on the next sibling and copy its value.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								action.Value = value;
							}
						}
						else
						{
							this.sharedPropertiesReader.ReadContent(xmlReader, action);
						}
					}
					else
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value2 = xmlReader.Value;
							action.Name = value2;
						}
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
