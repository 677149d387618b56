using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetAttachmentsRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class ConnectionSettingsReader : ElementReader<GetAttachmentsRequest>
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
		public ConnectionSettingsReader(string key)
			: base(key)
		{
			// The fallback reader is fetched with a null key, so every reader built this way gets
			// the same fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="ConnectionSettingsReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static ConnectionSettingsReader GetInstance(string key)
		{
			// A reader is created and registered only when none exists for the key, so later calls
			// with the same key return that same instance.
			ConnectionSettingsReader p = ElementObjectRegistry.FindElement<ConnectionSettingsReader>(key);
			if (p == null)
			{
				p = new ConnectionSettingsReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetAttachmentsRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetAttachmentsRequest xmlObject)
		{
			// When this returns true, the reader moves past the start tag so that the loop begins
			// at the first child.
			if (this.ReadUntilElement(xmlReader))
			{
				this.AdvanceReader(xmlReader);
			}

			// A do-while runs the body at least once, even when the first node is not an element.
			do
			{
				// Children are matched by local name only, so a namespace prefix does not change
				// which case runs.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "SubscriptionIds":
							{
								// ReadSubtree limits the inner loop to this container's children,
								// so it cannot read past the closing tag.
								XmlReader subReader = xmlReader.ReadSubtree();
								// Ids are kept in document order and duplicates are kept; an empty
								// container gives an empty array, not null.
								List<string> containerList = new List<string>();
								while (this.HasMoreContent(subReader))
								{
									if (xmlReader.NodeType == XmlNodeType.Element)
									{
										switch (subReader.LocalName)
										{
											case "SubscriptionId":
												// This moves from the start tag onto the text node,
												// whose Value is the id.
												subReader.Read();
												string value = subReader.Value;
												containerList.Add(value);
												break;
										}
									}

									this.AdvanceReader(subReader);
								}
								// The new array replaces any value set earlier on the object.
								xmlObject.AttachmentIds = containerList.ToArray();
							}
							break;
						case "ConnectionTimeout":
							// An empty element leaves MaxSize unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// Text that is not an integer throws FormatException, and text
								// outside the Int32 range throws OverflowException; both leave the
								// request part-filled.
								xmlObject.MaxSize = System.Convert.ToInt32(value);
							}
							break;
						default:
							// Children with other names are passed to the shared fallback reader,
							// which fills the common fields.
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
