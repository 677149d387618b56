using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetInboxRulesRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class ConfigurationObjectReader : ElementReader<GetInboxRulesRequest>
	{
		/// <summary>
		/// Shared fallback reader for children that no case names.
		/// </summary>
		private ReaderBase other;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public ConfigurationObjectReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="ConfigurationObjectReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static ConfigurationObjectReader GetInstance(string key)
		{
			// Lookup comes first, so only one reader exists per key.
			ConfigurationObjectReader p = ElementObjectRegistry.FindElement<ConfigurationObjectReader>(key);
			if (p == null)
			{
				p = new ConfigurationObjectReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetInboxRulesRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetInboxRulesRequest xmlObject)
		{
			// When this returns true, moves past the start tag to the first child.
			if (this.ReadUntilElement(xmlReader))
			{
				this.AdvanceReader(xmlReader);
			}

			// The body runs at least once.
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "ConfigurationObject":
							// An empty element leaves Mailbox unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								// Read moves onto the text node. A start and end tag with no text
								// yields an empty string.
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.Mailbox = value;
							}
							break;
						case "PromptName":
							// An empty element leaves RuleId unchanged. When the child repeats,
							// the last value wins.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.RuleId = value;
							}
							break;
						default:
							{
								// Any other child goes to the shared fallback reader.
								other.ReadCommonElement(xmlReader, xmlObject);
							}
							break;
					}
				}

				// The reader advances only when this reader has an element name.
				if (this.HasElementName)
				{
					this.AdvanceReader(xmlReader);
				}
			}
			while (this.CanReadElement(xmlReader));
		}
	}
}
