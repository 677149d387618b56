using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	// Readers the response readers call but no file declares. Each reads what the matching
	// writer in Services_MarkAllItemsAsRead.cs writes; the common response fields go to
	// ResponseMessageReader2.

	/// <summary>
	/// Reads a FindItem response message: the common fields, RootFolder and HighlightTerms.
	/// </summary>
	internal class FindResultReader : ElementReader<GroupQueryRequest>
	{
		private ResponseMessageReader2 responseReader;

		public FindResultReader(string elementName) : base(elementName)
		{
			this.responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static FindResultReader GetOrCreate(string elementName)
		{
			FindResultReader instance = ElementObjectRegistry.FindElement<FindResultReader>(elementName);
			if (instance == null)
			{
				instance = new FindResultReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, GroupQueryRequest response)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "RootFolder":
							response.Paging = RootFolderItemsReader.GetOrCreate("RootFolder").CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "RootFolder");
							break;
						case "HighlightTerms":
							{
								XmlReader terms = reader.ReadSubtree();
								List<NameEntry2> list = new List<NameEntry2>();
								while (this.HasMoreContent(terms))
								{
									if (terms.NodeType == XmlNodeType.Element && terms.LocalName == "Term")
										list.Add(HighlightTermReader.GetOrCreate("Term").CreateAndRead(terms.ReadSubtree()));
									this.AdvanceReader(terms);
								}
								response.Aliases = list.ToArray();
								break;
							}
						default:
							this.responseReader.ReadContent(reader, response);
							break;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}
	}

	/// <summary>
	/// Reads the RootFolder of a FindItem response: the paging attributes and the Items list.
	/// </summary>
	internal class RootFolderItemsReader : ElementReader<PagingOptions>
	{
		public RootFolderItemsReader(string elementName) : base(elementName)
		{
		}

		public static RootFolderItemsReader GetOrCreate(string elementName)
		{
			RootFolderItemsReader instance = ElementObjectRegistry.FindElement<RootFolderItemsReader>(elementName);
			if (instance == null)
			{
				instance = new RootFolderItemsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, PagingOptions paging)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "Items":
							paging.Cursor = ItemsReader2.GetOrCreate("Items").CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "Items");
							break;
						case "IndexedPagingOffset":
							paging.PageIndex = reader.ReadContentAsInt();
							paging.HasMore = true;
							break;
						case "NumeratorOffset":
							paging.PageSize = reader.ReadContentAsInt();
							paging.Sorted = true;
							break;
						case "AbsoluteDenominator":
							paging.TotalCount = reader.ReadContentAsInt();
							paging.Filtered = true;
							break;
						case "IncludesLastItemInRange":
							paging.Grouped = reader.ReadContentAsBoolean();
							paging.Expanded = true;
							break;
						case "TotalItemsInView":
							paging.Depth = reader.ReadContentAsInt();
							paging.Reverse = true;
							break;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}
	}

	/// <summary>
	/// Reads an Items list into a MemberList, item by item as ItemsReader reads them.
	/// </summary>
	internal class ItemsReader2 : ElementReader<MemberList>
	{
		public ItemsReader2(string elementName) : base(elementName)
		{
		}

		public static ItemsReader2 GetOrCreate(string elementName)
		{
			ItemsReader2 instance = ElementObjectRegistry.FindElement<ItemsReader2>(elementName);
			if (instance == null)
			{
				instance = new ItemsReader2(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, MemberList list)
		{
			list.Entries = ItemsReader.GetOrCreate(this.ElementName).CreateAndRead(reader).Items;
		}
	}

	/// <summary>
	/// Reads a highlight term: Scope and Value.
	/// </summary>
	internal class HighlightTermReader : ElementReader<NameEntry2>
	{
		public HighlightTermReader(string elementName) : base(elementName)
		{
		}

		public static HighlightTermReader GetOrCreate(string elementName)
		{
			HighlightTermReader instance = ElementObjectRegistry.FindElement<HighlightTermReader>(elementName);
			if (instance == null)
			{
				instance = new HighlightTermReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, NameEntry2 term)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "Scope":
							term.Alias = reader.ReadElementContentAsString();
							continue;
						case "Value":
							term.Target = reader.ReadElementContentAsString();
							continue;
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}
	}

	/// <summary>
	/// Reads a ResolveNames response message: the common fields and the ResolutionSet.
	/// </summary>
	internal class ResolutionSetReader : ElementReader<CalendarQueryRequest>
	{
		private ResponseMessageReader2 responseReader;

		public ResolutionSetReader(string elementName) : base(elementName)
		{
			this.responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static ResolutionSetReader GetOrCreate(string elementName)
		{
			ResolutionSetReader instance = ElementObjectRegistry.FindElement<ResolutionSetReader>(elementName);
			if (instance == null)
			{
				instance = new ResolutionSetReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, CalendarQueryRequest response)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "ResolutionSet")
					{
						response.Query = this.ReadSet(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ResolutionSet");
					}
					else
					{
						this.responseReader.ReadContent(reader, response);
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}

		// The set's Resolution children, each a Mailbox and an optional Contact.
		private CalendarQuery ReadSet(XmlReader reader)
		{
			CalendarQuery query = new CalendarQuery();
			List<CalendarSlot> slots = new List<CalendarSlot>();
			reader.Read();
			if (reader.MoveToAttribute("TotalItemsInView"))
			{
				query.Duration = XmlConvert.ToInt32(reader.Value);
				query.Cancelled = true;
			}
			if (reader.MoveToAttribute("IncludesLastItemInRange"))
			{
				query.Private = XmlConvert.ToBoolean(reader.Value);
				query.Recurring = true;
			}
			reader.MoveToElement();
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "Resolution")
					continue;
				CalendarSlot slot = new CalendarSlot();
				XmlReader resolution = reader.ReadSubtree();
				while (resolution.Read())
				{
					if (resolution.NodeType != XmlNodeType.Element)
						continue;
					if (resolution.LocalName == "Mailbox")
						slot.Attendee = EmailAddressParser.GetOrCreate("Mailbox").CreateAndRead(resolution.ReadSubtree());
					else if (resolution.LocalName == "Contact")
						slot.Availability = ContactReader.GetOrCreate("Contact").CreateAndRead(resolution.ReadSubtree());
				}
				slots.Add(slot);
			}
			query.Slots = slots.ToArray();
			return query;
		}
	}

	/// <summary>
	/// Reads a GetClientAccessToken response message: the common fields and the Token.
	/// </summary>
	internal class TokenHolderReader : ElementReader<OAuthRequest>
	{
		private ResponseMessageReader2 responseReader;

		public TokenHolderReader(string elementName) : base(elementName)
		{
			this.responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static TokenHolderReader GetOrCreate(string elementName)
		{
			TokenHolderReader instance = ElementObjectRegistry.FindElement<TokenHolderReader>(elementName);
			if (instance == null)
			{
				instance = new TokenHolderReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, OAuthRequest response)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "Token")
					{
						AccessToken token = new AccessToken();
						XmlReader sub = reader.ReadSubtree();
						while (sub.Read())
						{
							if (sub.NodeType != XmlNodeType.Element)
								continue;
							if (sub.LocalName == "TokenValue")
								token.Value = sub.ReadElementContentAsString();
							else if (sub.LocalName == "TokenType")
								token.TokenType = ClientAccessTokenTypeParser.ParseClientAccessTokenType(sub.ReadElementContentAsString());
						}
						response.Token = token;
						this.SkipAttributesOfElement(reader, "Token");
					}
					else
					{
						this.responseReader.ReadContent(reader, response);
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}
	}

	/// <summary>
	/// Reads a GetPersona response message: the common fields and the Persona.
	/// </summary>
	internal class PersonaHolderReader : ElementReader<ItemIdResponse2>
	{
		private ResponseMessageReader2 responseReader;

		public PersonaHolderReader(string elementName) : base(elementName)
		{
			this.responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PersonaHolderReader GetOrCreate(string elementName)
		{
			PersonaHolderReader instance = ElementObjectRegistry.FindElement<PersonaHolderReader>(elementName);
			if (instance == null)
			{
				instance = new PersonaHolderReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, ItemIdResponse2 response)
		{
			if (this.ReadUntilElement(reader))
				this.AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					if (reader.LocalName == "Persona")
					{
						response.ItemId = PersonaReader.Create("Persona").CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Persona");
					}
					else
					{
						this.responseReader.ReadContent(reader, response);
					}
				}
				if (this.HasElementName)
					this.AdvanceReader(reader);
			}
			while (this.CanReadElement(reader));
		}
	}

	/// <summary>
	/// Reads the ServerVersionInfo SOAP header (what ServerVersionInfoWriter writes): the version
	/// numbers and the version name, from the element's attributes.
	/// </summary>
	internal class ServerVersionInfoReader : ElementReader<SerializedOptions>
	{
		public ServerVersionInfoReader(string elementName) : base(elementName)
		{
		}

		public static ServerVersionInfoReader GetInstance(string elementName)
		{
			ServerVersionInfoReader instance = ElementObjectRegistry.FindElement<ServerVersionInfoReader>(elementName);
			if (instance == null)
			{
				instance = new ServerVersionInfoReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, SerializedOptions value)
		{
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element || reader.LocalName != this.ElementName)
					continue;
				while (reader.MoveToNextAttribute())
				{
					switch (reader.LocalName)
					{
						case "MajorVersion":
							value.Width = XmlConvert.ToInt32(reader.Value);
							value.IsWidthSet = true;
							break;
						case "MinorVersion":
							value.Height = XmlConvert.ToInt32(reader.Value);
							value.IsHeightSet = true;
							break;
						case "MajorBuildNumber":
							value.Depth = XmlConvert.ToInt32(reader.Value);
							value.IsDepthSet = true;
							break;
						case "MinorBuildNumber":
							value.Count = XmlConvert.ToInt32(reader.Value);
							value.IsCountSet = true;
							break;
						case "Version":
							value.Label = reader.Value;
							break;
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// Reads the RequestServerVersion SOAP header: its Version attribute.
	/// </summary>
	internal class ExchangeVersionReader : ElementReader<SerializedVersionedElement>
	{
		public ExchangeVersionReader(string elementName) : base(elementName)
		{
		}

		public static ExchangeVersionReader GetInstance(string elementName)
		{
			ExchangeVersionReader instance = ElementObjectRegistry.FindElement<ExchangeVersionReader>(elementName);
			if (instance == null)
			{
				instance = new ExchangeVersionReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, SerializedVersionedElement value)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.LocalName == this.ElementName)
				{
					string version = reader.GetAttribute("Version");
					if (version != null)
						value.Version = ExchangeVersionTypeParser.Parse(version);
					return;
				}
			}
		}
	}
}
