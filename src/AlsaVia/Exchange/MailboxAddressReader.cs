/*
 * Reads the MailboxSmtpAddress child of an XML element into the SearchId of a
 * DeleteDiscoverySearchRequest and hands every other element name to the shared common reader.
 * GetOrCreate returns the instance registered for an element name, creating and registering one on
 * the first request.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class MailboxAddressReader : ElementReader<DeleteDiscoverySearchRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public MailboxAddressReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static MailboxAddressReader GetOrCreate(string elementName)
		{
			MailboxAddressReader instance = ElementObjectRegistry.FindElement<MailboxAddressReader>(elementName);
			if (instance == null)
			{
				instance = new MailboxAddressReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, DeleteDiscoverySearchRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						// The address text is stored as given, with no format check; a
						// self-closing element leaves SearchId untouched.
						case "MailboxSmtpAddress":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string mailboxSmtpAddress = reader.Value;
								request.SearchId = mailboxSmtpAddress;
							}
							break;

						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
