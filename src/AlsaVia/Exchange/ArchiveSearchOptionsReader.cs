/*
 * Fills a GetMailboxItemsRequest from the children of one XML element. The LegacyDN texts inside
 * Mailboxes become MailboxIds. SearchArchiveOnly is parsed as a boolean into IncludeSubfolders,
 * and IncludeDeleted is then forced true. Every other element name is handed to a shared common
 * reader. Instances are looked up by element name in ElementObjectRegistry and created only on a
 * miss, so every caller asking for the same name gets the registered object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	internal class ArchiveSearchOptionsReader : ElementReader<GetMailboxItemsRequest>
	{
		/// <summary>
		/// Shared handler for element names the switch does not match; it is obtained once in the
		/// constructor with a null name.
		/// </summary>
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public ArchiveSearchOptionsReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static ArchiveSearchOptionsReader GetOrCreate(string elementName)
		{
			ArchiveSearchOptionsReader instance = ElementObjectRegistry.FindElement<ArchiveSearchOptionsReader>(elementName);
			if (instance == null)
			{
				instance = new ArchiveSearchOptionsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, GetMailboxItemsRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						// Each LegacyDN child's first inner node value is appended in document
						// order, so <LegacyDN>a</LegacyDN><LegacyDN>b</LegacyDN> gives MailboxIds
						// {"a","b"}; children with other names are ignored.
						case "Mailboxes":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<string> list = new List<string>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "LegacyDN")
											{
												subReader.Read();
												string item = subReader.Value;
												list.Add(item);
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.MailboxIds = list.ToArray();
							}
							break;

						case "SearchArchiveOnly":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string searchArchiveOnly = reader.Value;
								// Convert.ToBoolean accepts only True or False, in any case; "1",
								// or an element written as an empty open and close pair, throws
								// FormatException before either property changes.
								request.IncludeSubfolders = System.Convert.ToBoolean(searchArchiveOnly);
								request.IncludeDeleted = true;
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
