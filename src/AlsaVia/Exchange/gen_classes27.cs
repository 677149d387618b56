/*
 * Turns calendar recurrence patterns, recurrence ranges, occurrences, time zone definitions and
 * location and lobby settings into XML, with one writer class per data type. Each writer is
 * fetched through GetCached. GetCached looks in a shared registry under the namespace and element
 * name joined by a slash, and builds and registers a writer only when the lookup finds none. Every
 * WriteXml opens an element named by ElementName, writes its children in a fixed order and closes
 * the element. When ElementName is null, both the open and the close are skipped, so the children
 * land directly inside whatever element the caller has open. Composite writers fetch their child
 * writers either once in the constructor or right before each use.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes a YearlyPattern by handing its whole body to an interval-only recurrence writer, with
	/// this writer's own element around it when ElementName is set.
	/// </summary>
	internal class DailyRecurrencePatternWriter : ElementWriter<YearlyPattern>
	{
		/// <summary>
		/// Requested in the constructor with a null element name and this writer's namespace, so
		/// its output goes inside this writer's element.
		/// </summary>
		private IntervalOnlyRecurrenceWriter patternWriter;

		public DailyRecurrencePatternWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			patternWriter = IntervalOnlyRecurrenceWriter.Create(null, xmlNamespace);
		}

		/// <summary>
		/// Returns the registered writer for this name and namespace, or creates and registers one
		/// on a miss. For example, namespace "ns" and name "X" give the lookup key "ns/X". A null
		/// name gives "ns/", because C# concatenates null as an empty string.
		/// </summary>
		public static DailyRecurrencePatternWriter GetCached(string elementName, string xmlNamespace)
		{
			DailyRecurrencePatternWriter instance = NamespacedObjectRegistry.FindObject<DailyRecurrencePatternWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new DailyRecurrencePatternWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        /// <summary>
        /// Both the start call and the end call test the same ElementName, so they run together or
        /// skip together and keep the XmlWriter's element nesting balanced.
        /// </summary>
        public override void WriteXml(XmlWriter writer, YearlyPattern pattern)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Runs while this writer's element, if any, is open, so the pattern's output becomes
            // that element's children.
            patternWriter.WritePattern(writer, pattern);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Has the same layout as the YearlyPattern writer, but for MonthlyRecurrence: every child
	/// comes from the interval-only writer.
	/// </summary>
	internal class WeeklyRecurrencePatternWriter : ElementWriter<MonthlyRecurrence>
	{
		private IntervalOnlyRecurrenceWriter patternWriter;

		public WeeklyRecurrencePatternWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Each of the four pattern writers makes this same request, with a null name plus its
			// own namespace, for the writer that produces its body.
			patternWriter = IntervalOnlyRecurrenceWriter.Create(null, xmlNamespace);
		}

		public static WeeklyRecurrencePatternWriter GetCached(string elementName, string xmlNamespace)
		{
			WeeklyRecurrencePatternWriter instance = NamespacedObjectRegistry.FindObject<WeeklyRecurrencePatternWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new WeeklyRecurrencePatternWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        /// <summary>
        /// With a null ElementName, only the pattern's own output is written, so the caller must
        /// already have an element open to hold it.
        /// </summary>
        public override void WriteXml(XmlWriter writer, MonthlyRecurrence pattern)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            patternWriter.WritePattern(writer, pattern);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a RelativeMonthlyRecurrence the same way: an optional wrapper around the
	/// interval-only writer's output.
	/// </summary>
	internal class MonthlyRecurrencePatternWriter : ElementWriter<RelativeMonthlyRecurrence>
	{
		private IntervalOnlyRecurrenceWriter patternWriter;

		public MonthlyRecurrencePatternWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			patternWriter = IntervalOnlyRecurrenceWriter.Create(null, xmlNamespace);
		}

		public static MonthlyRecurrencePatternWriter GetCached(string elementName, string xmlNamespace)
		{
			MonthlyRecurrencePatternWriter instance = NamespacedObjectRegistry.FindObject<MonthlyRecurrencePatternWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MonthlyRecurrencePatternWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, RelativeMonthlyRecurrence pattern)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The body depends on what WritePattern emits for this pattern object; this class adds
            // nothing besides the optional wrapper.
            patternWriter.WritePattern(writer, pattern);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a RelativeYearlyRecurrence with the same delegation as the other three pattern
	/// writers.
	/// </summary>
	internal class YearlyRecurrencePatternWriter : ElementWriter<RelativeYearlyRecurrence>
	{
		private IntervalOnlyRecurrenceWriter patternWriter;

		public YearlyRecurrencePatternWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			patternWriter = IntervalOnlyRecurrenceWriter.Create(null, xmlNamespace);
		}

		public static YearlyRecurrencePatternWriter GetCached(string elementName, string xmlNamespace)
		{
			YearlyRecurrencePatternWriter instance = NamespacedObjectRegistry.FindObject<YearlyRecurrencePatternWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new YearlyRecurrencePatternWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        /// <summary>
        /// If ElementName is null, the call reduces to the single WritePattern call in the middle.
        /// </summary>
        public override void WriteXml(XmlWriter writer, RelativeYearlyRecurrence pattern)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            patternWriter.WritePattern(writer, pattern);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes an end-date recurrence range: the shared start-date part from the base range writer,
	/// then EndDate, inside an optional wrapper.
	/// </summary>
	internal class EndDateRecurrenceRangeWriter : ElementWriter<EndDateRange>
	{
		private RecurrenceRangeBaseWriter rangeWriter;

		public EndDateRecurrenceRangeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Requested with a null element name and this namespace, the same request the numbered
			// and no-end range writers make in their constructors.
			rangeWriter = RecurrenceRangeBaseWriter.FindOrCreate(null, xmlNamespace);
		}

		public static EndDateRecurrenceRangeWriter GetCached(string elementName, string xmlNamespace)
		{
			EndDateRecurrenceRangeWriter instance = NamespacedObjectRegistry.FindObject<EndDateRecurrenceRangeWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new EndDateRecurrenceRangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, EndDateRange range)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The start-date part is written first, so it precedes EndDate among the children.
            // Swapping these two calls changes the element order in the output.
            rangeWriter.WriteStartDate(writer, range);
            // EndDate always goes out in the fixed types namespace, whatever XmlNamespace this
            // writer was built with.
            ValueWriter.WriteDateTime(writer, range.EndDate, "EndDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a numbered recurrence range: the shared start-date part followed by the occurrence
	/// count.
	/// </summary>
	internal class NumberedRecurrenceRangeWriter : ElementWriter<NumberedRange>
	{
		private RecurrenceRangeBaseWriter rangeWriter;

		public NumberedRecurrenceRangeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			rangeWriter = RecurrenceRangeBaseWriter.FindOrCreate(null, xmlNamespace);
		}

		public static NumberedRecurrenceRangeWriter GetCached(string elementName, string xmlNamespace)
		{
			NumberedRecurrenceRangeWriter instance = NamespacedObjectRegistry.FindObject<NumberedRecurrenceRangeWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new NumberedRecurrenceRangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, NumberedRange range)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The start-date part comes first here as well, keeping the same leading children as
            // the other two range writers.
            rangeWriter.WriteStartDate(writer, range);
            // This writer does not check the count, so zero or negative values reach WriteInt
            // unchanged.
            ValueWriter.WriteInt(writer, range.NumberOfOccurrences, "NumberOfOccurrences", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
	/// <summary>
	/// Writes a no-end recurrence range, which consists of the shared start-date part alone, with
	/// or without a wrapper.
	/// </summary>
	internal class NoEndRecurrenceRangeWriter : ElementWriter<NoEndRange>
	{
		private RecurrenceRangeBaseWriter rangeWriter;

		public NoEndRecurrenceRangeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			rangeWriter = RecurrenceRangeBaseWriter.FindOrCreate(null, xmlNamespace);
		}

		public static NoEndRecurrenceRangeWriter GetCached(string elementName, string xmlNamespace)
		{
			NoEndRecurrenceRangeWriter instance = NamespacedObjectRegistry.FindObject<NoEndRecurrenceRangeWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new NoEndRecurrenceRangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, NoEndRange range)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // This is the only content call. With a null ElementName, the output is exactly what
            // WriteStartDate emits for the range.
            rangeWriter.WriteStartDate(writer, range);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
	/// <summary>
	/// Writes one calendar occurrence: an optional ItemId, then the Start, End and OriginalStart
	/// date-times.
	/// </summary>
	internal class CalendarOccurrenceWriter : ElementWriter<OccurrenceInfo>
	{
		/// <summary>
		/// Holds the ItemId writer fetched during the latest WriteXml call that had an item. It is
		/// reassigned just before each use, so nothing depends on its earlier value. It stays null
		/// until the first occurrence that has an item is written.
		/// </summary>
		private ItemIdWriter itemIdWriter;

		public CalendarOccurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static CalendarOccurrenceWriter GetCached(string elementName, string xmlNamespace)
		{
			CalendarOccurrenceWriter instance = NamespacedObjectRegistry.FindObject<CalendarOccurrenceWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CalendarOccurrenceWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, OccurrenceInfo occurrence)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // ItemId is optional. A null Item omits that element, while the three date-times are
            // handed to ValueWriter on every call.
            if (occurrence.Item != null)
            {
                // Fetched under the name "ItemId" in the fixed types namespace, independent of
                // this writer's own namespace.
                itemIdWriter = AlsaVia.Exchange.ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemIdWriter.WriteXml(writer, occurrence.Item);
            }
            // The children appear in call order: ItemId, Start, End, OriginalStart.
            ValueWriter.WriteDateTime(writer, occurrence.Start, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteDateTime(writer, occurrence.End, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteDateTime(writer, occurrence.OriginalStart, "OriginalStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a DeletedOccurrenceInfo as a single date-time child, taken from OriginalStart and
	/// emitted under the element name "Start".
	/// </summary>
	internal class ItemStartWriter : ElementWriter<DeletedOccurrenceInfo>
	{
		public ItemStartWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ItemStartWriter GetCached(string elementName, string xmlNamespace)
		{
			ItemStartWriter instance = NamespacedObjectRegistry.FindObject<ItemStartWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ItemStartWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, DeletedOccurrenceInfo occurrence)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteDateTime(writer, occurrence.OriginalStart, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a MeetingInfo as two leading string values, then optional "Standard" and "Daylight"
	/// transition children built from Sender and Recipient.
	/// </summary>
	internal class TimeZoneDefinitionWriter : ElementWriter<MeetingInfo>
	{
		private TimeZoneTransitionTimeWriter transitionTimeWriter;

		public TimeZoneDefinitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TimeZoneDefinitionWriter GetCached(string elementName, string xmlNamespace)
		{
			TimeZoneDefinitionWriter instance = NamespacedObjectRegistry.FindObject<TimeZoneDefinitionWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TimeZoneDefinitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, MeetingInfo timeZone)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, timeZone.Message, "TimeZoneName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, timeZone.Uid, "BaseOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Standard is written only when Sender is non-null, and Daylight only when Recipient
            // is non-null, always in that order. If both are null, the output is just the two
            // leading strings.
            if (timeZone.Sender != null)
            {
                // The same field serves both children. It is reassigned immediately before each
                // WriteXml call, so each call uses the writer fetched just above it.
                transitionTimeWriter = AlsaVia.Exchange.TimeZoneTransitionTimeWriter.GetCached("Standard", "http://schemas.microsoft.com/exchange/services/2006/types");
                transitionTimeWriter.WriteXml(writer, timeZone.Sender);
            }
            if (timeZone.Recipient != null)
            {
                transitionTimeWriter = AlsaVia.Exchange.TimeZoneTransitionTimeWriter.GetCached("Daylight", "http://schemas.microsoft.com/exchange/services/2006/types");
                transitionTimeWriter.WriteXml(writer, timeZone.Recipient);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a MeetingParticipant as a transition time: two string values, an optional date or
	/// relative yearly pattern taken from Value, then Time.
	/// </summary>
	internal class TimeZoneTransitionTimeWriter : ElementWriter<MeetingParticipant>
	{
		private RelativeYearlyRecurrenceWriter relativeYearlyWriter;

		public TimeZoneTransitionTimeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TimeZoneTransitionTimeWriter GetCached(string elementName, string xmlNamespace)
		{
			TimeZoneTransitionTimeWriter instance = NamespacedObjectRegistry.FindObject<TimeZoneTransitionTimeWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TimeZoneTransitionTimeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, MeetingParticipant change)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, change.Kind, "TimeZoneName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, change.Address, "Offset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Value's exact runtime type picks the child. A boxed DateTime produces AbsoluteDate,
            // and a YearlyRelativePattern produces RelativeYearlyRecurrence. Null, any other type,
            // and any subclass of YearlyRelativePattern produce nothing for Value.
            if (change.Value != null)
            {
                // The comparison uses exact GetType equality rather than an is-test, so at most
                // one of the two branches can run for a given Value.
                if (change.Value.GetType() == typeof(DateTime))
                {
                    ValueWriter.WriteDateTime(writer, (DateTime)change.Value, "AbsoluteDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                if (change.Value.GetType() == typeof(YearlyRelativePattern))
                {
                    // The relative pattern goes out as a "RelativeYearlyRecurrence" element in the
                    // types namespace, nested inside this writer's element.
                    relativeYearlyWriter = AlsaVia.Exchange.RelativeYearlyRecurrenceWriter.Create("RelativeYearlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
                    relativeYearlyWriter.WriteXml(writer, (YearlyRelativePattern)change.Value);
                }
            }
            // Time is written last on every call, whichever branch, if any, Value took.
            ValueWriter.WriteDateTime(writer, change.Timestamp, "Time", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a TimezoneDefinition: Id and Name, then an optional Periods list, an optional
	/// TransitionsGroups list and an optional single Transitions element, in that order.
	/// </summary>
	internal class TimeZoneDefinitionDetailsWriter : ElementWriter<TimezoneDefinition>
	{
		/// <summary>
		/// Both fields are working slots that are reassigned before every use inside WriteXml. They
		/// carry no state between calls.
		/// </summary>
		private TimeZonePeriodWriter periodWriter;
		private TransitionsGroupWriter groupWriter;

		public TimeZoneDefinitionDetailsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TimeZoneDefinitionDetailsWriter GetCached(string elementName, string xmlNamespace)
		{
			TimeZoneDefinitionDetailsWriter instance = NamespacedObjectRegistry.FindObject<TimeZoneDefinitionDetailsWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TimeZoneDefinitionDetailsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, TimezoneDefinition definition)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, definition.Id, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, definition.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // A null Periods collection omits the Periods wrapper entirely. An empty collection
            // still writes an empty Periods element. The prefix "t" is passed literally here
            // instead of being looked up through XmlNamespaceRegistry.
            if (definition.Periods != null)
            {
                writer.WriteStartElement("t", "Periods", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (TimezonePeriod period in definition.Periods)
                {
                    // The lookup is repeated for every period with the same name and namespace.
                    // Each period then becomes one "Period" child of the open Periods element.
                    periodWriter = AlsaVia.Exchange.TimeZonePeriodWriter.GetCached("Period", "http://schemas.microsoft.com/exchange/services/2006/types");
                    periodWriter.WriteXml(writer, period);
                }
                writer.WriteEndElement();
            }
            // Follows the same rule as Periods: null skips the TransitionsGroups wrapper, and an
            // empty collection writes it with no children.
            if (definition.Transitions != null)
            {
                writer.WriteStartElement("t", "TransitionsGroups", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (TransitionGroup group in definition.Transitions)
                {
                    groupWriter = AlsaVia.Exchange.TransitionsGroupWriter.GetCached("TransitionsGroup", "http://schemas.microsoft.com/exchange/services/2006/types");
                    groupWriter.WriteXml(writer, group);
                }
                writer.WriteEndElement();
            }
            // The single GroupTransition is written directly as a "Transitions" element, with no
            // list wrapper. It goes through the group writer class, so it gets an Id and a
            // transition list just like each group.
            if (definition.GroupTransition != null)
            {
                groupWriter = AlsaVia.Exchange.TransitionsGroupWriter.GetCached("Transitions", "http://schemas.microsoft.com/exchange/services/2006/types");
                groupWriter.WriteXml(writer, definition.GroupTransition);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a TimezonePeriod as three string values with no optional parts.
	/// </summary>
	internal class TimeZonePeriodWriter : ElementWriter<TimezonePeriod>
	{
		public TimeZonePeriodWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TimeZonePeriodWriter GetCached(string elementName, string xmlNamespace)
		{
			TimeZonePeriodWriter instance = NamespacedObjectRegistry.FindObject<TimeZonePeriodWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TimeZonePeriodWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, TimezonePeriod period)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, period.Id, "Bias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, period.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, period.Bias, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a TransitionGroup: its Id, then each transition, with each one routed to the writer
	/// for its exact runtime type.
	/// </summary>
	internal class TransitionsGroupWriter : ElementWriter<TransitionGroup>
	{
		/// <summary>
		/// These four slots are refreshed just before each use inside the loop. Each one holds only
		/// the writer used for the most recent transition of its type.
		/// </summary>
		private RecurringDayTransitionWriter recurringDayWriter;
		private RecurringDateTransitionWriter recurringDateWriter;
		private AbsoluteDateTransitionWriter absoluteDateWriter;
		private TransitionWriter transitionWriter;

		public TransitionsGroupWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TransitionsGroupWriter GetCached(string elementName, string xmlNamespace)
		{
			TransitionsGroupWriter instance = NamespacedObjectRegistry.FindObject<TransitionsGroupWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TransitionsGroupWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, TransitionGroup group)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, group.Id, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // If Transitions is null, only the Id is written inside the group element.
            if (group.Transitions != null)
            {
                // The branches compare exact types, so each transition matches at most one branch.
                // An object of a type derived from any of these four classes writes nothing. A
                // plain TransitionBase instance gets the generic "Transition" element.
                foreach (TransitionBase transition in group.Transitions)
                {
                    if (transition.GetType() == typeof(RecurringTransition))
                    {
                        recurringDayWriter = AlsaVia.Exchange.RecurringDayTransitionWriter.GetCached("RecurringDayTransition", "http://schemas.microsoft.com/exchange/services/2006/types");
                        recurringDayWriter.WriteXml(writer, (RecurringTransition)transition);
                    }
                    if (transition.GetType() == typeof(DayOfMonthTransition))
                    {
                        recurringDateWriter = AlsaVia.Exchange.RecurringDateTransitionWriter.GetCached("RecurringDateTransition", "http://schemas.microsoft.com/exchange/services/2006/types");
                        recurringDateWriter.WriteXml(writer, (DayOfMonthTransition)transition);
                    }
                    if (transition.GetType() == typeof(AbsoluteTransition))
                    {
                        absoluteDateWriter = AlsaVia.Exchange.AbsoluteDateTransitionWriter.GetCached("AbsoluteDateTransition", "http://schemas.microsoft.com/exchange/services/2006/types");
                        absoluteDateWriter.WriteXml(writer, (AbsoluteTransition)transition);
                    }
                    if (transition.GetType() == typeof(TransitionBase))
                    {
                        transitionWriter = AlsaVia.Exchange.TransitionWriter.GetCached("Transition", "http://schemas.microsoft.com/exchange/services/2006/types");
                        transitionWriter.WriteXml(writer, transition);
                    }
                }
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a TransitionBase as its optional "To" target inside an optional wrapper.
	/// </summary>
	internal class TransitionWriter : ElementWriter<TransitionBase>
	{
		private TransitionTargetWriter targetWriter;

		public TransitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TransitionWriter GetCached(string elementName, string xmlNamespace)
		{
			TransitionWriter instance = NamespacedObjectRegistry.FindObject<TransitionWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TransitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, TransitionBase transition)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // With a null ElementName and a null Target, this writer emits nothing at all. The
            // absolute and recurring transition writers rely on the null-name form to place "To"
            // directly inside their own elements.
            if (transition.Target != null)
            {
                targetWriter = AlsaVia.Exchange.TransitionTargetWriter.GetCached("To", "http://schemas.microsoft.com/exchange/services/2006/types");
                targetWriter.WriteXml(writer, transition.Target);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes an AbsoluteTransition: the shared transition part, meaning the "To" child, followed
	/// by the DateTime value.
	/// </summary>
	internal class AbsoluteDateTransitionWriter : ElementWriter<AbsoluteTransition>
	{
		private TransitionWriter transitionWriter;

		public AbsoluteDateTransitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Uses the TransitionWriter registered under the key made from this namespace and a
			// null name, for example "ns/". That writer opens no wrapper of its own, so "To" lands
			// directly inside AbsoluteDateTransition.
			transitionWriter = TransitionWriter.GetCached(null, xmlNamespace);
		}

		public static AbsoluteDateTransitionWriter GetCached(string elementName, string xmlNamespace)
		{
			AbsoluteDateTransitionWriter instance = NamespacedObjectRegistry.FindObject<AbsoluteDateTransitionWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new AbsoluteDateTransitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, AbsoluteTransition transition)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The transition part comes first, so "To" precedes DateTime in the output.
            transitionWriter.WriteXml(writer, transition);
            ValueWriter.WriteDateTime(writer, transition.Date, "DateTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes a TransitionTarget: its Kind value, then its Value as the element's text content.
	/// </summary>
	internal class TransitionTargetWriter : ElementWriter<TransitionTarget>
	{
		public TransitionTargetWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static TransitionTargetWriter GetCached(string elementName, string xmlNamespace)
		{
			TransitionTargetWriter instance = NamespacedObjectRegistry.FindObject<TransitionTargetWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new TransitionTargetWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, TransitionTarget target)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Kind is handed to ValueWriter before the text is written, so the text follows
            // whatever WriteEnum emits for Kind.
            ValueWriter.WriteEnum(writer, target.Kind, "Kind", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteText(writer, target.Value);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Derives from ElementSerializerBase instead of ElementWriter and exposes WriteBaseXml rather
	/// than overriding WriteXml. Callers therefore call it by name to write the part shared by the
	/// day and date recurring transitions.
	/// </summary>
	internal class RecurringTransitionBaseWriter : ElementSerializerBase
	{
		private TransitionWriter transitionWriter;

		public RecurringTransitionBaseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// A null-named TransitionWriter, so the "To" child is written straight into whatever
			// element is open when WriteBaseXml runs.
			transitionWriter = TransitionWriter.GetCached(null, xmlNamespace);
		}

		public static RecurringTransitionBaseWriter GetCached(string elementName, string xmlNamespace)
		{
			RecurringTransitionBaseWriter instance = NamespacedObjectRegistry.FindObject<RecurringTransitionBaseWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new RecurringTransitionBaseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// Both recurring writers obtain this writer with a null name, so no wrapper is written.
		/// The output is "To" followed by two values, all placed inside the caller's element.
		/// </summary>
		public void WriteBaseXml(XmlWriter writer, RecurringTransitionBase transition)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			transitionWriter.WriteXml(writer, transition);
			ValueWriter.WriteString(writer, transition.PeriodId, "TimeOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteInt(writer, transition.Offset, "Month", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	/// <summary>
	/// Writes a RecurringTransition: the shared recurring part first, then two more values.
	/// </summary>
	internal class RecurringDayTransitionWriter : ElementWriter<RecurringTransition>
	{
		private RecurringTransitionBaseWriter baseWriter;

		public RecurringDayTransitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Requested once per instance with a null element name, which makes the shared part
			// merge into this writer's element instead of nesting under a wrapper.
			baseWriter = RecurringTransitionBaseWriter.GetCached(null, xmlNamespace);
		}

		public static RecurringDayTransitionWriter GetCached(string elementName, string xmlNamespace)
		{
			RecurringDayTransitionWriter instance = NamespacedObjectRegistry.FindObject<RecurringDayTransitionWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new RecurringDayTransitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteXml(XmlWriter writer, RecurringTransition transition)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The shared part must come first: "To" and the two base values precede the
			// day-specific values. Reordering these calls changes the child order.
			baseWriter.WriteBaseXml(writer, transition);
			ValueWriter.WriteString(writer, transition.Rule, "DayOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteInt(writer, transition.Month, "Occurrence", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	/// <summary>
	/// Writes a DayOfMonthTransition: the shared recurring part, then the Day value.
	/// </summary>
	internal class RecurringDateTransitionWriter : ElementWriter<DayOfMonthTransition>
	{
		private RecurringTransitionBaseWriter baseWriter;

		public RecurringDateTransitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			baseWriter = RecurringTransitionBaseWriter.GetCached(null, xmlNamespace);
		}

		public static RecurringDateTransitionWriter GetCached(string elementName, string xmlNamespace)
		{
			RecurringDateTransitionWriter instance = NamespacedObjectRegistry.FindObject<RecurringDateTransitionWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new RecurringDateTransitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteXml(XmlWriter writer, DayOfMonthTransition transition)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The same shared part as the day transition comes first, so both recurring kinds
			// begin with identical children and differ only after them.
			baseWriter.WriteBaseXml(writer, transition);
			ValueWriter.WriteInt(writer, transition.Day, "Day", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	/// <summary>
	/// Writes a RoomInfo as two string values followed by an optional PostalAddress.
	/// </summary>
	internal class LocationDetailsWriter : ElementWriter<RoomInfo>
	{
		private PostalAddressSerializer postalAddressWriter;

		public LocationDetailsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static LocationDetailsWriter GetCached(string elementName, string xmlNamespace)
		{
			LocationDetailsWriter instance = NamespacedObjectRegistry.FindObject<LocationDetailsWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new LocationDetailsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, RoomInfo location)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, location.Id, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, location.Name, "Annotation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A null Place omits the PostalAddress element. The two string values are handed to
            // ValueWriter on every call.
            if (location.Place != null)
            {
                // Fetched under "PostalAddress" in the fixed types namespace each time a place is
                // present, and kept in the field only until the next such call.
                postalAddressWriter = AlsaVia.Exchange.PostalAddressSerializer.GetOrCreate("PostalAddress", "http://schemas.microsoft.com/exchange/services/2006/types");
                postalAddressWriter.WriteXml(writer, location.Place);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
	/// <summary>
	/// Writes LobbySettings as three enum values in a fixed order: LobbyBypass, AccessLevel,
	/// Presenters.
	/// </summary>
	internal class MeetingSettingsWriter : ElementWriter<LobbySettings>
	{
		public MeetingSettingsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static MeetingSettingsWriter GetCached(string elementName, string xmlNamespace)
		{
			MeetingSettingsWriter instance = NamespacedObjectRegistry.FindObject<MeetingSettingsWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new MeetingSettingsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

        public override void WriteXml(XmlWriter writer, LobbySettings settings)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // None of these values is optional at this level: all three are handed to ValueWriter
            // on every call. Whatever ValueWriter does with a given value under Default2 decides
            // what appears in the output.
            ValueWriter.WriteEnum(writer, settings.Bypass, "LobbyBypass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(writer, settings.AccessLevel, "AccessLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(writer, settings.Presenters, "Presenters", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
