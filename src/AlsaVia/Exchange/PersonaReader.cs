/*
 * Fills an existing RuleFolder from one persona element of an XML stream. It walks the element's
 * children with a forward-only XmlReader and routes each one by its local name. Simple text
 * children are copied into string, DateTime or int properties. Container children are opened with
 * ReadSubtree, and each matching item is handed to a parser taken from that parser type's factory;
 * the results are gathered into an array that replaces the target property. Instances come from
 * Create, which registers one reader per element name with ElementObjectRegistry, and ReadContent
 * drives the base ElementReader cursor helpers around its switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>Reads a persona element and its child elements into a persona object.</summary>
	internal class PersonaReader: ElementReader<RuleFolder> {

		/// <summary>
		/// Every parser field is assigned from its factory right before the one CreateAndRead call
		/// that uses it, and no code in this class reads a field at any other point. The fields
		/// therefore hold only the instance most recently fetched and carry no value that a later
		/// element or call depends on.
		/// </summary>
		private ItemIdReader personaIdReader;
		/// <summary>
		/// Set only by the Bodies case, which uses it to turn BodyContentAttributedValue children
		/// into FolderPermission items.
		/// </summary>
		private AttributedBodyParser bodyParser;
		/// <summary>
		/// Shared by two cases: the single EmailAddress child, and the Address children inside
		/// EmailAddresses. Each case fetches its own factory instance by element name before
		/// parsing, so whichever case ran last decides what the field holds.
		/// </summary>
		private EmailAddressParser emailAddressParser;
		/// <summary>
		/// Used only for the single PhoneNumber child, whose result becomes the Location property
		/// rather than an array entry.
		/// </summary>
		private PhoneNumberParser phoneNumberParser;
		/// <summary>
		/// Used only inside FolderIds, where each FolderId child becomes an AliasEntry.
		/// </summary>
		private FolderIdParser folderIdParser;
		/// <summary>
		/// Despite its type, this parser is fetched for Attribution children and yields
		/// RuleDefinition items that end up in the Rules array.
		/// </summary>
		private FolderParser attributionParser;
		/// <summary>
		/// The most reused field: every container whose items are StringAttributedValue children
		/// (DisplayNames, GivenNames, Titles, Birthdays and more) reassigns it and produces
		/// NameList items through it.
		/// </summary>
		private AttributedTextParser textParser;
		/// <summary>
		/// Reassigned by every phone-style container (BusinessPhoneNumbers through WorkFaxes), each
		/// producing AddressList items from PhoneNumberAttributedValue children.
		/// </summary>
		private AttributedPhoneNumberParser attributedPhoneParser;
		/// <summary>
		/// Serves only the Emails1, Emails2 and Emails3 containers, turning
		/// EmailAddressAttributedValue children into GroupList items.
		/// </summary>
		private AttributedEmailAddressParser attributedEmailParser;
		/// <summary>
		/// Serves the BusinessAddresses, HomeAddresses and OtherAddresses containers, turning
		/// PostalAddressAttributedValue children into PlaceList items.
		/// </summary>
		private AttributedPhysicalAddressParser attributedAddressParser;
		/// <summary>
		/// Used only by Children, where StringArrayAttributedValue items become RangeList entries
		/// stored in Ranges.
		/// </summary>
		private ValueAttributionReader stringArrayReader;
		/// <summary>
		/// Used only by ExtendedProperties, where ExtendedPropertyAttributedValue items become
		/// ConditionList entries stored in Conditions.
		/// </summary>
		private ValueWithAttributionReader extendedPropertyReader;

		/// <summary>
		/// Passes the element name to the base reader and does nothing else, so every parser field
		/// is null until ReadContent first reaches a case that assigns it.
		/// </summary>
		public PersonaReader(string elementName) :
			base(elementName) {
		}

		/// <summary>
		/// Returns the PersonaReader registered for elementName, creating and registering one only
		/// when the registry lookup gives back null. Later calls with the same name receive
		/// whatever FindElement returns for it.
		/// </summary>
		public static PersonaReader Create(string elementName) {
			// The lookup is typed to PersonaReader, so the registry is asked for an object of this
			// type under this element name.
			PersonaReader personaReader = ElementObjectRegistry.FindElement<PersonaReader>(elementName);
			if (personaReader == null) {
				// Built only on a miss. The registration on the next line lets a later Create call
				// with the same name find this instance rather than build another.
				personaReader = new PersonaReader(elementName);
				ElementObjectRegistry.RegisterElement(personaReader);
			}
			return personaReader;
		}

		/// <summary>
		/// Reads the current persona element and writes what it finds into the supplied RuleFolder,
		/// which must be non-null once any matching child is reached. Properties whose element is
		/// absent keep their earlier values, because nothing here clears them. A name that appears
		/// twice overwrites: scalar cases keep the last text, and collection cases replace the
		/// whole array with the items from the last occurrence. Parsing exceptions from Convert or
		/// the item parsers are not caught and leave the folder partly filled.
		/// </summary>
		public override void ReadContent(XmlReader reader, RuleFolder persona) {
			// When ReadUntilElement reports true, the cursor is moved one step further before the
			// loop begins, so the first switch test sees the node after that position.
			if (this.ReadUntilElement(reader)) {
				this.AdvanceReader(reader);
			}
			// A do-while loop, so the body inspects the current node once before CanReadElement is
			// first consulted.
			do {
				// Only element and attribute nodes are dispatched. Text, whitespace, comments and
				// end tags fall through to the advance step below without touching the folder.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					// Matching uses LocalName, so a prefixed element such as t:DisplayName is
					// routed the same way as an unprefixed one, whatever its namespace.
					switch (reader.LocalName) {
						// The identifier is parsed from its own subtree by an ItemIdReader, and
						// the result is stored as Owner rather than copied as text.
						case "PersonaId":
							this.personaIdReader = ItemIdReader.GetInstance("PersonaId");
							// ReadSubtree gives the id reader a view limited to the PersonaId
							// element and its descendants, so CreateAndRead cannot consume the
							// sibling elements that follow it.
							persona.Owner = this.personaIdReader.CreateAndRead(reader.ReadSubtree());
							// Called after parsing, with the same element name, before control
							// returns to the shared advance step at the bottom of the loop.
							this.SkipAttributesOfElement(reader, "PersonaId");
							break;
						// This is the pattern for every plain text child: a self-closing element
						// such as <PersonaType/> leaves the property untouched. Otherwise one Read
						// moves onto the child node, and its Value is stored.
						case "PersonaType":
							if (reader.IsEmptyElement) {
								break;
							}
							// For <PersonaType>Person</PersonaType> this Read lands on the text
							// node, so Value is "Person". For <PersonaType></PersonaType> it lands
							// on the end tag, whose Value is empty.
							reader.Read();
							persona.FolderId = reader.Value;
							break;
						// The persona object status text is stored, unconverted, in ParentId.
						case "PersonaObjectStatus":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.ParentId = reader.Value;
							break;
						// The only scalar case besides RelevanceScore that converts its text and
						// sets a second property.
						case "CreationTime":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							// Convert.ToDateTime parses with the current culture, so the same text
							// can give different dates on different machines. Text it cannot parse
							// throws FormatException, which escapes ReadContent.
							persona.Modified = Convert.ToDateTime(reader.Value);
							// IsHidden becomes true only when a non-empty CreationTime was
							// converted without throwing. A self-closing CreationTime sets neither
							// Modified nor IsHidden.
							persona.IsHidden = true;
							break;
						// This is the pattern for every collection child: open the element with
						// ReadSubtree, walk it with HasMoreContent and AdvanceReader, parse each
						// child with the expected local name, and store the collected items as a
						// fresh array.
						case "Bodies": {
							// The subtree reader is confined to the Bodies element, which keeps
							// the walk below from running past the container's end tag into the
							// persona's later children.
							XmlReader subtree = reader.ReadSubtree();
							// A new list for each occurrence. An empty <Bodies/> or
							// <Bodies></Bodies> therefore leaves Permissions as an empty array,
							// not null, and a second Bodies element discards the first one's
							// items.
							List<FolderPermission> items = new List<FolderPermission>();
							// HasMoreContent drives the loop over the subtree; the loop ends when
							// it reports false.
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									// Children with any other local name are not parsed; the
									// AdvanceReader call at the end of the loop body steps past
									// them.
									if (subtree.LocalName == "BodyContentAttributedValue") {
										this.bodyParser = AttributedBodyParser.GetOrCreate("BodyContentAttributedValue");
										// Each item is parsed from its own nested subtree, so one
										// malformed item cannot make the parser read into the next
										// sibling. Items are added in document order.
										items.Add(this.bodyParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "BodyContentAttributedValue");
									}
								}
								// Runs on every pass, matched or not, and moves the subtree cursor
								// on to the next node.
								this.AdvanceReader(subtree);
							}
							// ToArray copies the collected items, and the resulting array replaces
							// Permissions outright.
							persona.Permissions = items.ToArray();
							break;
						}
						// The first-last sort key text goes into FolderClass. The cases that
						// follow map each persona text field onto a RuleFolder property of
						// unrelated name, so find the target property from the assignment, not
						// from the element name.
						case "DisplayNameFirstLastSortKey":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.FolderClass = reader.Value;
							break;
						// Stored in Title. The element named Title, further down, writes to
						// Revision instead.
						case "DisplayNameLastFirstSortKey":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Title = reader.Value;
							break;
						// Company name sort key text is stored in Subtitle, unconverted.
						case "CompanyNameSortKey":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Subtitle = reader.Value;
							break;
						// Home city sort key text goes to Description. The HomeCity element itself
						// is handled separately and writes City.
						case "HomeCitySortKey":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Description = reader.Value;
							break;
						// Work city sort key text goes to Comments2. The WorkCity element writes
						// PostalCode.
						case "WorkCitySortKey":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Comments2 = reader.Value;
							break;
						// First-last header text is stored in Notes2.
						case "DisplayNameFirstLastHeader":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Notes2 = reader.Value;
							break;
						// Last-first header text is stored in Keywords.
						case "DisplayNameLastFirstHeader":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Keywords = reader.Value;
							break;
						// DisplayName text is stored in Language. The plural DisplayNames
						// container is a separate case that fills the Flags array.
						case "DisplayName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Language = reader.Value;
							break;
						// DisplayNameFirstLast goes to Country, and DisplayNameLastFirst below
						// goes to TimeZone. Both use the same empty-element guard.
						case "DisplayNameFirstLast":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Country = reader.Value;
							break;
						case "DisplayNameLastFirst":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.TimeZone = reader.Value;
							break;
						// FileAs text goes to Region, and FileAsId below goes to Category. Their
						// plural containers fill Categories and Tags respectively.
						case "FileAs":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Region = reader.Value;
							break;
						case "FileAsId":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Category = reader.Value;
							break;
						// Prefix text lands in Label. The name parts after it, from GivenName to
						// Generation, land in Color, Icon, Image and Link in that order.
						case "DisplayNamePrefix":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Label = reader.Value;
							break;
						case "GivenName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Color = reader.Value;
							break;
						case "MiddleName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Icon = reader.Value;
							break;
						case "Surname":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Image = reader.Value;
							break;
						case "Generation":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Link = reader.Value;
							break;
						// Nickname text goes to Reference. The singular Yomi fields that follow
						// fill Source, Origin and Version.
						case "Nickname":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Reference = reader.Value;
							break;
						case "YomiCompanyName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Source = reader.Value;
							break;
						case "YomiFirstName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Origin = reader.Value;
							break;
						case "YomiLastName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Version = reader.Value;
							break;
						// Title text goes to Revision, Department to Signature, CompanyName to
						// Hash and Location to Token, each as the raw text node value.
						case "Title":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Revision = reader.Value;
							break;
						case "Department":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Signature = reader.Value;
							break;
						case "CompanyName":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Hash = reader.Value;
							break;
						case "Location":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Token = reader.Value;
							break;
						// A single address element, unlike the plural container below. The parsed
						// MailboxAddress becomes PrimaryContact and is not added to Contacts.
						case "EmailAddress":
							this.emailAddressParser = EmailAddressParser.GetOrCreate("EmailAddress");
							// The parser is fetched under the name EmailAddress, while the
							// EmailAddresses case fetches the same parser type under the name
							// Address.
							persona.PrimaryContact = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "EmailAddress");
							break;
						// Builds Contacts from the Address children only. Any other child element
						// inside EmailAddresses is stepped over without being parsed.
						case "EmailAddresses": {
							XmlReader subtree = reader.ReadSubtree();
							List<MailboxAddress> items = new List<MailboxAddress>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "Address") {
										this.emailAddressParser = EmailAddressParser.GetOrCreate("Address");
										items.Add(this.emailAddressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Address");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Contacts = items.ToArray();
							break;
						}
						// The single PhoneNumber child is parsed as a whole element, and its
						// result becomes Location rather than text.
						case "PhoneNumber":
							this.phoneNumberParser = PhoneNumberParser.GetOrCreate("PhoneNumber");
							persona.Location = this.phoneNumberParser.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "PhoneNumber");
							break;
						// ImAddress is read as plain text into Street. HomeCity and WorkCity below
						// fill City and PostalCode the same way.
						case "ImAddress":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.Street = reader.Value;
							break;
						case "HomeCity":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.City = reader.Value;
							break;
						case "WorkCity":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							persona.PostalCode = reader.Value;
							break;
						// Example: <RelevanceScore>42</RelevanceScore> sets Priority to 42 and
						// IsEnabled to true, while <RelevanceScore/> changes neither property.
						case "RelevanceScore":
							if (reader.IsEmptyElement) {
								break;
							}
							reader.Read();
							// Convert.ToInt32 throws FormatException for non-numeric text such as
							// "4.5", and OverflowException for values outside the Int32 range,
							// such as 3000000000. Either exception escapes ReadContent before
							// IsEnabled is set.
							persona.Priority = Convert.ToInt32(reader.Value);
							persona.IsEnabled = true;
							break;
						// Each FolderId child becomes an AliasEntry, and the collected entries
						// replace Aliases.
						case "FolderIds": {
							XmlReader subtree = reader.ReadSubtree();
							List<AliasEntry> items = new List<AliasEntry>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "FolderId") {
										this.folderIdParser = FolderIdParser.GetOrCreate("FolderId");
										items.Add(this.folderIdParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "FolderId");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Aliases = items.ToArray();
							break;
						}
						// Attribution children are parsed into RuleDefinition items, and the
						// collected items replace Rules.
						case "Attributions": {
							XmlReader subtree = reader.ReadSubtree();
							List<RuleDefinition> items = new List<RuleDefinition>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "Attribution") {
										this.attributionParser = FolderParser.GetOrCreate("Attribution");
										items.Add(this.attributionParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "Attribution");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Rules = items.ToArray();
							break;
						}
						// The first of many containers built from StringAttributedValue children.
						// Each produces NameList items through the same text parser and differs
						// from the others only in its element name and in the property it
						// replaces, here Flags.
						case "DisplayNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Flags = items.ToArray();
							break;
						}
						// FileAses fills Categories, and FileAsIds below fills Tags, with the same
						// per-item parsing as DisplayNames.
						case "FileAses": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Categories = items.ToArray();
							break;
						}
						case "FileAsIds": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Tags = items.ToArray();
							break;
						}
						// Prefix values fill Scopes; GivenNames, MiddleNames and Surnames below
						// fill Roles, Members and Owners.
						case "DisplayNamePrefixes": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Scopes = items.ToArray();
							break;
						}
						case "GivenNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Roles = items.ToArray();
							break;
						}
						case "MiddleNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Members = items.ToArray();
							break;
						}
						case "Surnames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Owners = items.ToArray();
							break;
						}
						// Generations, Nicknames and Initials fill Readers, Writers and Editors,
						// one NameList per matching child.
						case "Generations": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Readers = items.ToArray();
							break;
						}
						case "Nicknames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Writers = items.ToArray();
							break;
						}
						case "Initials": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Editors = items.ToArray();
							break;
						}
						// The three Yomi containers fill Reviewers, Approvers and Delegates, in
						// that order.
						case "YomiCompanyNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Reviewers = items.ToArray();
							break;
						}
						case "YomiFirstNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Approvers = items.ToArray();
							break;
						}
						case "YomiLastNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Delegates = items.ToArray();
							break;
						}
						// The first of the phone containers. Each collects AddressList items from
						// PhoneNumberAttributedValue children and differs from the others only in
						// its element name and target property, here Addresses.
						case "BusinessPhoneNumbers": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Addresses = items.ToArray();
							break;
						}
						// The numbered variant is a separate element with its own target, Phones,
						// so it never merges with BusinessPhoneNumbers.
						case "BusinessPhoneNumbers2": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Phones = items.ToArray();
							break;
						}
						// HomePhones fills Emails, and HomePhones2 below fills Websites, despite
						// the contents being phone items.
						case "HomePhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Emails = items.ToArray();
							break;
						}
						case "HomePhones2": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Websites = items.ToArray();
							break;
						}
						// MobilePhones and MobilePhones2 fill SocialLinks and Attachments.
						case "MobilePhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.SocialLinks = items.ToArray();
							break;
						}
						case "MobilePhones2": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Attachments = items.ToArray();
							break;
						}
						// Assistant and callback phones fill Documents and Images; CarPhones and
						// HomeFaxes below fill Videos and Audios.
						case "AssistantPhoneNumbers": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Documents = items.ToArray();
							break;
						}
						case "CallbackPhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Images = items.ToArray();
							break;
						}
						case "CarPhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Videos = items.ToArray();
							break;
						}
						case "HomeFaxes": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Audios = items.ToArray();
							break;
						}
						// Organization main phones fill Links. OtherFaxes, OtherTelephones and
						// OtherPhones2 below fill Notes, Comments and Reactions.
						case "OrganizationMainPhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Links = items.ToArray();
							break;
						}
						case "OtherFaxes": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Notes = items.ToArray();
							break;
						}
						case "OtherTelephones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Comments = items.ToArray();
							break;
						}
						case "OtherPhones2": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Reactions = items.ToArray();
							break;
						}
						// Pagers, RadioPhones, TelexNumbers, TTYTDDPhoneNumbers and WorkFaxes fill
						// Mentions, Replies, Forwards, Drafts and Archives.
						case "Pagers": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Mentions = items.ToArray();
							break;
						}
						case "RadioPhones": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Replies = items.ToArray();
							break;
						}
						case "TelexNumbers": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Forwards = items.ToArray();
							break;
						}
						case "TTYTDDPhoneNumbers": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Drafts = items.ToArray();
							break;
						}
						case "WorkFaxes": {
							XmlReader subtree = reader.ReadSubtree();
							List<AddressList> items = new List<AddressList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PhoneNumberAttributedValue") {
										this.attributedPhoneParser = AttributedPhoneNumberParser.GetOrCreate("PhoneNumberAttributedValue");
										items.Add(this.attributedPhoneParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PhoneNumberAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Archives = items.ToArray();
							break;
						}
						// Each numbered email container collects GroupList items from
						// EmailAddressAttributedValue children: Emails1 fills Groups, Emails2
						// fills Teams and Emails3 fills Departments.
						case "Emails1": {
							XmlReader subtree = reader.ReadSubtree();
							List<GroupList> items = new List<GroupList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "EmailAddressAttributedValue") {
										this.attributedEmailParser = AttributedEmailAddressParser.GetOrCreate("EmailAddressAttributedValue");
										items.Add(this.attributedEmailParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "EmailAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Groups = items.ToArray();
							break;
						}
						case "Emails2": {
							XmlReader subtree = reader.ReadSubtree();
							List<GroupList> items = new List<GroupList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "EmailAddressAttributedValue") {
										this.attributedEmailParser = AttributedEmailAddressParser.GetOrCreate("EmailAddressAttributedValue");
										items.Add(this.attributedEmailParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "EmailAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Teams = items.ToArray();
							break;
						}
						case "Emails3": {
							XmlReader subtree = reader.ReadSubtree();
							List<GroupList> items = new List<GroupList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "EmailAddressAttributedValue") {
										this.attributedEmailParser = AttributedEmailAddressParser.GetOrCreate("EmailAddressAttributedValue");
										items.Add(this.attributedEmailParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "EmailAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Departments = items.ToArray();
							break;
						}
						// Home page containers are parsed as attributed strings rather than as a
						// separate address type, filling Schedules here and Timelines below.
						case "BusinessHomePages": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Schedules = items.ToArray();
							break;
						}
						case "PersonalHomePages": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Timelines = items.ToArray();
							break;
						}
						// Office locations fill Milestones with NameList items.
						case "OfficeLocations": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Milestones = items.ToArray();
							break;
						}
						// Instant-message containers also use the attributed string parser:
						// ImAddresses, ImAddresses2 and ImAddresses3 fill Phases, Stages and
						// Steps.
						case "ImAddresses": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Phases = items.ToArray();
							break;
						}
						case "ImAddresses2": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Stages = items.ToArray();
							break;
						}
						case "ImAddresses3": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Steps = items.ToArray();
							break;
						}
						// Each postal address container collects PlaceList items from
						// PostalAddressAttributedValue children: BusinessAddresses fills Places,
						// HomeAddresses fills Routes and OtherAddresses fills Regions.
						case "BusinessAddresses": {
							XmlReader subtree = reader.ReadSubtree();
							List<PlaceList> items = new List<PlaceList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PostalAddressAttributedValue") {
										this.attributedAddressParser = AttributedPhysicalAddressParser.GetOrCreate("PostalAddressAttributedValue");
										items.Add(this.attributedAddressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PostalAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Places = items.ToArray();
							break;
						}
						case "HomeAddresses": {
							XmlReader subtree = reader.ReadSubtree();
							List<PlaceList> items = new List<PlaceList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PostalAddressAttributedValue") {
										this.attributedAddressParser = AttributedPhysicalAddressParser.GetOrCreate("PostalAddressAttributedValue");
										items.Add(this.attributedAddressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PostalAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Routes = items.ToArray();
							break;
						}
						case "OtherAddresses": {
							XmlReader subtree = reader.ReadSubtree();
							List<PlaceList> items = new List<PlaceList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "PostalAddressAttributedValue") {
										this.attributedAddressParser = AttributedPhysicalAddressParser.GetOrCreate("PostalAddressAttributedValue");
										items.Add(this.attributedAddressParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "PostalAddressAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Regions = items.ToArray();
							break;
						}
						// Titles, Departments and CompanyNames fill Zones, Areas and Levels. The
						// singular Title, Department and CompanyName cases above write different
						// properties.
						case "Titles": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Zones = items.ToArray();
							break;
						}
						case "Departments": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Areas = items.ToArray();
							break;
						}
						case "CompanyNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Levels = items.ToArray();
							break;
						}
						// Managers, AssistantNames, Professions and SpouseNames fill Grades,
						// Ranks, Scores and Weights.
						case "Managers": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Grades = items.ToArray();
							break;
						}
						case "AssistantNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Ranks = items.ToArray();
							break;
						}
						case "Professions": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Scores = items.ToArray();
							break;
						}
						case "SpouseNames": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Weights = items.ToArray();
							break;
						}
						// The only container read as string-array items: each
						// StringArrayAttributedValue child becomes a RangeList in Ranges, so a
						// child holding several values still yields one array entry.
						case "Children": {
							XmlReader subtree = reader.ReadSubtree();
							List<RangeList> items = new List<RangeList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringArrayAttributedValue") {
										this.stringArrayReader = ValueAttributionReader.GetOrCreate("StringArrayAttributedValue");
										items.Add(this.stringArrayReader.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringArrayAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Ranges = items.ToArray();
							break;
						}
						// Schools and Hobbies fill Limits and Quotas with NameList items.
						case "Schools": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Limits = items.ToArray();
							break;
						}
						case "Hobbies": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Quotas = items.ToArray();
							break;
						}
						// Anniversaries and birthdays are collected as attributed strings, not
						// converted to dates, so no date parsing can fail here, unlike
						// CreationTime.
						case "WeddingAnniversaries": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Thresholds = items.ToArray();
							break;
						}
						case "Birthdays": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Budgets = items.ToArray();
							break;
						}
						// Locations fills Allowances. The singular Location case above writes
						// Token.
						case "Locations": {
							XmlReader subtree = reader.ReadSubtree();
							List<NameList> items = new List<NameList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "StringAttributedValue") {
										this.textParser = AttributedTextParser.GetOrCreate("StringAttributedValue");
										items.Add(this.textParser.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "StringAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Allowances = items.ToArray();
							break;
						}
						// Each ExtendedPropertyAttributedValue child becomes a ConditionList, and
						// the collected items replace Conditions.
						case "ExtendedProperties": {
							XmlReader subtree = reader.ReadSubtree();
							List<ConditionList> items = new List<ConditionList>();
							while (this.HasMoreContent(subtree)) {
								if (reader.NodeType == XmlNodeType.Element) {
									if (subtree.LocalName == "ExtendedPropertyAttributedValue") {
										this.extendedPropertyReader = ValueWithAttributionReader.GetOrCreate("ExtendedPropertyAttributedValue");
										items.Add(this.extendedPropertyReader.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "ExtendedPropertyAttributedValue");
									}
								}
								this.AdvanceReader(subtree);
							}
							persona.Conditions = items.ToArray();
							break;
						}
						// Unknown names are ignored without error, so a child element added to the
						// input format is silently dropped until a case is written for it.
						default:
							break;
					}
				}
				// Moves the outer cursor on after each dispatched or ignored node, but only when
				// HasElementName holds. The loop then repeats while CanReadElement allows, and
				// those two base checks alone decide when reading of this persona stops.
				if (this.HasElementName) {
					this.AdvanceReader(reader);
				}
			} while (this.CanReadElement(reader));
		}
	}
}
