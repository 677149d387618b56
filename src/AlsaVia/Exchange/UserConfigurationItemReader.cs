/*
 * Reads a CreateUserConfigurationRequest. Its UserConfiguration element is turned into
 * request.ConfigurationFolder by a UserConfigurationBodyReader, and every other element or
 * attribute goes to the shared ReaderBase. GetOrCreate keeps one instance per element name in
 * ElementObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class UserConfigurationItemReader : ElementReader<CreateUserConfigurationRequest>
	{
		private ReaderBase baseReader;

		private UserConfigurationBodyReader userConfigurationBodyReader;

		public UserConfigurationItemReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static UserConfigurationItemReader GetOrCreate(string elementName)
		{
			UserConfigurationItemReader reader = ElementObjectRegistry.FindElement<UserConfigurationItemReader>(elementName);
			if (reader == null)
			{
				reader = new UserConfigurationItemReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, CreateUserConfigurationRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "UserConfiguration")
					{
						// The body reader comes from UserConfigurationBodyReader.Create each time
						// the element is matched and stays in the field until the next match.
						userConfigurationBodyReader = UserConfigurationBodyReader.Create("UserConfiguration");
						// The body reader works on a subtree limited to UserConfiguration and its
						// descendants.
						request.ConfigurationFolder = userConfigurationBodyReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "UserConfiguration");
					}
					else
					{
						baseReader.ReadCommonElement(reader, request);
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
