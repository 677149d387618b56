/*
 * Reads an inbox-rule list response from XML into a RuleListResponse, its InboxRule entries, their
 * RuleConditions, and the TimeSpanRecord and IntRangeRecord objects nested in those conditions.
 * Each parser is an ElementReader<T> obtained through its GetOrCreate method, which looks the
 * parser up in ElementObjectRegistry by element name and registers a new one on a miss. Every
 * ReadContent override runs the same loop: move to the content, switch on the current node's
 * LocalName, then advance until CanReadElement reports no more. Nested elements go to a child
 * parser through ReadSubtree and CreateAndRead. Repeated children are gathered into a List and
 * stored as an array, and scalar text is converted with System.Convert or a named choice parser.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AlsaVia.Exchange {

	//--<InboxRulesParser>------

	//===============================================================

	internal class InboxRulesParser : ElementReader<RuleListResponse> {

		//--<fields>------
		ResponseMessageReader2 _mailboxElement = ResponseMessageReader2.GetInstance(null);
		//****************
		RuleParser _inboxRuleElement;
		//==============================================================================
		//--ctor--
		//******
		public InboxRulesParser(string elementName)
			: base(elementName) {
		}
		//******
		//----------------------------------------
		//--<static>--
		//******
		public static InboxRulesParser GetOrCreate(string elementName) {
			// The registry lookup is keyed by element name and parser type, so every call with the
			// same name after the first gets back the instance registered here rather than a new
			// one. Because that instance is shared, the child-parser fields it holds are shared
			// too.
			InboxRulesParser parser = ElementObjectRegistry.FindElement<InboxRulesParser>(elementName);
			if (parser == null) {
				parser = new InboxRulesParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}//******
		//==============================================================================
		//--<override>------
		//******
		public override void ReadContent(XmlReader reader, RuleListResponse response) {
			//----<move_to_content>--
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			//----</move_to_content>-
			do {

				// Attribute nodes are dispatched as well as elements, so an attribute the reader
				// is positioned on is matched by its local name in the same switch as child
				// elements.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {

					XmlReader _outlookRuleBlobExists;
					List<InboxRule> _inboxRules;
					string _item;
					switch (reader.LocalName) {

						case "OutlookRuleBlobExists":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								response.IsTruncated = Convert.ToBoolean(_item);
								response.IsComplete = true;
							}
							break;

						case "InboxRules":
							// ReadSubtree gives a reader bounded by the InboxRules element, so the
							// loop below cannot run past that element's end tag into the rest of
							// the response.
							_outlookRuleBlobExists = reader.ReadSubtree();
							_inboxRules = new List<InboxRule>();
							//----
							while (HasMoreContent(_outlookRuleBlobExists)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_outlookRuleBlobExists.LocalName) {

										case "Rule":
											// The rule parser is fetched from the registry on
											// every Rule element rather than once, and the field
											// only keeps the last instance returned, which is the
											// same registered object each time for the name
											// "Rule".
											_inboxRuleElement = RuleParser.GetOrCreate("Rule");
											// Each Rule gets its own nested subtree reader, so the
											// rule parser sees only that one rule's content.
											// CreateAndRead returns the InboxRule it built, and
											// that rule is appended in document order.
											_inboxRules.Add(_inboxRuleElement.CreateAndRead(_outlookRuleBlobExists.ReadSubtree()));
											SkipAttributesOfElement(reader, "Rule");
											break;

									}
								}

								// The subtree reader is advanced on every pass, including passes
								// on non-Rule nodes, so children with other names are stepped over
								// rather than read.
								AdvanceReader(_outlookRuleBlobExists);
							}
							// The list is created fresh for each InboxRules element, so Rules
							// becomes an empty array, not null, when the element has no Rule
							// children. A second InboxRules element in one response would replace
							// the earlier array.
							response.Rules = _inboxRules.ToArray();
							//----
							break;

						// Any top-level name not handled above is handed, with the same reader and
						// response, to the ResponseMessageReader2 instance created in the field
						// initializer, so shared response-message fields are filled by that reader
						// rather than here.
						default:
							_mailboxElement.ReadContent(reader, response);
							break;
					}

				}

				// The reader is advanced only when HasElementName holds, so the position left by a
				// case above decides whether one more step is taken before the loop condition is
				// checked.
				if (HasElementName)
					AdvanceReader(reader);

			} while (CanReadElement(reader));

		}
		//******

	}

	//===============================================================

	internal class RuleParser : ElementReader<InboxRule> {

		//--<fields>------
		RuleConditionsParser _inboxRuleFilterElement;
		//****************
		RuleActionsReader _inboxRuleActionElement;
		//==============================================================================
		//--ctor--
		//******
		public RuleParser(string elementName)
			: base(elementName) {
		}
		//******
		//----------------------------------------
		//--<static>--
		//******
		public static RuleParser GetOrCreate(string elementName) {
			// "Rule" is the only name InboxRulesParser passes here, so in that path a single
			// RuleParser instance serves every rule in every response.
			RuleParser parser = ElementObjectRegistry.FindElement<RuleParser>(elementName);
			if (parser == null) {
				parser = new RuleParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}//******
		//==============================================================================
		//--<override>------
		//******
		public override void ReadContent(XmlReader reader, InboxRule rule) {
			//----<move_to_content>--
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			//----</move_to_content>-
			do {

				// Names that match no case fall out of the switch with no effect, so unknown rule
				// properties are skipped silently.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {

					string _item;
					switch (reader.LocalName) {

						case "RuleId":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.Name = _item;
							}
							break;

						case "DisplayName":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.Id = _item;
							}
							break;

						// For <Priority>3</Priority>, Read moves to the text node, Value is "3"
						// and Priority becomes 3. Non-numeric text throws FormatException, and a
						// number beyond the Int32 range throws OverflowException. Both escape
						// ReadContent.
						case "Priority":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.Priority = Convert.ToInt32(_item);
							}
							break;

						// Convert.ToBoolean accepts "true" and "false" in any letter case, with
						// surrounding whitespace, so <IsEnabled>true</IsEnabled> sets IsEnabled to
						// true. Text such as "1" throws FormatException. An empty tag like
						// <IsEnabled/> is skipped by the IsEmptyElement check, so IsEnabled keeps
						// whatever value the InboxRule already had.
						case "IsEnabled":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.IsEnabled = Convert.ToBoolean(_item);
							}
							break;

						case "IsNotSupported":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.IsConditionsSet = Convert.ToBoolean(_item);
								rule.IsActionsSet = true;
							}
							break;

						case "IsInError":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								rule.IsExceptionsSet = Convert.ToBoolean(_item);
								rule.IsStopProcessing = true;
							}
							break;

						// The conditions parser is registered under "Conditions" and reads only
						// the subtree of this element. The RuleConditions it returns replaces any
						// Conditions value already on the rule.
						case "Conditions":
							_inboxRuleFilterElement = RuleConditionsParser.GetOrCreate("Conditions");
							rule.Conditions = _inboxRuleFilterElement.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "Conditions");
							break;

						case "Exceptions":
							// The same parser type is registered again under the name
							// "Exceptions", so the registry holds two separate
							// RuleConditionsParser instances, one per element name, and both reuse
							// the same field here.
							_inboxRuleFilterElement = RuleConditionsParser.GetOrCreate("Exceptions");
							rule.Actions = _inboxRuleFilterElement.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "Exceptions");
							break;

						case "Actions":
							_inboxRuleActionElement = RuleActionsReader.GetCached("Actions");
							rule.Exceptions = _inboxRuleActionElement.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "Actions");
							break;

					}

				}

				// The same HasElementName-guarded advance as in InboxRulesParser. It leaves the
				// reader where the next do-while test expects it after a scalar or subtree case.
				if (HasElementName)
					AdvanceReader(reader);

			} while (CanReadElement(reader));

		}
		//******

	}

	//===============================================================

	internal class RuleConditionsParser : ElementReader<RuleConditions> {

		//--<fields>------
		EmailAddressParser _emailAddressElement;
		//****************
		DateRangeParser _dateRangeElement;
		//****************
		SizeRangeParser _sizeRangeElement;
		//==============================================================================
		//--ctor--
		//******
		public RuleConditionsParser(string elementName)
			: base(elementName) {
		}
		//******
		//----------------------------------------
		//--<static>--
		//******
		public static RuleConditionsParser GetOrCreate(string elementName) {
			// Both "Conditions" and "Exceptions" are looked up here, so this method registers one
			// instance for each name on first use.
			RuleConditionsParser parser = ElementObjectRegistry.FindElement<RuleConditionsParser>(elementName);
			if (parser == null) {
				parser = new RuleConditionsParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}//******
		//==============================================================================
		//--<override>------
		//******
		public override void ReadContent(XmlReader reader, RuleConditions conditions) {
			//----<move_to_content>--
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			//----</move_to_content>-
			do {

				// The locals are declared once per node and used by only one case each. _item is
				// the one exception: it is reused by every String list and by the Address cases,
				// and it holds only the most recent text read.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {

					XmlReader _categories;
					List<string> _stringElements;
					string _item;
					XmlReader _containsBodyStrings;
					List<string> _item2;
					XmlReader _containsHeaderStrings;
					List<string> _item3;
					XmlReader _containsRecipientStrings;
					List<string> _item4;
					XmlReader _containsSenderStrings;
					List<string> _item5;
					XmlReader _containsSubjectOrBodyStrings;
					List<string> _item6;
					XmlReader _containsSubjectStrings;
					List<string> _item7;
					string _item8;
					XmlReader _fromAddresses;
					List<MailboxAddress> _emailAddressElements;
					XmlReader _fromConnectedAccounts;
					List<string> _item10;
					string _item16;
					string _item17;
					string _item19;
					string _item20;
					string _item21;
					string _item22;
					string _item23;
					string _item24;
					string _item25;
					string _item26;
					string _item27;
					string _item28;
					string _item29;
					XmlReader _itemClasses;
					List<string> _item32;
					XmlReader _messageClassifications;
					List<string> _item34;
					string _item35;
					string _item36;
					string _item37;
					XmlReader _sentToAddresses;
					List<MailboxAddress> _emailAddressElements2;
					string _item38;
					string _item39;
					string _item40;
					switch (reader.LocalName) {

						case "Categories":
							// A bounded subtree reader over Categories keeps the String loop from
							// consuming siblings such as ContainsBodyStrings that follow this
							// element.
							_categories = reader.ReadSubtree();
							_stringElements = new List<string>();
							//----
							while (HasMoreContent(_categories)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_categories.LocalName) {

										case "String":
											// Read steps from the String start tag to its text
											// node, so for <String>Blue</String> Value is "Blue".
											// An empty <String/> has no text node, so whichever
											// node Read reaches next supplies Value instead.
											_categories.Read();
											_item = _categories.Value;
											_stringElements.Add(_item);
											break;

									}
								}

								AdvanceReader(_categories);
							}
							// Categories is assigned a new array every time this element appears,
							// and an element with no String children yields a zero-length array.
							// The other string-list cases below repeat this pattern with their own
							// list and property.
							conditions.Categories = _stringElements.ToArray();
							//----
							break;

						case "ContainsBodyStrings":
							_containsBodyStrings = reader.ReadSubtree();
							_item2 = new List<string>();
							//----
							while (HasMoreContent(_containsBodyStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsBodyStrings.LocalName) {

										case "String":
											_containsBodyStrings.Read();
											_item = _containsBodyStrings.Value;
											_item2.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsBodyStrings);
							}
							// Body strings are kept in document order and duplicates are not
							// removed, so two identical String children produce two equal entries.
							conditions.ContainsBodyStrings = _item2.ToArray();
							//----
							break;

						case "ContainsHeaderStrings":
							_containsHeaderStrings = reader.ReadSubtree();
							_item3 = new List<string>();
							//----
							while (HasMoreContent(_containsHeaderStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsHeaderStrings.LocalName) {

										case "String":
											_containsHeaderStrings.Read();
											_item = _containsHeaderStrings.Value;
											_item3.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsHeaderStrings);
							}
							conditions.ContainsHeaderStrings = _item3.ToArray();
							//----
							break;

						case "ContainsRecipientStrings":
							_containsRecipientStrings = reader.ReadSubtree();
							_item4 = new List<string>();
							//----
							while (HasMoreContent(_containsRecipientStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsRecipientStrings.LocalName) {

										case "String":
											_containsRecipientStrings.Read();
											_item = _containsRecipientStrings.Value;
											_item4.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsRecipientStrings);
							}
							conditions.ContainsRecipientStrings = _item4.ToArray();
							//----
							break;

						case "ContainsSenderStrings":
							_containsSenderStrings = reader.ReadSubtree();
							_item5 = new List<string>();
							//----
							while (HasMoreContent(_containsSenderStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsSenderStrings.LocalName) {

										case "String":
											_containsSenderStrings.Read();
											_item = _containsSenderStrings.Value;
											_item5.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsSenderStrings);
							}
							conditions.ContainsSenderStrings = _item5.ToArray();
							//----
							break;

						case "ContainsSubjectOrBodyStrings":
							_containsSubjectOrBodyStrings = reader.ReadSubtree();
							_item6 = new List<string>();
							//----
							while (HasMoreContent(_containsSubjectOrBodyStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsSubjectOrBodyStrings.LocalName) {

										case "String":
											_containsSubjectOrBodyStrings.Read();
											_item = _containsSubjectOrBodyStrings.Value;
											_item6.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsSubjectOrBodyStrings);
							}
							conditions.ContainsSubjectOrBodyStrings = _item6.ToArray();
							//----
							break;

						case "ContainsSubjectStrings":
							_containsSubjectStrings = reader.ReadSubtree();
							_item7 = new List<string>();
							//----
							while (HasMoreContent(_containsSubjectStrings)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_containsSubjectStrings.LocalName) {

										case "String":
											_containsSubjectStrings.Read();
											_item = _containsSubjectStrings.Value;
											_item7.Add(_item);
											break;

									}
								}

								AdvanceReader(_containsSubjectStrings);
							}
							conditions.ContainsSubjectStrings = _item7.ToArray();
							//----
							break;

						// The raw text goes to FlaggedForActionTypeParser, and
						// FlaggedForActionSpecified is set only after that call returns. If the
						// call throws, the Specified flag is left as it was.
						case "FlaggedForAction":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item8 = reader.Value;
								// The Specified flag lets a caller tell a value present in the XML
								// apart from the property's default, since an enum's default value
								// is itself a valid value.
								conditions.FlaggedForAction = FlaggedForActionTypeParser.ParseFlaggedForActionType(_item8);
								conditions.FlaggedForActionSpecified = true;
							}
							break;

						// The addresses are parsed into MailboxAddress objects, not plain strings.
						// Each Address child is handed as its own subtree to the registered
						// "Address" parser.
						case "FromAddresses":
							_fromAddresses = reader.ReadSubtree();
							_emailAddressElements = new List<MailboxAddress>();
							//----
							while (HasMoreContent(_fromAddresses)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_fromAddresses.LocalName) {

										case "Address":
											// The address parser is fetched per Address element.
											// The same registered instance serves FromAddresses
											// here and SentToAddresses below, because both use the
											// name "Address".
											_emailAddressElement = EmailAddressParser.GetOrCreate("Address");
											_emailAddressElements.Add(_emailAddressElement.CreateAndRead(_fromAddresses.ReadSubtree()));
											SkipAttributesOfElement(reader, "Address");
											break;

									}
								}

								AdvanceReader(_fromAddresses);
							}
							// When no Address children are present, FromAddresses is set to an
							// empty array, and FromAddresses is never left null once this element
							// appears.
							conditions.FromAddresses = _emailAddressElements.ToArray();
							//----
							break;

						case "FromConnectedAccounts":
							_fromConnectedAccounts = reader.ReadSubtree();
							_item10 = new List<string>();
							//----
							while (HasMoreContent(_fromConnectedAccounts)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_fromConnectedAccounts.LocalName) {

										case "String":
											_fromConnectedAccounts.Read();
											_item = _fromConnectedAccounts.Value;
											_item10.Add(_item);
											break;

									}
								}

								AdvanceReader(_fromConnectedAccounts);
							}
							conditions.FromConnectedAccounts = _item10.ToArray();
							//----
							break;

						// Each boolean condition sets its value and its Specified flag together.
						// For example, <HasAttachments>false</HasAttachments> gives HasAttachments
						// false with HasAttachmentsSpecified true. That is how an explicit false
						// is told apart from an absent element, where both stay untouched.
						case "HasAttachments":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item16 = reader.Value;
								conditions.HasAttachments = Convert.ToBoolean(_item16);
								conditions.HasAttachmentsSpecified = true;
							}
							break;

						// ImportanceChoicesParser turns the text into the Importance value, and
						// ImportanceSpecified is set only after that call returns.
						case "Importance":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item17 = reader.Value;
								conditions.Importance = ImportanceChoicesParser.ParseImportanceChoices(_item17);
								conditions.ImportanceSpecified = true;
							}
							break;

						// The cases from here through IsVoicemail follow the HasAttachments
						// pattern: each skips an empty tag and converts the text with
						// Convert.ToBoolean, so any text other than true or false throws
						// FormatException out of ReadContent.
						case "IsApprovalRequest":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item19 = reader.Value;
								conditions.IsApprovalRequest = Convert.ToBoolean(_item19);
								conditions.IsApprovalRequestSpecified = true;
							}
							break;

						case "IsAutomaticForward":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item20 = reader.Value;
								conditions.IsAutomaticForward = Convert.ToBoolean(_item20);
								conditions.IsAutomaticForwardSpecified = true;
							}
							break;

						case "IsAutomaticReply":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item21 = reader.Value;
								conditions.IsAutomaticReply = Convert.ToBoolean(_item21);
								conditions.IsAutomaticReplySpecified = true;
							}
							break;

						case "IsEncrypted":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item22 = reader.Value;
								conditions.IsEncrypted = Convert.ToBoolean(_item22);
								conditions.IsEncryptedSpecified = true;
							}
							break;

						case "IsMeetingRequest":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item23 = reader.Value;
								conditions.IsMeetingRequest = Convert.ToBoolean(_item23);
								conditions.IsMeetingRequestSpecified = true;
							}
							break;

						case "IsMeetingResponse":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item24 = reader.Value;
								conditions.IsMeetingResponse = Convert.ToBoolean(_item24);
								conditions.IsMeetingResponseSpecified = true;
							}
							break;

						case "IsNDR":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item25 = reader.Value;
								conditions.IsNDR = Convert.ToBoolean(_item25);
								conditions.IsNDRSpecified = true;
							}
							break;

						case "IsPermissionControlled":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item26 = reader.Value;
								conditions.IsPermissionControlled = Convert.ToBoolean(_item26);
								conditions.IsPermissionControlledSpecified = true;
							}
							break;

						case "IsReadReceipt":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item27 = reader.Value;
								conditions.IsReadReceipt = Convert.ToBoolean(_item27);
								conditions.IsReadReceiptSpecified = true;
							}
							break;

						case "IsSigned":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item28 = reader.Value;
								conditions.IsSigned = Convert.ToBoolean(_item28);
								conditions.IsSignedSpecified = true;
							}
							break;

						case "IsVoicemail":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item29 = reader.Value;
								conditions.IsVoicemail = Convert.ToBoolean(_item29);
								conditions.IsVoicemailSpecified = true;
							}
							break;

						case "ItemClasses":
							// ItemClasses is read like the other string lists, so its values are
							// stored exactly as they appear in the String elements, with no
							// trimming or case change beyond what the reader applies.
							_itemClasses = reader.ReadSubtree();
							_item32 = new List<string>();
							//----
							while (HasMoreContent(_itemClasses)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_itemClasses.LocalName) {

										case "String":
											_itemClasses.Read();
											_item = _itemClasses.Value;
											_item32.Add(_item);
											break;

									}
								}

								AdvanceReader(_itemClasses);
							}
							conditions.ItemClasses = _item32.ToArray();
							//----
							break;

						case "MessageClassifications":
							// MessageClassifications is another plain string list. Non-String
							// children are stepped over by the AdvanceReader call at the end of
							// each pass.
							_messageClassifications = reader.ReadSubtree();
							_item34 = new List<string>();
							//----
							while (HasMoreContent(_messageClassifications)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_messageClassifications.LocalName) {

										case "String":
											_messageClassifications.Read();
											_item = _messageClassifications.Value;
											_item34.Add(_item);
											break;

									}
								}

								AdvanceReader(_messageClassifications);
							}
							conditions.MessageClassifications = _item34.ToArray();
							//----
							break;

						// The recipient flags NotSentToMe, SentCcMe, SentOnlyToMe, SentToMe and
						// SentToOrCcMe are independent booleans. Nothing here checks that their
						// combination is consistent, and each is set only when its own element has
						// text.
						case "NotSentToMe":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item35 = reader.Value;
								conditions.NotSentToMe = Convert.ToBoolean(_item35);
								conditions.NotSentToMeSpecified = true;
							}
							break;

						case "SentCcMe":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item36 = reader.Value;
								conditions.SentCcMe = Convert.ToBoolean(_item36);
								conditions.SentCcMeSpecified = true;
							}
							break;

						case "SentOnlyToMe":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item37 = reader.Value;
								conditions.SentOnlyToMe = Convert.ToBoolean(_item37);
								conditions.SentOnlyToMeSpecified = true;
							}
							break;

						case "SentToAddresses":
							// Like FromAddresses, this collects MailboxAddress objects through the
							// shared "Address" parser, but it fills a separate list so the two
							// address arrays never mix.
							_sentToAddresses = reader.ReadSubtree();
							_emailAddressElements2 = new List<MailboxAddress>();
							//----
							while (HasMoreContent(_sentToAddresses)) {

								if (reader.NodeType == XmlNodeType.Element) {

									switch (_sentToAddresses.LocalName) {

										case "Address":
											_emailAddressElement = EmailAddressParser.GetOrCreate("Address");
											_emailAddressElements2.Add(_emailAddressElement.CreateAndRead(_sentToAddresses.ReadSubtree()));
											SkipAttributesOfElement(reader, "Address");
											break;

									}
								}

								AdvanceReader(_sentToAddresses);
							}
							conditions.SentToAddresses = _emailAddressElements2.ToArray();
							//----
							break;

						case "SentToMe":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item38 = reader.Value;
								conditions.SentToMe = Convert.ToBoolean(_item38);
								conditions.SentToMeSpecified = true;
							}
							break;

						case "SentToOrCcMe":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item39 = reader.Value;
								conditions.SentToOrCcMe = Convert.ToBoolean(_item39);
								conditions.SentToOrCcMeSpecified = true;
							}
							break;

						// SensitivityChoicesParser handles the text, and SensitivitySpecified
						// marks the value as present, in the same way as Importance and
						// FlaggedForAction.
						case "Sensitivity":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item40 = reader.Value;
								conditions.Sensitivity = SensitivityChoicesParser.ParseSensitivityChoices(_item40);
								conditions.SensitivitySpecified = true;
							}
							break;

						case "WithinDateRange":
							// The date range is read by a DateRangeParser registered under
							// "WithinDateRange", given only this element's subtree. A fresh
							// TimeSpanRecord from CreateAndRead replaces any earlier one.
							_dateRangeElement = DateRangeParser.GetOrCreate("WithinDateRange");
							conditions.WithinDateRange = _dateRangeElement.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "WithinDateRange");
							break;

						case "WithinSizeRange":
							// The size range uses a SizeRangeParser under "WithinSizeRange" in the
							// same way. Its IntRangeRecord carries separate set-flags, so either
							// bound may be missing.
							_sizeRangeElement = SizeRangeParser.GetOrCreate("WithinSizeRange");
							conditions.WithinSizeRange = _sizeRangeElement.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "WithinSizeRange");
							break;

					}

				}

				// The reader is advanced after a case only when HasElementName holds, as in the
				// other parsers. This keeps the loop from skipping the sibling that follows a
				// subtree case.
				if (HasElementName)
					AdvanceReader(reader);

			} while (CanReadElement(reader));

		}
		//******

	}

	//===============================================================

	internal class DateRangeParser : ElementReader<TimeSpanRecord> {

		//==============================================================================
		//--ctor--
		//******
		public DateRangeParser(string elementName)
			: base(elementName) {
		}
		//******
		//----------------------------------------
		//--<static>--
		//******
		public static DateRangeParser GetOrCreate(string elementName) {
			// DateRangeParser is only ever looked up as "WithinDateRange" in this code, so one
			// instance is registered and reused for every condition set.
			DateRangeParser parser = ElementObjectRegistry.FindElement<DateRangeParser>(elementName);
			if (parser == null) {
				parser = new DateRangeParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}//******
		//==============================================================================
		//--<override>------
		//******
		public override void ReadContent(XmlReader reader, TimeSpanRecord range) {
			//----<move_to_content>--
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			//----</move_to_content>-
			do {

				// Only StartDateTime and EndDateTime are recognised, and any other element or
				// attribute inside the range is ignored.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {

					string _item;
					string _item45;
					switch (reader.LocalName) {

						case "StartDateTime":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								// Convert.ToDateTime parses the text with the current culture's
								// rules, so the same text can give different results on machines
								// with different cultures. Unparseable text throws
								// FormatException. IsStartSet is raised only after a successful
								// parse.
								range.StartTime = Convert.ToDateTime(_item);
								range.IsStartSet = true;
							}
							break;

						case "EndDateTime":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item45 = reader.Value;
								// The end time is stored independently of the start time. Nothing
								// compares the two, so an end earlier than the start is kept as
								// read, and either bound can be present without the other.
								range.EndTime = Convert.ToDateTime(_item45);
								range.IsEndSet = true;
							}
							break;

					}

				}

				// This is the same guarded advance as in the other ReadContent loops, and it is
				// repeated here because every parser owns its own copy of the loop.
				if (HasElementName)
					AdvanceReader(reader);

			} while (CanReadElement(reader));

		}
		//******

	}

	//===============================================================

	internal class SizeRangeParser : ElementReader<IntRangeRecord> {

		//==============================================================================
		//--ctor--
		//******
		public SizeRangeParser(string elementName)
			: base(elementName) {
		}
		//******
		//----------------------------------------
		//--<static>--
		//******
		public static SizeRangeParser GetOrCreate(string elementName) {
			// SizeRangeParser is only looked up as "WithinSizeRange", so a single registered
			// instance reads every size range.
			SizeRangeParser parser = ElementObjectRegistry.FindElement<SizeRangeParser>(elementName);
			if (parser == null) {
				parser = new SizeRangeParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}//******
		//==============================================================================
		//--<override>------
		//******
		public override void ReadContent(XmlReader reader, IntRangeRecord range) {
			//----<move_to_content>--
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			//----</move_to_content>-
			do {

				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {

					string _item;
					string _item47;
					switch (reader.LocalName) {

						// Each bound is read as an Int32 with its own set-flag. For example,
						// <MinimumSize>1024</MinimumSize> gives Minimum 1024 with IsMinimumSet
						// true, and an empty <MinimumSize/> leaves both unchanged.
						case "MinimumSize":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item = reader.Value;
								range.Minimum = Convert.ToInt32(_item);
								range.IsMinimumSet = true;
							}
							break;

						case "MaximumSize":
							if (!reader.IsEmptyElement) {
								reader.Read();
								_item47 = reader.Value;
								// The maximum is converted the same way, so text of 4294967296
								// throws OverflowException, and text with a decimal point such as
								// "10.5" throws FormatException. No check is made that Maximum is
								// at least Minimum.
								range.Maximum = Convert.ToInt32(_item47);
								range.IsMaximumSet = true;
							}
							break;

					}

				}

				// This guarded advance ends the last parser's loop body, and the do-while exits
				// once CanReadElement reports that the range element has no more content.
				if (HasElementName)
					AdvanceReader(reader);

			} while (CanReadElement(reader));

		}
		//******

	}

}
