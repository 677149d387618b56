/*
 * Parses XML responses for mailbox hold, discovery search configuration and mailbox search calls
 * into result objects, with one reader class for each element level. Each reader is fetched
 * through a static GetOrCreate, which reuses an instance from ElementObjectRegistry before it
 * builds a new one. Every ReadContent has the same shape: it positions on the element, loops over
 * the nodes, dispatches on the local name, and then either copies text into a property or hands a
 * ReadSubtree reader to a child reader's CreateAndRead. Top-level response readers pass every name
 * they don't handle to a shared ResponseMessageReader2. List elements are gathered into a List and
 * stored as an array.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a hold response. The MailboxHoldResult child becomes response.HoldInfo, and every
	/// other element is read by the common response-message reader into the same response object.
	/// </summary>
	internal class MailboxHoldResponseReader : ElementReader<HoldResponse> {
		/// <summary>
		/// Obtained once in the constructor through GetInstance(null), and used for every element
		/// that is not MailboxHoldResult.
		/// </summary>
		private ResponseMessageReader2 responseReader;
		/// <summary>
		/// Reassigned each time a MailboxHoldResult element is met, so it holds only the reader
		/// fetched last. This class reads it nowhere else.
		/// </summary>
		private MailboxHoldResultReader holdResultReader;

		public MailboxHoldResponseReader (string elementName) : base (elementName) {
			responseReader = ResponseMessageReader2.GetInstance (null);
		}

		/// <summary>
		/// Returns the reader that FindElement finds for elementName. Only when none is found is a
		/// new one constructed and registered, so repeated calls with the same name can share one
		/// instance.
		/// </summary>
		public static MailboxHoldResponseReader GetOrCreate(string elementName) {
			MailboxHoldResponseReader instance = ElementObjectRegistry.FindElement<MailboxHoldResponseReader> (elementName);
			if (instance == null) {
				instance = new MailboxHoldResponseReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		/// <summary>
		/// Walks the nodes until CanReadElement reports false, and dispatches each element or
		/// attribute node by its local name.
		/// </summary>
		public override void ReadContent (XmlReader reader, HoldResponse response) {
			// When ReadUntilElement returns true, the reader is advanced once more before the
			// first pass of the loop.
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				// Only element and attribute nodes are dispatched. Text, whitespace and end tags
				// fall straight through to the advance step.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null && name == "MailboxHoldResult") {
						this.holdResultReader = MailboxHoldResultReader.GetOrCreate ("MailboxHoldResult");
						// ReadSubtree gives the child reader a view limited to this element and
						// its descendants, so it cannot read past the closing MailboxHoldResult
						// tag. Per XmlReader, once that subtree reader is closed, the outer reader
						// sits on the element's end tag.
						response.HoldInfo = this.holdResultReader.CreateAndRead (reader.ReadSubtree ());
						SkipAttributesOfElement (reader, "MailboxHoldResult");
					}
					else {
						// Any other name is passed on with the outer reader itself, not a subtree,
						// so how far the reader moves is decided by the response-message reader.
						this.responseReader.ReadContent (reader, response);
					}
				}
				// The reader is advanced here only when HasElementName is true. Otherwise the loop
				// condition alone decides whether another pass runs.
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Fills a HoldInfo. HoldId text goes into Id, Query text into Name, and each MailboxHoldStatus
	/// child of MailboxHoldStatuses into the Mailboxes array.
	/// </summary>
	internal class MailboxHoldResultReader : ElementReader<HoldInfo> {
		/// <summary>
		/// Holds the reader last fetched for a MailboxHoldStatus child. It is refreshed through
		/// GetOrCreate on every match.
		/// </summary>
		private MailboxHoldStatusReader holdStatusReader;

		public MailboxHoldResultReader (string elementName) : base (elementName) {
		}

		public static MailboxHoldResultReader GetOrCreate(string elementName) {
			MailboxHoldResultReader instance = ElementObjectRegistry.FindElement<MailboxHoldResultReader> (elementName);
			if (instance == null) {
				instance = new MailboxHoldResultReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, HoldInfo holdInfo) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						// The nested negated checks form a three-way dispatch: HoldId, then Query,
						// then MailboxHoldStatuses. Any other name is ignored.
						if (!(name == "HoldId")) {
							if (!(name == "Query")) {
								if (name == "MailboxHoldStatuses") {
									// The list is walked through a subtree reader, so the loop
									// stops at the closing MailboxHoldStatuses tag. An empty list
									// still yields a zero-length array, not null.
									XmlReader subtree = reader.ReadSubtree ();
									List<HoldMailbox> items = new List<HoldMailbox> ();
									// Each pass reads one child through its own nested subtree and
									// then advances the subtree reader. Elements with other names
									// are passed over without error.
									while (HasMoreContent (subtree)) {
										if (reader.NodeType == XmlNodeType.Element) {
											string childLocalName = subtree.LocalName;
											string childName = childLocalName;
											if (childLocalName != null && childName == "MailboxHoldStatus") {
												this.holdStatusReader = MailboxHoldStatusReader.GetOrCreate ("MailboxHoldStatus");
												items.Add (this.holdStatusReader.CreateAndRead (subtree.ReadSubtree ()));
												SkipAttributesOfElement (reader, "MailboxHoldStatus");
											}
										}
										AdvanceReader (subtree);
									}
									// Mailboxes is replaced, not appended to, so a second
									// MailboxHoldStatuses element would overwrite the array built
									// from the first.
									holdInfo.Mailboxes = items.ToArray ();
								}
							}
							else if (!reader.IsEmptyElement) {
								// For a non-empty element, Read steps onto its first child node,
								// and that node's Value is the text. The IsEmptyElement check
								// stops a self-closing Query element from reading the next node,
								// so Name keeps its previous value.
								reader.Read ();
								string value = reader.Value;
								holdInfo.Name = value;
							}
						}
						else if (!reader.IsEmptyElement) {
							// HoldId text becomes Id. An empty HoldId leaves Id unchanged.
							reader.Read ();
							string value = reader.Value;
							holdInfo.Id = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Maps one MailboxHoldStatus element onto a HoldMailbox. Mailbox text goes to Address, Status
	/// goes through HoldStatusTypeParser to Status, and AdditionalInfo text goes to Message.
	/// </summary>
	internal class MailboxHoldStatusReader : ElementReader<HoldMailbox> {
		public MailboxHoldStatusReader (string elementName) : base (elementName) {
		}

		public static MailboxHoldStatusReader GetOrCreate(string elementName) {
			MailboxHoldStatusReader instance = ElementObjectRegistry.FindElement<MailboxHoldStatusReader> (elementName);
			if (instance == null) {
				instance = new MailboxHoldStatusReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		/// <summary>
		/// Follows the same loop as the other readers, so unknown children are stepped over and not
		/// reported.
		/// </summary>
		public override void ReadContent (XmlReader reader, HoldMailbox mailbox) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						if (!(name == "Mailbox")) {
							if (!(name == "Status")) {
								// AdditionalInfo is the last branch, and its emptiness check is
								// part of the same condition. An empty AdditionalInfo is therefore
								// treated like an unknown name.
								if ((name == "AdditionalInfo") && !reader.IsEmptyElement) {
									reader.Read ();
									string value = reader.Value;
									mailbox.Message = value;
								}
							}
							else if (!reader.IsEmptyElement) {
								reader.Read ();
								string input = reader.Value;
								// Status text is converted by HoldStatusTypeParser instead of
								// being stored as text. How an unrecognised value is handled
								// depends on that parser.
								mailbox.Status = HoldStatusTypeParser.ParseHoldStatusType (input);
							}
						}
						else if (!reader.IsEmptyElement) {
							// Mailbox text is stored as the Address of this entry.
							reader.Read ();
							string value = reader.Value;
							mailbox.Address = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Uses the same dispatch as MailboxHoldResponseReader but fills a HoldStatusResponse.
	/// MailboxHoldResult goes to response.HoldInfo, and everything else goes to the
	/// response-message reader.
	/// </summary>
	internal class HoldOnMailboxesResponseReader : ElementReader<HoldStatusResponse> {
		/// <summary>
		/// Fetched once in the constructor and shared by every non-result element this reader
		/// meets.
		/// </summary>
		private ResponseMessageReader2 responseReader;
		private MailboxHoldResultReader holdResultReader;

		public HoldOnMailboxesResponseReader (string elementName) : base (elementName) {
			responseReader = ResponseMessageReader2.GetInstance (null);
		}

		public static HoldOnMailboxesResponseReader GetOrCreate(string elementName) {
			HoldOnMailboxesResponseReader instance = ElementObjectRegistry.FindElement<HoldOnMailboxesResponseReader> (elementName);
			if (instance == null) {
				instance = new HoldOnMailboxesResponseReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, HoldStatusResponse response) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null && name == "MailboxHoldResult") {
						// Uses the same MailboxHoldResultReader lookup as the hold response
						// reader, so both response types parse the result element identically.
						this.holdResultReader = MailboxHoldResultReader.GetOrCreate ("MailboxHoldResult");
						response.HoldInfo = this.holdResultReader.CreateAndRead (reader.ReadSubtree ());
						SkipAttributesOfElement (reader, "MailboxHoldResult");
					}
					else {
						this.responseReader.ReadContent (reader, response);
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Reads a response whose DiscoverySearchConfigurations list becomes response.Mailboxes, with
	/// one MailboxSearchEntry for each DiscoverySearchConfiguration child.
	/// </summary>
	internal class DiscoverySearchConfigurationsResponseReader : ElementReader<MailboxSearchResponse2> {
		private ResponseMessageReader2 responseReader;
		private DiscoverySearchConfigurationReader configurationReader;

		public DiscoverySearchConfigurationsResponseReader (string elementName) : base (elementName) {
			responseReader = ResponseMessageReader2.GetInstance (null);
		}

		public static DiscoverySearchConfigurationsResponseReader GetOrCreate(string elementName) {
			DiscoverySearchConfigurationsResponseReader instance = ElementObjectRegistry.FindElement<DiscoverySearchConfigurationsResponseReader> (elementName);
			if (instance == null) {
				instance = new DiscoverySearchConfigurationsResponseReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, MailboxSearchResponse2 response) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					// Only the list element is handled here. Every other element is handed to the
					// response-message reader with the outer reader.
					if (localName != null && name == "DiscoverySearchConfigurations") {
						XmlReader subtree = reader.ReadSubtree ();
						List<MailboxSearchEntry> items = new List<MailboxSearchEntry> ();
						// Each pass reads one configuration through a nested subtree and then
						// advances the list's subtree reader.
						while (HasMoreContent (subtree)) {
							if (reader.NodeType == XmlNodeType.Element) {
								string childLocalName = subtree.LocalName;
								string childName = childLocalName;
								if (childLocalName != null && childName == "DiscoverySearchConfiguration") {
									this.configurationReader = DiscoverySearchConfigurationReader.GetOrCreate ("DiscoverySearchConfiguration");
									items.Add (this.configurationReader.CreateAndRead (subtree.ReadSubtree ()));
									SkipAttributesOfElement (reader, "DiscoverySearchConfiguration");
								}
							}
							AdvanceReader (subtree);
						}
						// An empty DiscoverySearchConfigurations element gives Mailboxes a
						// zero-length array. If the element is absent, Mailboxes is never
						// assigned.
						response.Mailboxes = items.ToArray ();
					}
					else {
						this.responseReader.ReadContent (reader, response);
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Maps one DiscoverySearchConfiguration onto a MailboxSearchEntry by element name. SearchId
	/// goes to Address, SearchQuery to DisplayName, InPlaceHoldIdentity to Error,
	/// ManagedByOrganization to Status, Language to Message, and the SearchableMailboxes list to
	/// Folders.
	/// </summary>
	internal class DiscoverySearchConfigurationReader : ElementReader<MailboxSearchEntry> {
		/// <summary>
		/// Holds the reader last fetched for a SearchableMailbox child. It is refreshed on every
		/// match.
		/// </summary>
		private SearchableMailboxReader mailboxReader;

		public DiscoverySearchConfigurationReader (string elementName) : base (elementName) {
		}

		public static DiscoverySearchConfigurationReader GetOrCreate(string elementName) {
			DiscoverySearchConfigurationReader instance = ElementObjectRegistry.FindElement<DiscoverySearchConfigurationReader> (elementName);
			if (instance == null) {
				instance = new DiscoverySearchConfigurationReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, MailboxSearchEntry entry) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						// Six names are checked through nested negations. Each name reaches
						// exactly one branch, and unknown names do nothing.
						if (!(name == "SearchId")) {
							if (!(name == "SearchQuery")) {
								if (!(name == "SearchableMailboxes")) {
									if (!(name == "InPlaceHoldIdentity")) {
										if (!(name == "ManagedByOrganization")) {
											// Language is tested last, together with its emptiness
											// check, so an empty Language element stores nothing.
											if ((name == "Language") && !reader.IsEmptyElement) {
												reader.Read ();
												string value = reader.Value;
												entry.Message = value;
											}
										}
										else if (!reader.IsEmptyElement) {
											reader.Read ();
											string value = reader.Value;
											entry.Status = value;
										}
									}
									else if (!reader.IsEmptyElement) {
										reader.Read ();
										string value = reader.Value;
										entry.Error = value;
									}
								}
								else {
									// Each SearchableMailbox child is read by
									// SearchableMailboxReader into a MailboxFolderEntry. Other
									// children of the list are skipped.
									XmlReader subtree = reader.ReadSubtree ();
									List<MailboxFolderEntry> items = new List<MailboxFolderEntry> ();
									while (HasMoreContent (subtree)) {
										if (reader.NodeType == XmlNodeType.Element) {
											string childLocalName = subtree.LocalName;
											string childName = childLocalName;
											if (childLocalName != null && childName == "SearchableMailbox") {
												this.mailboxReader = SearchableMailboxReader.GetOrCreate ("SearchableMailbox");
												items.Add (this.mailboxReader.CreateAndRead (subtree.ReadSubtree ()));
												SkipAttributesOfElement (reader, "SearchableMailbox");
											}
										}
										AdvanceReader (subtree);
									}
									// Folders is replaced by the array built from this list. Zero
									// children give an empty array.
									entry.Folders = items.ToArray ();
								}
							}
							else if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								entry.DisplayName = value;
							}
						}
						else if (!reader.IsEmptyElement) {
							reader.Read ();
							string value = reader.Value;
							entry.Address = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Maps one SearchableMailbox onto a MailboxFolderEntry. Guid goes to Path, PrimarySmtpAddress
	/// to Name, IsExternalMailbox to IsIncluded, ExternalEmailAddress to Id, DisplayName to
	/// ParentId, IsMembershipGroup to IsHidden, and ReferenceId to Type.
	/// </summary>
	internal class SearchableMailboxReader : ElementReader<MailboxFolderEntry> {
		public SearchableMailboxReader (string elementName) : base (elementName) {
		}

		public static SearchableMailboxReader GetOrCreate(string elementName) {
			SearchableMailboxReader instance = ElementObjectRegistry.FindElement<SearchableMailboxReader> (elementName);
			if (instance == null) {
				instance = new SearchableMailboxReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, MailboxFolderEntry entry) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						// Seven names are checked in a nested chain. Only the two flag elements
						// are converted; the rest are stored as text.
						if (!(name == "Guid")) {
							if (!(name == "PrimarySmtpAddress")) {
								if (!(name == "IsExternalMailbox")) {
									if (!(name == "ExternalEmailAddress")) {
										if (!(name == "DisplayName")) {
											if (!(name == "IsMembershipGroup")) {
												if ((name == "ReferenceId") && !reader.IsEmptyElement) {
													reader.Read ();
													string value = reader.Value;
													entry.Type = value;
												}
											}
											else if (!reader.IsEmptyElement) {
												reader.Read ();
												string value = reader.Value;
												// Convert.ToBoolean parses with Boolean rules.
												// "true" or "False" in any letter case works, but a
												// value such as "1" throws FormatException, and
												// nothing here catches it.
												entry.IsHidden = Convert.ToBoolean (value);
											}
										}
										else if (!reader.IsEmptyElement) {
											reader.Read ();
											string value = reader.Value;
											entry.ParentId = value;
										}
									}
									else if (!reader.IsEmptyElement) {
										reader.Read ();
										string value = reader.Value;
										entry.Id = value;
									}
								}
								else if (!reader.IsEmptyElement) {
									reader.Read ();
									string value = reader.Value;
									// IsExternalMailbox is parsed with the same Convert.ToBoolean
									// rules, so it accepts and rejects the same forms.
									entry.IsIncluded = Convert.ToBoolean (value);
								}
							}
							else if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								entry.Name = value;
							}
						}
						else if (!reader.IsEmptyElement) {
							reader.Read ();
							string value = reader.Value;
							entry.Path = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Top level of a mailbox search response. SearchMailboxesResult is parsed into
	/// response.Result, and other elements go to the response-message reader.
	/// </summary>
	internal class SearchMailboxesResponseReader : ElementReader<SearchResponse> {
		private ResponseMessageReader2 responseReader;
		private SearchMailboxesResultReader resultReader;

		public SearchMailboxesResponseReader (string elementName) : base (elementName) {
			responseReader = ResponseMessageReader2.GetInstance (null);
		}

		public static SearchMailboxesResponseReader GetOrCreate(string elementName) {
			SearchMailboxesResponseReader instance = ElementObjectRegistry.FindElement<SearchMailboxesResponseReader> (elementName);
			if (instance == null) {
				instance = new SearchMailboxesResponseReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, SearchResponse response) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null && name == "SearchMailboxesResult") {
						this.resultReader = SearchMailboxesResultReader.GetOrCreate ("SearchMailboxesResult");
						// The result reader gets a subtree limited to SearchMailboxesResult, so
						// its loop cannot consume the sibling elements handled below.
						response.Result = this.resultReader.CreateAndRead (reader.ReadSubtree ());
						SkipAttributesOfElement (reader, "SearchMailboxesResult");
					}
					else {
						this.responseReader.ReadContent (reader, response);
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Fills a SearchResult from one SearchMailboxesResult element, using a switch on the local
	/// name. Each of the six list elements gets its own child reader, and scalar elements are
	/// parsed with Convert.
	/// </summary>
	internal class SearchMailboxesResultReader : ElementReader<SearchResult> {
		/// <summary>
		/// Each of these fields holds the reader last fetched for its list, refreshed by
		/// GetOrCreate on every matching child.
		/// </summary>
		private MailboxQueryReader mailboxQueryReader;
		private KeywordStatisticsReader keywordStatReader;
		private MessageReader3 previewItemReader;
		private FailedMailboxReader failedMailboxReader;
		private NameValuePairReader refinerReader;
		private MailboxStatisticsReader mailboxStatReader;

		public SearchMailboxesResultReader (string elementName) : base (elementName) {
		}

		public static SearchMailboxesResultReader GetOrCreate(string elementName) {
			SearchMailboxesResultReader instance = ElementObjectRegistry.FindElement<SearchMailboxesResultReader> (elementName);
			if (instance == null) {
				instance = new SearchMailboxesResultReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, SearchResult result) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					// A name that matches no case leaves the switch with nothing stored.
					switch (reader.LocalName) {
						// Every list case builds a fresh List, so a repeated list element replaces
						// the earlier array instead of extending it.
						case "SearchQueries": {
								XmlReader subtree = reader.ReadSubtree ();
								List<SearchMailboxResult> items = new List<SearchMailboxResult> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "MailboxQuery") {
											this.mailboxQueryReader = MailboxQueryReader.GetOrCreate ("MailboxQuery");
											items.Add (this.mailboxQueryReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "MailboxQuery");
										}
									}
									AdvanceReader (subtree);
								}
								// MailboxQuery entries become SearchMailboxResult values in
								// Mailboxes, or a zero-length array when the list is empty.
								result.Mailboxes = items.ToArray ();
								break;
							}

						case "ResultType":
							if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								// ResultType text is converted by SearchResultTypeParser into
								// Status.
								result.Status = SearchResultTypeParser.ParseSearchResultType (value);
							}
							break;

						case "ItemCount":
							if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								// ItemCount is parsed as a 64-bit count. For example, "12345"
								// gives 12345, non-numeric text throws FormatException, and a
								// value beyond Int64 throws OverflowException.
								result.TotalItems = Convert.ToInt64 (value);
							}
							break;

						case "Size":
							if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								// Size text is stored in IndexedItems, and PageItemSize further
								// down is stored in Size. Each name writes exactly that property.
								result.IndexedItems = Convert.ToInt64 (value);
							}
							break;

						case "PageItemCount":
							if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								// PageItemCount is parsed as Int32, unlike the other counts. A
								// value above 2147483647, such as "3000000000", throws
								// OverflowException.
								result.PageCount = Convert.ToInt32 (value);
							}
							break;

						case "PageItemSize":
							if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								result.Size = Convert.ToInt64 (value);
							}
							break;

						case "KeywordStats": {
								XmlReader subtree = reader.ReadSubtree ();
								List<SourceInfo> items = new List<SourceInfo> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "KeywordStat") {
											this.keywordStatReader = KeywordStatisticsReader.GetOrCreate ("KeywordStat");
											// Each KeywordStat child is read by
											// KeywordStatisticsReader into a SourceInfo and
											// collected into Sources.
											items.Add (this.keywordStatReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "KeywordStat");
										}
									}
									AdvanceReader (subtree);
								}
								result.Sources = items.ToArray ();
								break;
							}

						case "Items": {
								XmlReader subtree = reader.ReadSubtree ();
								List<SearchItem> items = new List<SearchItem> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "SearchPreviewItem") {
											// Preview items are read by MessageReader3, fetched
											// under the SearchPreviewItem name, and collected into
											// Items.
											this.previewItemReader = MessageReader3.GetOrCreate ("SearchPreviewItem");
											items.Add (this.previewItemReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "SearchPreviewItem");
										}
									}
									AdvanceReader (subtree);
								}
								result.Items = items.ToArray ();
								break;
							}

						case "FailedMailboxes": {
								XmlReader subtree = reader.ReadSubtree ();
								List<IndexError> items = new List<IndexError> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "FailedMailbox") {
											this.failedMailboxReader = FailedMailboxReader.GetOrCreate ("FailedMailbox");
											items.Add (this.failedMailboxReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "FailedMailbox");
										}
									}
									AdvanceReader (subtree);
								}
								// FailedMailbox entries become IndexError values in Errors.
								result.Errors = items.ToArray ();
								break;
							}

						case "Refiners": {
								XmlReader subtree = reader.ReadSubtree ();
								List<StatisticEntry> items = new List<StatisticEntry> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "Refiner") {
											this.refinerReader = NameValuePairReader.GetOrCreate ("Refiner");
											items.Add (this.refinerReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "Refiner");
										}
									}
									AdvanceReader (subtree);
								}
								// Refiner children are read as name-value pairs into Statistics.
								result.Statistics = items.ToArray ();
								break;
							}

						case "MailboxStats": {
								XmlReader subtree = reader.ReadSubtree ();
								List<RangeEntry> items = new List<RangeEntry> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "MailboxStat") {
											this.mailboxStatReader = MailboxStatisticsReader.GetOrCreate ("MailboxStat");
											items.Add (this.mailboxStatReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "MailboxStat");
										}
									}
									AdvanceReader (subtree);
								}
								// MailboxStat entries become RangeEntry values in Ranges.
								result.Ranges = items.ToArray ();
								break;
							}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Maps one MailboxQuery. Query text goes to Address, and each MailboxSearchScope under
	/// MailboxSearchScopes goes into the Locations array.
	/// </summary>
	internal class MailboxQueryReader : ElementReader<SearchMailboxResult> {
		private MailboxSearchScopeReader searchScopeReader;

		public MailboxQueryReader (string elementName) : base (elementName) {
		}

		public static MailboxQueryReader GetOrCreate(string elementName) {
			MailboxQueryReader instance = ElementObjectRegistry.FindElement<MailboxQueryReader> (elementName);
			if (instance == null) {
				instance = new MailboxQueryReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, SearchMailboxResult mailboxResult) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						// Two-way dispatch: Query first, then MailboxSearchScopes. Any other name
						// is ignored.
						if (!(name == "Query")) {
							if (name == "MailboxSearchScopes") {
								XmlReader subtree = reader.ReadSubtree ();
								List<SearchLocation> items = new List<SearchLocation> ();
								while (HasMoreContent (subtree)) {
									if (reader.NodeType == XmlNodeType.Element) {
										string childLocalName = subtree.LocalName;
										string childName = childLocalName;
										if (childLocalName != null && childName == "MailboxSearchScope") {
											this.searchScopeReader = MailboxSearchScopeReader.GetOrCreate ("MailboxSearchScope");
											items.Add (this.searchScopeReader.CreateAndRead (subtree.ReadSubtree ()));
											SkipAttributesOfElement (reader, "MailboxSearchScope");
										}
									}
									AdvanceReader (subtree);
								}
								// Locations is replaced with this list's array. An empty
								// MailboxSearchScopes element gives a zero-length array.
								mailboxResult.Locations = items.ToArray ();
							}
						}
						else if (!reader.IsEmptyElement) {
							reader.Read ();
							string value = reader.Value;
							mailboxResult.Address = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Maps one MailboxSearchScope onto a SearchLocation. Mailbox text goes to Name, SearchScope
	/// goes through MailboxSearchLocationTypeParser to LocationType, and ExtendedAttribute children
	/// go to Values.
	/// </summary>
	internal class MailboxSearchScopeReader : ElementReader<SearchLocation> {
		private ExtendedAttributeReader extendedAttributeReader;

		public MailboxSearchScopeReader (string elementName) : base (elementName) {
		}

		public static MailboxSearchScopeReader GetOrCreate(string elementName) {
			MailboxSearchScopeReader instance = ElementObjectRegistry.FindElement<MailboxSearchScopeReader> (elementName);
			if (instance == null) {
				instance = new MailboxSearchScopeReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, SearchLocation location) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						if (!(name == "Mailbox")) {
							if (!(name == "SearchScope")) {
								if (name == "ExtendedAttributes") {
									XmlReader subtree = reader.ReadSubtree ();
									List<SearchValue> items = new List<SearchValue> ();
									// Each ExtendedAttribute child is read through its own nested
									// subtree into a SearchValue. Other children are stepped over.
									while (HasMoreContent (subtree)) {
										if (reader.NodeType == XmlNodeType.Element) {
											string childLocalName = subtree.LocalName;
											string childName = childLocalName;
											if (childLocalName != null && childName == "ExtendedAttribute") {
												this.extendedAttributeReader = ExtendedAttributeReader.GetOrCreate ("ExtendedAttribute");
												items.Add (this.extendedAttributeReader.CreateAndRead (subtree.ReadSubtree ()));
												SkipAttributesOfElement (reader, "ExtendedAttribute");
											}
										}
										AdvanceReader (subtree);
									}
									location.Values = items.ToArray ();
								}
							}
							else if (!reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								// SearchScope text is converted by
								// MailboxSearchLocationTypeParser. How an unknown value is handled
								// depends on that parser.
								location.LocationType = MailboxSearchLocationTypeParser.ParseMailboxSearchLocationType (value);
							}
						}
						else if (!reader.IsEmptyElement) {
							reader.Read ();
							string value = reader.Value;
							location.Name = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}

	/// <summary>
	/// Reads one ExtendedAttribute as a key-value pair: Name text goes to Key and Value text goes
	/// to Value.
	/// </summary>
	internal class ExtendedAttributeReader : ElementReader<SearchValue> {
		public ExtendedAttributeReader (string elementName) : base (elementName) {
		}

		public static ExtendedAttributeReader GetOrCreate(string elementName) {
			ExtendedAttributeReader instance = ElementObjectRegistry.FindElement<ExtendedAttributeReader> (elementName);
			if (instance == null) {
				instance = new ExtendedAttributeReader (elementName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader reader, SearchValue searchValue) {
			if (ReadUntilElement (reader)) {
				AdvanceReader (reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null) {
						if (!(name == "Name")) {
							// Name and Value each keep their previous contents when the element is
							// empty or absent. If a name repeats inside one attribute, the value
							// read last wins.
							if (name == "Value" && !reader.IsEmptyElement) {
								reader.Read ();
								string value = reader.Value;
								searchValue.Value = value;
							}
						}
						else if (!reader.IsEmptyElement) {
							reader.Read ();
							string value = reader.Value;
							searchValue.Key = value;
						}
					}
				}
				if (HasElementName) {
					AdvanceReader (reader);
				}
			} while (CanReadElement (reader));
		}
	}
}
