using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetAttachmentContentRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class DialItemReader : ElementReader<GetAttachmentContentRequest>
	{
		/// <summary>
		/// Shared fallback reader, plus the item id reader that was last fetched.
		/// </summary>
		private ReaderBase other;
		private ItemIdReader itemIdProcessor;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public DialItemReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="DialItemReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static DialItemReader GetInstance(string key)
		{
			// Only one instance is registered per key.
			DialItemReader p = ElementObjectRegistry.FindElement<DialItemReader>(key);
			if (p == null)
			{
				p = new DialItemReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetAttachmentContentRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetAttachmentContentRequest xmlObject)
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
						case "ItemId":
							// Returns the registered ItemIdReader for the key "ItemId", creating
							// it on first use.
							itemIdProcessor = ItemIdReader.GetInstance("ItemId");
							// The nested id is read from its own subtree and stored as Attachment.
							xmlObject.Attachment = itemIdProcessor.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read so the outer loop resumes after the
							// ItemId element.
							SkipAttributesOfElement(xmlReader, "ItemId");
							break;
						case "DialString":
							// An empty element leaves ContentType unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.ContentType = value;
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
