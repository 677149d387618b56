using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetDelegateRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class SubscriptionWatermarkReader : ElementReader<GetDelegateRequest>
	{
		/// <summary>
		/// Fallback reader for children that no case below names; it is shared with the other
		/// readers.
		/// </summary>
		private ReaderBase other;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public SubscriptionWatermarkReader(string key)
			: base(key)
		{
			// The null key gives the same shared fallback instance that the other readers use.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="SubscriptionWatermarkReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static SubscriptionWatermarkReader GetInstance(string key)
		{
			// A reader is created and registered only on the first request for a key, so repeated
			// calls return the same instance.
			SubscriptionWatermarkReader p = ElementObjectRegistry.FindElement<SubscriptionWatermarkReader>(key);
			if (p == null)
			{
				p = new SubscriptionWatermarkReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetDelegateRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetDelegateRequest xmlObject)
		{
			// Moves past the start tag when this returns true, so the loop begins at the first
			// child.
			if (this.ReadUntilElement(xmlReader))
			{
				this.AdvanceReader(xmlReader);
			}

			// The body runs at least once before CanReadElement is checked.
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "SubscriptionId":
							// An empty element leaves Mailbox unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								// Read moves onto the text node. An element that has an end tag
								// but no text lands on that end tag, whose Value is an empty
								// string.
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.Mailbox = value;
							}
							break;
						case "Watermark":
							// An empty element leaves Delegate unchanged. When the child repeats,
							// the last occurrence wins.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.Delegate = value;
							}
							break;
						default:
							// Unmatched children go to the shared fallback reader.
							this.other.ReadCommonElement(xmlReader, xmlObject);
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
