/*
 * Reads a GetUserConfigurationNamesRequest. A UserConfiguration element is turned into
 * request.ConfigurationFolder by a UserConfigurationBodyReader, and any other element or attribute
 * goes to the shared ReaderBase. GetOrCreate caches one instance per element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class UserConfigurationRequestReader : ElementReader<GetUserConfigurationNamesRequest>
	{
		private ReaderBase baseReader;

		private UserConfigurationBodyReader userConfigurationBodyReader;

		public UserConfigurationRequestReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Looks up the registered instance for elementName and creates and registers one only when
		/// none is found.
		/// </summary>
		public static UserConfigurationRequestReader GetOrCreate(string elementName)
		{
			UserConfigurationRequestReader reader = ElementObjectRegistry.FindElement<UserConfigurationRequestReader>(elementName);
			if (reader == null)
			{
				reader = new UserConfigurationRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetUserConfigurationNamesRequest request)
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
						userConfigurationBodyReader = UserConfigurationBodyReader.Create("UserConfiguration");
						request.ConfigurationFolder = userConfigurationBodyReader.CreateAndRead(reader.ReadSubtree());
						// After the body reader has read the subtree, SkipAttributesOfElement runs
						// on the outer reader for the same element name.
						SkipAttributesOfElement(reader, "UserConfiguration");
					}
					else
					{
						baseReader.ReadCommonElement(reader, request);
					}
				}
				// Advancing depends on HasElementName, and the loop stops once CanReadElement
				// returns false.
				if (HasElementName)
				{
					AdvanceReader(reader);
				}
			}
			while (CanReadElement(reader));
		}
	}
}
