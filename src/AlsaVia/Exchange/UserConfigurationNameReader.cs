/*
 * Reads a DeleteUserConfigurationRequest. Its UserConfigurationName element is read into
 * request.ConfigurationName by a NamedFolderReader, and every other element or attribute goes to
 * the shared ReaderBase. GetOrCreate reuses one instance per element name from
 * ElementObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class UserConfigurationNameReader : ElementReader<DeleteUserConfigurationRequest>
	{
		private ReaderBase baseReader;

		private NamedFolderReader namedFolderReader;

		public UserConfigurationNameReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// When FindElement returns null, a new reader for elementName is created and registered,
		/// so the next call with that name finds it.
		/// </summary>
		public static UserConfigurationNameReader GetOrCreate(string elementName)
		{
			UserConfigurationNameReader reader = ElementObjectRegistry.FindElement<UserConfigurationNameReader>(elementName);
			if (reader == null)
			{
				reader = new UserConfigurationNameReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, DeleteUserConfigurationRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "UserConfigurationName")
					{
						// NamedFolderReader.GetCached is called on each match; a repeated
						// UserConfigurationName element overwrites ConfigurationName.
						namedFolderReader = NamedFolderReader.GetCached("UserConfigurationName");
						request.ConfigurationName = namedFolderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "UserConfigurationName");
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
