using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetMailTipsRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class MailTipsRequestReader : ElementReader<GetMailTipsRequest>
	{
		/// <summary>
		/// Shared fallback reader, plus the address reader used both for SendingAs and for each
		/// recipient.
		/// </summary>
		private ReaderBase other;
		private EmailAddressParser mailboxProcessor;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public MailTipsRequestReader(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="MailTipsRequestReader" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static MailTipsRequestReader GetInstance(string key)
		{
			// Creates and registers the reader only on the first request for a key.
			MailTipsRequestReader p = ElementObjectRegistry.FindElement<MailTipsRequestReader>(key);
			if (p == null)
			{
				p = new MailTipsRequestReader(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetMailTipsRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetMailTipsRequest xmlObject)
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
						case "SendingAs":
							// The sender uses the shared address reader registered under the key
							// "SendingAs".
							mailboxProcessor = EmailAddressParser.GetOrCreate("SendingAs");
							xmlObject.Sender = mailboxProcessor.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read so the outer loop resumes after the
							// SendingAs element.
							SkipAttributesOfElement(xmlReader, "SendingAs");
							break;
						case "Recipients":
							{
								// The subtree reader keeps the inner loop inside Recipients.
								XmlReader subReader = xmlReader.ReadSubtree();
								// Addresses are kept in document order with duplicates; an empty
								// Recipients element gives an empty array.
								List<MailboxAddress> containerList = new List<MailboxAddress>();
								while (this.HasMoreContent(subReader))
								{
									if (xmlReader.NodeType == XmlNodeType.Element)
									{
										switch (subReader.LocalName)
										{
											case "Mailbox":
												// Each recipient fetches the reader for the key
												// "Mailbox", which replaces the one cached for
												// SendingAs in the field.
												mailboxProcessor = EmailAddressParser.GetOrCreate("Mailbox");
												// Each Mailbox child is read from its own nested
												// subtree.
												containerList.Add(mailboxProcessor.CreateAndRead(subReader.ReadSubtree()));
												SkipAttributesOfElement(xmlReader, "Mailbox");
												break;
										}
									}

									this.AdvanceReader(subReader);
								}
								// Replaces any Recipients value set earlier.
								xmlObject.Recipients = containerList.ToArray();
							}
							break;
						case "MailTipsRequested":
							// An empty element leaves MailTipTypes unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// The raw text is handed to the parser as is; how it is split and
								// validated is up to that parser.
								xmlObject.MailTipTypes = MailTipTypesParser.ParseMailTipTypes(value);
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
