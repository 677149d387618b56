/*
 * Fills a GetUserConfigurationRequest. UserConfigurationName is read into ConfigurationName by the
 * NamedFolderReader obtained under that name. The text of UserConfigurationProperties is parsed
 * into Properties by UserConfigurationPropertyTypeParser. Other elements go to the shared
 * ReaderBase, and GetOrCreate caches one instance per element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class UserConfigurationNameAndPropertiesReader : ElementReader<GetUserConfigurationRequest>
	{
		private ReaderBase baseReader;

		private NamedFolderReader namedFolderReader;

		public UserConfigurationNameAndPropertiesReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static UserConfigurationNameAndPropertiesReader GetOrCreate(string elementName)
		{
			UserConfigurationNameAndPropertiesReader reader = ElementObjectRegistry.FindElement<UserConfigurationNameAndPropertiesReader>(elementName);
			if (reader == null)
			{
				reader = new UserConfigurationNameAndPropertiesReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetUserConfigurationRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					case "UserConfigurationName":
						namedFolderReader = NamedFolderReader.GetCached("UserConfigurationName");
						// The named-folder reader works on a subtree limited to the
						// UserConfigurationName element.
						request.ConfigurationName = namedFolderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "UserConfigurationName");
						break;
					case "UserConfigurationProperties":
						// Read moves to the node after the start tag, and that node's Value alone
						// is parsed. A self-closing element leaves Properties unchanged.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Properties = UserConfigurationPropertyTypeParser.Parse(reader.Value);
						}
						break;
					default:
						// Unmatched names go to ReaderBase with the same request.
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				if (HasElementName)
				{
					AdvanceReader(reader);
				}
			}
			while (CanReadElement(reader));
		}
	}
}
