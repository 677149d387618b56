using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetOofSettingsRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class MailboxInfoReader2 : ElementReader<GetOofSettingsRequest>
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
		public MailboxInfoReader2(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="MailboxInfoReader2" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static MailboxInfoReader2 GetInstance(string key)
		{
			// Only one instance is registered per key.
			MailboxInfoReader2 p = ElementObjectRegistry.FindElement<MailboxInfoReader2>(key);
			if (p == null)
			{
				p = new MailboxInfoReader2(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetOofSettingsRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetOofSettingsRequest xmlObject)
		{
			// When this returns true, skips the start tag so the loop starts at the first child.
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
						case "Mailbox":
							// Returns the shared address reader for the key "Mailbox".
							mailboxProcessor = EmailAddressParser.GetOrCreate("Mailbox");
							// The nested address is read from its own subtree. When Mailbox
							// repeats, the last one wins.
							xmlObject.Mailbox = mailboxProcessor.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read so the outer loop resumes after the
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
