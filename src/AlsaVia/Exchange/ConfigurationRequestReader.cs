/*
 * Fills a GetServiceConfigurationRequest from XML. ReadContent walks the elements it meets and
 * dispatches on each local name. ActingAs goes to an email-address parser, RequestedConfiguration
 * becomes a list of parsed ConfigurationName values, and ConfigurationRequestDetails goes to a
 * SharedBaseReader. Any other element goes to the shared ReaderBase. GetOrCreate and
 * ElementObjectRegistry keep one instance per element name.
 */
using System.Xml;
using System.Collections.Generic;
namespace AlsaVia.Exchange
{
	internal class ConfigurationRequestReader : ElementReader<GetServiceConfigurationRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		private SharedBaseReader sharedBaseReader;

		public ConfigurationRequestReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns the instance registered under elementName and creates and registers one on first
		/// use, so later calls with the same name reuse it.
		/// </summary>
		public static ConfigurationRequestReader GetOrCreate(string elementName)
		{
			ConfigurationRequestReader reader = ElementObjectRegistry.FindElement<ConfigurationRequestReader>(elementName);
			if (reader == null)
			{
				reader = new ConfigurationRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetServiceConfigurationRequest request)
		{
			// When ReadUntilElement returns true, one extra AdvanceReader call runs before the
			// dispatch loop starts.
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
					case "ActingAs":
						emailAddressParser = EmailAddressParser.GetOrCreate("ActingAs");
						request.Mailbox = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ActingAs");
						break;
					case "RequestedConfiguration":
						{
							XmlReader subtree = reader.ReadSubtree();
							// The list becomes an array even if no ConfigurationName child is
							// found, so ConfigurationTypes is then an empty array rather than
							// null.
							List<ServiceConfigurationType> configurationTypes = new List<ServiceConfigurationType>();
							while (HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "ConfigurationName")
								{
									// Read moves to the node after the ConfigurationName start
									// tag, normally its text, and that node's Value is passed to
									// ServiceConfigurationTypeParser.Parse.
									subtree.Read();
									string text = subtree.Value;
									configurationTypes.Add(ServiceConfigurationTypeParser.Parse(text));
								}
								AdvanceReader(subtree);
							}
							// Assigning the array replaces the earlier value, so a second
							// RequestedConfiguration element overwrites the first rather than
							// adding to it.
							request.ConfigurationTypes = configurationTypes.ToArray();
							break;
						}
					case "ConfigurationRequestDetails":
						sharedBaseReader = SharedBaseReader.GetOrCreate("ConfigurationRequestDetails");
						request.ConfigurationFilter = sharedBaseReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ConfigurationRequestDetails");
						break;
					default:
						// Names not matched above go to the shared ReaderBase with the same
						// request object.
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				// The outer reader is advanced only when HasElementName is true, and the loop
				// repeats while CanReadElement allows.
				if (HasElementName)
				{
					AdvanceReader(reader);
				}
			}
			while (CanReadElement(reader));
		}
	}
}
