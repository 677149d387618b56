using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetFreeBusyRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class ItemIdsReader : ElementReader<GetFreeBusyRequest>
	{
		/// <summary>
		/// Shared fallback reader for children that no case names.
		/// </summary>
		private ReaderBase other;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public ItemIdsReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="ItemIdsReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static ItemIdsReader GetInstance(string key)
		{
			// Creates and registers the reader only on the first request for a key.
			ItemIdsReader p = ElementObjectRegistry.FindElement<ItemIdsReader>(key);
			if (p == null)
			{
				p = new ItemIdsReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetFreeBusyRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetFreeBusyRequest xmlObject)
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
						case "Ids":
							{
								// The subtree reader keeps the inner loop inside the Ids element.
								XmlReader subReader = xmlReader.ReadSubtree();
								// Ids are kept in document order with duplicates; an empty
								// container gives an empty array.
								List<string> containerList = new List<string>();
								while (this.HasMoreContent(subReader))
								{
									if (xmlReader.NodeType == XmlNodeType.Element)
									{
										switch (subReader.LocalName)
										{
											case "Id":
												// This moves from the Id start tag onto its text
												// node.
												subReader.Read();
												string value = subReader.Value;
												containerList.Add(value);
												break;
										}
									}

									this.AdvanceReader(subReader);
								}
								// Replaces any MailboxAddresses value set earlier.
								xmlObject.MailboxAddresses = containerList.ToArray();
							}
							break;
						case "ReturnFullTimeZoneData":
							// The text is read with XmlConvert rules, so "true", "false", "1" and
							// "0" are accepted and other text throws.
							xmlObject.IncludeDetails = xmlReader.ReadContentAsBoolean();
							// This is set to true whenever the element is present, whatever value
							// IncludeDetails gets.
							xmlObject.MergeOverlapping = true;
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
