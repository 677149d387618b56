using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="ResolveRecipientsRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class FolderResolutionReader : ElementReader<ResolveRecipientsRequest>
	{
		/// <summary>
		/// Shared fallback reader, plus the address reader that was last fetched for Mailbox.
		/// </summary>
		private ReaderBase other;
		private EmailAddressParser mailboxProcessor;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public FolderResolutionReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="FolderResolutionReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static FolderResolutionReader GetInstance(string key)
		{
			// Only one instance is registered per key; later calls return it.
			FolderResolutionReader p = ElementObjectRegistry.FindElement<FolderResolutionReader>(key);
			if (p == null)
			{
				p = new FolderResolutionReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="ResolveRecipientsRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, ResolveRecipientsRequest xmlObject)
		{
			// Skips the start tag when this returns true, so the loop begins on the first child.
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
						case "FolderNames":
							{
								// ReadSubtree confines the inner loop to the FolderNames children.
								XmlReader subReader = xmlReader.ReadSubtree();
								// Names are kept in document order with duplicates; an empty
								// container gives an empty array.
								List<string> containerList = new List<string>();
								while (this.HasMoreContent(subReader))
								{
									if (xmlReader.NodeType == XmlNodeType.Element)
									{
										switch (subReader.LocalName)
										{
											case "FolderName":
												// This moves from the FolderName start tag onto its
												// text node.
												subReader.Read();
												string value = subReader.Value;
												containerList.Add(value);
												break;
										}
									}

									this.AdvanceReader(subReader);
								}
								// Replaces any Names value set earlier.
								xmlObject.Names = containerList.ToArray();
							}
							break;
						case "Mailbox":
							// GetOrCreate returns the shared address reader for this key.
							mailboxProcessor = EmailAddressParser.GetOrCreate("Mailbox");
							// The nested address is built from its own subtree and stored as
							// Recipient.
							xmlObject.Recipient = mailboxProcessor.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read so the outer loop continues after the
							// Mailbox element.
							SkipAttributesOfElement(xmlReader, "Mailbox");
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
