using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="SetClientExtensionRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class PhoneCallResponseReader : ElementReader<SetClientExtensionRequest>
	{
		/// <summary>
		/// Shared fallback reader, plus the id reader that was last used for PhoneCallId.
		/// </summary>
		private ReaderBase other;
		private PhoneCallIdValueReader phoneCallIdProcessor;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public PhoneCallResponseReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="PhoneCallResponseReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static PhoneCallResponseReader GetInstance(string key)
		{
			// Creates and registers the reader only when the key is absent.
			PhoneCallResponseReader p = ElementObjectRegistry.FindElement<PhoneCallResponseReader>(key);
			if (p == null)
			{
				p = new PhoneCallResponseReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="SetClientExtensionRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, SetClientExtensionRequest xmlObject)
		{
			// When this returns true, skips the start tag so the loop begins at the first child.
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
						case "PhoneCallId":
							// The id reader is obtained through Create each time the element
							// appears.
							phoneCallIdProcessor = PhoneCallIdValueReader.Create("PhoneCallId");
							// Stores the nested id read from the element's own subtree; when the
							// element repeats, the last one wins.
							xmlObject.Extension = phoneCallIdProcessor.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read so the outer loop resumes after the
							// PhoneCallId element.
							SkipAttributesOfElement(xmlReader, "PhoneCallId");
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
