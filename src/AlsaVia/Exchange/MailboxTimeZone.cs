/*
 * Reads time zone, transition and meeting-related XML into model objects, with one reader class
 * per element type. Each reader is obtained through GetOrCreate, which returns the instance
 * already registered for that type and name or builds and registers a new one. Instances are
 * therefore shared, and their cached child-reader fields are reused across calls. Every
 * ReadContent runs the same loop: visit each element or attribute node, switch on its local name,
 * then either convert text into a target property or pass a subtree to a nested reader's
 * CreateAndRead. Absolute and recurring transition readers hand names they do not handle down to
 * shared fallback readers, ending at TransitionReader.
 */
using System;
using System.Xml;
using System.Collections.Generic;


namespace AlsaVia.Exchange {

/// <summary>
/// Fills only the original start of a deleted occurrence; any other element or attribute name
/// passes through the switch without effect.
/// </summary>
internal class StartReader : ElementReader<DeletedOccurrenceInfo> {
	public StartReader(string name) : base(name) {
	}
	/// <summary>
	/// Looks up the registry first, so repeated calls with the same name return the one registered
	/// instance instead of building new readers each time.
	/// </summary>
	public static StartReader GetOrCreate(string name) {
		StartReader instance = ElementObjectRegistry.FindElement<StartReader>(name);
		if (instance == null) {
			instance = new StartReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, DeletedOccurrenceInfo target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		// The do-while body always runs once, so the node the reader sits on after the optional
		// advance is inspected even if CanReadElement would already return false.
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "Start":
						// A self-closing <Start/> has no text child, so OriginalStart keeps its
						// previous value. An element with open and close tags but no text sends
						// Read onto the end tag, whose Value is empty, and Convert.ToDateTime then
						// throws FormatException.
						if (reader.IsEmptyElement)
							break;
						// Read moves onto the text child whose Value holds the content.
						// Convert.ToDateTime parses with the current culture, so one string can
						// yield different dates under different culture settings.
						reader.Read();
						value = reader.Value;
						target.OriginalStart = Convert.ToDateTime(value);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads a time zone element into a MeetingInfo. Standard and Daylight rules go to two
/// TimeZoneRuleReader instances registered under those names, and their results are stored in two
/// separate properties.
/// </summary>
internal class TimeZoneReader : ElementReader<MeetingInfo> {
	/// <summary>
	/// Holds whichever rule reader was fetched last; because this instance is shared through the
	/// registry, the field is overwritten on each Standard or Daylight element rather than
	/// belonging to one call.
	/// </summary>
	private TimeZoneRuleReader ruleReader;
	public TimeZoneReader(string name) : base(name) {
	}
	public static TimeZoneReader GetOrCreate(string name) {
		TimeZoneReader instance = ElementObjectRegistry.FindElement<TimeZoneReader>(name);
		if (instance == null) {
			instance = new TimeZoneReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, MeetingInfo target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "BaseOffset":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Uid = value;
						break;
					case "Standard":
						ruleReader = TimeZoneRuleReader.GetOrCreate("Standard");
						// ReadSubtree limits the nested reader to this element and its
						// descendants, so the rule reader cannot consume nodes past the closing
						// Standard tag.
						target.Sender = ruleReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Standard");
						break;
					case "Daylight":
						ruleReader = TimeZoneRuleReader.GetOrCreate("Daylight");
						target.Recipient = ruleReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Daylight");
						break;
					case "TimeZoneName":
						// ReadContentAsString reads the content at the current node, for example
						// an attribute's value when TimeZoneName arrives as an attribute.
						target.Message = reader.ReadContentAsString();
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads one Standard or Daylight rule into a MeetingParticipant. Both RelativeYearlyRecurrence and
/// AbsoluteDate write to Value, so when both are present the one later in the document wins.
/// </summary>
internal class TimeZoneRuleReader : ElementReader<MeetingParticipant> {
	/// <summary>
	/// Shared recurrence reader, refetched from the registry on each RelativeYearlyRecurrence
	/// element.
	/// </summary>
	private RelativeYearlyReader recurrenceReader;

	public TimeZoneRuleReader(string name) : base(name) {
	}

	public static TimeZoneRuleReader GetOrCreate(string name) {
		TimeZoneRuleReader instance = ElementObjectRegistry.FindElement<TimeZoneRuleReader>(name);
		if (instance == null) {
			instance = new TimeZoneRuleReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, MeetingParticipant target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "RelativeYearlyRecurrence":
						recurrenceReader = RelativeYearlyReader.GetOrCreate("RelativeYearlyRecurrence");
						target.Value = recurrenceReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "RelativeYearlyRecurrence");
						break;
					case "Offset":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Address = value;
						break;
					case "AbsoluteDate":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Value = Convert.ToDateTime(value);
						break;
					case "Time":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						// Time is parsed as a full DateTime; a bare time-of-day string such as
						// 02:00:00 gets the current date attached by Convert.ToDateTime.
						target.Timestamp = Convert.ToDateTime(value);
						break;
					case "TimeZoneName":
						target.Kind = reader.ReadContentAsString();
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads a time zone definition. Periods and TransitionsGroups are wrapper elements whose children
/// are collected into arrays. A single Transitions element is read as one group by a
/// TransitionsGroupReader registered under the name Transitions, kept apart from the one named
/// TransitionsGroup.
/// </summary>
internal class TimeZoneTransitionsReader : ElementReader<TimezoneDefinition> {
	/// <summary>
	/// Cached child readers; like every field on these shared instances, they are replaced on each
	/// use rather than kept per call.
	/// </summary>
	private PeriodReader periodReader;
	private TransitionsGroupReader groupReader;
	public TimeZoneTransitionsReader(string name) : base(name) {
	}
	public static TimeZoneTransitionsReader GetOrCreate(string name) {
		TimeZoneTransitionsReader instance = ElementObjectRegistry.FindElement<TimeZoneTransitionsReader>(name);
		if (instance == null) {
			instance = new TimeZoneTransitionsReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, TimezoneDefinition target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				XmlReader periodsSubtree;
				List<TimezonePeriod> periods;
				XmlReader groupsSubtree;
				List<TransitionGroup> groups;
				switch (reader.LocalName) {
					case "Periods":
						// The wrapper is walked through its own subtree reader, and each Period
						// child is read through a further nested subtree. If no Period is found,
						// the list stays empty and the target still receives a zero-length array,
						// not null.
						periodsSubtree = reader.ReadSubtree();
						periods = new List<TimezonePeriod>();
						while (HasMoreContent(periodsSubtree)) {
							if (reader.NodeType == XmlNodeType.Element) {
								switch (periodsSubtree.LocalName) {
									case "Period":
										periodReader = PeriodReader.GetOrCreate("Period");
										periods.Add(periodReader.CreateAndRead(periodsSubtree.ReadSubtree()));
										SkipAttributesOfElement(reader, "Period");
										break;
								}
							}
							AdvanceReader(periodsSubtree);
						}
						// Assigns a new array, replacing any earlier Periods value instead of
						// merging with it.
						target.Periods = periods.ToArray();
						break;
					case "TransitionsGroups":
						groupsSubtree = reader.ReadSubtree();
						groups = new List<TransitionGroup>();
						while (HasMoreContent(groupsSubtree)) {
							if (reader.NodeType == XmlNodeType.Element) {
								switch (groupsSubtree.LocalName) {
									case "TransitionsGroup":
										groupReader = TransitionsGroupReader.GetOrCreate("TransitionsGroup");
										groups.Add(groupReader.CreateAndRead(groupsSubtree.ReadSubtree()));
										SkipAttributesOfElement(reader, "TransitionsGroup");
										break;
								}
							}
							AdvanceReader(groupsSubtree);
						}
						// As with Periods, the groups array replaces what was there; a wrapper
						// with no TransitionsGroup children leaves Transitions as an empty array.
						target.Transitions = groups.ToArray();
						break;
					case "Transitions":
						groupReader = TransitionsGroupReader.GetOrCreate("Transitions");
						// The same TransitionsGroupReader type handles this single element, so a
						// lone Transitions block and each TransitionsGroup entry share one parsing
						// path.
						target.GroupTransition = groupReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Transitions");
						break;
					case "Id":
						target.Id = reader.ReadContentAsString();
						break;
					case "Name":
						target.Name = reader.ReadContentAsString();
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads the three string fields of one period into a TimezonePeriod, each taken with
/// ReadContentAsString at the current node.
/// </summary>
internal class PeriodReader : ElementReader<TimezonePeriod> {
	public PeriodReader(string name) : base(name) {
	}
	public static PeriodReader GetOrCreate(string name) {
		PeriodReader instance = ElementObjectRegistry.FindElement<PeriodReader>(name);
		if (instance == null) {
			instance = new PeriodReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, TimezonePeriod target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				switch (reader.LocalName) {
					case "Bias":
						target.Id = reader.ReadContentAsString();
						break;
					case "Name":
						target.Name = reader.ReadContentAsString();
						break;
					case "Id":
						target.Bias = reader.ReadContentAsString();
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Collects every transition child of any of the four kinds into one TransitionBase array on the
/// group, in document order, and also reads the group's Id.
/// </summary>
internal class TransitionsGroupReader : ElementReader<TransitionGroup> {
	/// <summary>
	/// One cached reader per transition kind, each refetched from the registry when its element
	/// name appears.
	/// </summary>
	private RecurringDayTransitionReader recurringDayReader;
	private RecurringDateTransitionReader recurringDateReader;
	private AbsoluteDateTransitionReader absoluteDateReader;
	private TransitionReader transitionReader;
	public TransitionsGroupReader(string name) : base(name) {
	}
	public static TransitionsGroupReader GetOrCreate(string name) {
		TransitionsGroupReader instance = ElementObjectRegistry.FindElement<TransitionsGroupReader>(name);
		if (instance == null) {
			instance = new TransitionsGroupReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, TransitionGroup target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		// Seeding the list from the target's existing array makes repeated reads accumulate. For
		// example, a group already holding 2 transitions that reads an element with 1
		// RecurringDayTransition ends with 3.
		List<TransitionBase> transitions;
		if (target.Transitions == null) {
			transitions = new List<TransitionBase>();
		} else {
			transitions = new List<TransitionBase>(target.Transitions);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				switch (reader.LocalName) {
					case "RecurringDayTransition":
						recurringDayReader = RecurringDayTransitionReader.GetOrCreate("RecurringDayTransition");
						transitions.Add(recurringDayReader.CreateAndRead(reader.ReadSubtree()));
						SkipAttributesOfElement(reader, "RecurringDayTransition");
						break;
					case "RecurringDateTransition":
						recurringDateReader = RecurringDateTransitionReader.GetOrCreate("RecurringDateTransition");
						transitions.Add(recurringDateReader.CreateAndRead(reader.ReadSubtree()));
						SkipAttributesOfElement(reader, "RecurringDateTransition");
						break;
					case "AbsoluteDateTransition":
						absoluteDateReader = AbsoluteDateTransitionReader.GetOrCreate("AbsoluteDateTransition");
						transitions.Add(absoluteDateReader.CreateAndRead(reader.ReadSubtree()));
						SkipAttributesOfElement(reader, "AbsoluteDateTransition");
						break;
					case "Transition":
						transitionReader = TransitionReader.GetOrCreate("Transition");
						transitions.Add(transitionReader.CreateAndRead(reader.ReadSubtree()));
						SkipAttributesOfElement(reader, "Transition");
						break;
					case "Id":
						target.Id = reader.ReadContentAsString();
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
		// The array is written back only after the loop, so an exception from a child reader
		// leaves the target's previous Transitions array unchanged, because the list was a copy.
		target.Transitions = transitions.ToArray();
	}
}

/// <summary>
/// Reads the To element shared by all transitions. It serves both as the reader for plain
/// Transition elements and as the last fallback for the absolute and recurring transition readers.
/// </summary>
internal class TransitionReader : ElementReader<TransitionBase> {
	private TransitionTargetReader targetReader;

	public TransitionReader(string name) : base(name) {
	}

	public static TransitionReader GetOrCreate(string name) {
		TransitionReader instance = ElementObjectRegistry.FindElement<TransitionReader>(name);
		if (instance == null) {
			instance = new TransitionReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, TransitionBase target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				switch (reader.LocalName) {
					case "To":
						targetReader = TransitionTargetReader.GetOrCreate("To");
						// The target reader sees only the To subtree, so its text-node capture
						// cannot pick up text from sibling elements.
						target.Target = targetReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "To");
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads DateTime itself and passes every other element or attribute name to a shared
/// TransitionReader with the same reader and target. AbsoluteTransition is accepted there wherever
/// a TransitionBase is expected.
/// </summary>
internal class AbsoluteDateTransitionReader : ElementReader<AbsoluteTransition> {
	private TransitionReader transitionReader;

	public AbsoluteDateTransitionReader(string name) : base(name) {
		// The fallback is fetched once here, under a null name, and kept for the lifetime of this
		// shared instance.
		transitionReader = TransitionReader.GetOrCreate(null);
	}

	public static AbsoluteDateTransitionReader GetOrCreate(string name) {
		AbsoluteDateTransitionReader instance = ElementObjectRegistry.FindElement<AbsoluteDateTransitionReader>(name);
		if (instance == null) {
			instance = new AbsoluteDateTransitionReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, AbsoluteTransition target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "DateTime":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Date = Convert.ToDateTime(value);
						break;
					default:
						// Delegation passes the outer reader rather than a subtree, so the
						// fallback reads from, and may move, the same position this loop continues
						// from.
						transitionReader.ReadContent(reader, target);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Fills a transition target's Kind from a Kind element or attribute, and its Value from text nodes
/// met during the loop.
/// </summary>
internal class TransitionTargetReader : ElementReader<TransitionTarget> {
	public TransitionTargetReader(string name) : base(name) {
	}
	public static TransitionTargetReader GetOrCreate(string name) {
		TransitionTargetReader instance = ElementObjectRegistry.FindElement<TransitionTargetReader>(name);
		if (instance == null) {
			instance = new TransitionTargetReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, TransitionTarget target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				switch (reader.LocalName) {
					case "Kind":
						string value = reader.ReadContentAsString();
						// The raw string is converted by the dedicated parser, so the accepted
						// spellings of a kind are set there and not here.
						target.Kind = TransitionTargetKindParser.ParseTransitionTargetKind(value);
						break;
				}
			}
			// Text nodes are tested apart from the element/attribute check, so the target's own
			// text becomes Value; if several text nodes are read, the last one wins.
			if (reader.NodeType == XmlNodeType.Text) {
				target.Value = reader.Value;
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Is not an ElementReader and has no CreateAndRead path. It offers ReadProperties for the fields
/// shared by both recurring transition kinds and passes remaining names on to TransitionReader.
/// </summary>
internal class TransitionTimeReader : XmlElementObject {
	/// <summary>
	/// Fallback for names outside TimeOffset and Month, fetched once in the constructor under a
	/// null name.
	/// </summary>
	private TransitionReader transitionReader;

	public TransitionTimeReader(string name) : base(name) {
		transitionReader = TransitionReader.GetOrCreate(null);
	}

	public static TransitionTimeReader GetOrCreate(string name) {
		TransitionTimeReader instance = ElementObjectRegistry.FindElement<TransitionTimeReader>(name);
		if (instance == null) {
			instance = new TransitionTimeReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public void ReadProperties(XmlReader reader, RecurringTransitionBase target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "TimeOffset":
						// Self-closing elements are skipped, so the matching property keeps
						// whatever value it already held.
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.PeriodId = value;
						break;
					case "Month":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						// Convert.ToInt32 throws FormatException for non-numeric text and
						// OverflowException for values outside the Int32 range.
						target.Offset = Convert.ToInt32(value);
						break;
					default:
						// Passing a RecurringTransitionBase to TransitionReader means it derives
						// from TransitionBase, so To is read through this path as well.
						transitionReader.ReadContent(reader, target);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads a recurring transition defined by occurrence and weekday. All other names go to the shared
/// TransitionTimeReader, which may pass them on again to TransitionReader.
/// </summary>
internal class RecurringDayTransitionReader : ElementReader<RecurringTransition> {
	private TransitionTimeReader timeReader;

	public RecurringDayTransitionReader(string name) : base(name) {
		// Fetched once in the constructor; every instance of this reader delegates to the time
		// reader obtained here.
		timeReader = TransitionTimeReader.GetOrCreate(null);
	}

	public static RecurringDayTransitionReader GetOrCreate(string name) {
		RecurringDayTransitionReader instance = ElementObjectRegistry.FindElement<RecurringDayTransitionReader>(name);
		if (instance == null) {
			instance = new RecurringDayTransitionReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, RecurringTransition target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "Occurrence":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						// Parsed with Convert.ToInt32, so text like -1 gives -1 and non-numeric
						// text throws FormatException.
						target.Month = Convert.ToInt32(value);
						break;
					case "DayOfWeek":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Rule = value;
						break;
					default:
						// An unrecognized name can travel two levels here. For example, To goes
						// from this reader to TransitionTimeReader and then to TransitionReader
						// before it is stored.
						timeReader.ReadProperties(reader, target);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads a recurring transition fixed to a day of the month, sharing the time and transition
/// fallback chain with RecurringDayTransitionReader.
/// </summary>
internal class RecurringDateTransitionReader : ElementReader<DayOfMonthTransition> {
	private TransitionTimeReader timeReader;

	public RecurringDateTransitionReader(string name) : base(name) {
		timeReader = TransitionTimeReader.GetOrCreate(null);
	}

	public static RecurringDateTransitionReader GetOrCreate(string name) {
		RecurringDateTransitionReader instance = ElementObjectRegistry.FindElement<RecurringDateTransitionReader>(name);
		if (instance == null) {
			instance = new RecurringDateTransitionReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, DayOfMonthTransition target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "Day":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						// An element such as <Day>15</Day> yields Day = 15; the self-closing form
						// leaves Day unchanged, and empty open-close tags throw FormatException.
						target.Day = Convert.ToInt32(value);
						break;
					default:
						timeReader.ReadProperties(reader, target);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads room display data: two text values are stored directly, and a PostalAddress sub-element is
/// parsed through a PhysicalAddressParser into Place.
/// </summary>
internal class DisplayInfoReader : ElementReader<RoomInfo> {
	/// <summary>
	/// Cached address parser, refetched from the registry under the name PostalAddress each time
	/// that element appears.
	/// </summary>
	private PhysicalAddressParser addressReader;

	public DisplayInfoReader(string name) : base(name) {
	}

	public static DisplayInfoReader GetOrCreate(string name) {
		DisplayInfoReader instance = ElementObjectRegistry.FindElement<DisplayInfoReader>(name);
		if (instance == null) {
			instance = new DisplayInfoReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}

	public override void ReadContent(XmlReader reader, RoomInfo target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "DisplayName":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Id = value;
						break;
					case "Annotation":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Name = value;
						break;
					case "PostalAddress":
						addressReader = PhysicalAddressParser.GetOrCreate("PostalAddress");
						// The parser receives only the PostalAddress subtree, so address fields
						// cannot overwrite the room's own text properties.
						target.Place = addressReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "PostalAddress");
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

/// <summary>
/// Reads online-meeting lobby settings, turning each of three text values into its typed setting
/// through a dedicated parser. Absent or self-closing elements leave the current setting in place.
/// </summary>
internal class AccessPolicyReader : ElementReader<LobbySettings> {
	public AccessPolicyReader(string name) : base(name) {
	}
	public static AccessPolicyReader GetOrCreate(string name) {
		AccessPolicyReader instance = ElementObjectRegistry.FindElement<AccessPolicyReader>(name);
		if (instance == null) {
			instance = new AccessPolicyReader(name);
			ElementObjectRegistry.RegisterElement(instance);
		}
		return instance;
	}
	public override void ReadContent(XmlReader reader, LobbySettings target) {
		if (ReadUntilElement(reader)) {
			AdvanceReader(reader);
		}
		do {
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
				string value;
				switch (reader.LocalName) {
					case "LobbyBypass":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						// The raw text goes straight to the parser without trimming or checks, so
						// any validation of the string happens only inside LobbyBypassParser.
						target.Bypass = LobbyBypassParser.ParseLobbyBypass(value);
						break;
					case "AccessLevel":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.AccessLevel = OnlineMeetingAccessLevelParser.ParseOnlineMeetingAccessLevel(value);
						break;
					case "Presenters":
						if (reader.IsEmptyElement)
							break;
						reader.Read();
						value = reader.Value;
						target.Presenters = PresentersParser.ParsePresenters(value);
						break;
				}
			}
			if (HasElementName) {
				AdvanceReader(reader);
			}
		} while (CanReadElement(reader));
	}
}

}
