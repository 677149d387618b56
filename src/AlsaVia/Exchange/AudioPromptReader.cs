using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="UploadItemRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class AudioPromptReader : ElementReader<UploadItemRequest>
	{
		/// <summary>
		/// Shared fallback reader for children that no case names.
		/// </summary>
		private ReaderBase other;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public AudioPromptReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="AudioPromptReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static AudioPromptReader GetInstance(string key)
		{
			// Only one instance is registered per key.
			AudioPromptReader p = ElementObjectRegistry.FindElement<AudioPromptReader>(key);
			if (p == null)
			{
				p = new AudioPromptReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="UploadItemRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, UploadItemRequest xmlObject)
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
							// An empty element leaves FolderId unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.FolderId = value;
							}
							break;
						case "PromptName":
							// An empty element leaves ItemData unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.ItemData = value;
							}
							break;
						case "AudioData":
							// An empty element leaves Content unchanged, so it keeps whatever it
							// held before.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// Text that is not valid Base64 throws FormatException. For
								// example, "AAEC" decodes to the three bytes 0, 1 and 2.
								xmlObject.Content = System.Convert.FromBase64String(value);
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
