/*
 * Writes a recurrence element by choosing one writer for the pattern object and one for the range
 * object according to their exact runtime types. The pattern is written before the range, and each
 * sub-writer is fetched from its factory with a fixed element name in the types namespace. A null
 * pattern or range is skipped, and one whose type matches none of the listed types produces no
 * child, so the element can come out with only one child or none.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RecurrenceWriter2 : ElementWriter<RecurrenceInfo2>
	{
		/// <summary>
		/// Each field holds the writer last fetched for one branch; it is reassigned before use and
		/// carries nothing from one call to the next.
		/// </summary>
		private AbsoluteYearlyRecurrenceWriter absoluteYearlyWriter;

		private RelativeYearlyRecurrenceWriter relativeYearlyWriter;

		private DailyRecurrencePatternWriter yearlyRegenerationWriter;

		private AbsoluteMonthlyRecurrenceWriter absoluteMonthlyWriter;

		private DailyRecurrenceWriter dailyWriter;

		private YearlyRecurrencePatternWriter dailyRegenerationWriter;

		private WeeklyRecurrencePatternWriter monthlyRegenerationWriter;

		private RelativeMonthlyRecurrenceWriter relativeMonthlyWriter;

		private WeeklyRecurrenceWriter weeklyWriter;

		private MonthlyRecurrencePatternWriter weeklyRegenerationWriter;

		private NoEndRecurrenceRangeWriter noEndRangeWriter;

		private EndDateRecurrenceRangeWriter endDateRangeWriter;

		private NumberedRecurrenceRangeWriter numberedRangeWriter;

		public RecurrenceWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static RecurrenceWriter2 Create(string elementName, string xmlNamespace)
		{
			RecurrenceWriter2 instance = NamespacedObjectRegistry.FindObject<RecurrenceWriter2>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new RecurrenceWriter2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// Assumes recurrence is non-null. The ten pattern types compared below are all distinct,
		/// so at most one pattern branch runs even though the checks are separate if statements
		/// rather than else-if.
		/// </summary>
		public override void WriteContent(XmlWriter writer, RecurrenceInfo2 recurrence)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			if (recurrence.Pattern != null)
			{
				// GetType() == typeof(...) tests the exact type, so an instance of a subclass of a
				// listed type matches no branch and nothing is written for it. Each cast cannot
				// fail, because the exact type was checked just before it.
				if (recurrence.Pattern.GetType() == typeof(MonthlyPattern))
				{
					this.absoluteYearlyWriter = AbsoluteYearlyRecurrenceWriter.Create("AbsoluteYearlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.absoluteYearlyWriter.WriteXml(writer, (MonthlyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(YearlyRelativePattern))
				{
					this.relativeYearlyWriter = RelativeYearlyRecurrenceWriter.Create("RelativeYearlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.relativeYearlyWriter.WriteXml(writer, (YearlyRelativePattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(YearlyPattern))
				{
					// The type tested decides the element name emitted; for example, a
					// YearlyPattern instance produces a YearlyRegeneration child and no other
					// pattern child.
					this.yearlyRegenerationWriter = DailyRecurrencePatternWriter.GetCached("YearlyRegeneration", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.yearlyRegenerationWriter.WriteXml(writer, (YearlyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(DailyPattern))
				{
					this.absoluteMonthlyWriter = AbsoluteMonthlyRecurrenceWriter.Create("AbsoluteMonthlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.absoluteMonthlyWriter.WriteXml(writer, (DailyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(WeeklyPattern))
				{
					this.dailyWriter = DailyRecurrenceWriter.Create("DailyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.dailyWriter.WriteXml(writer, (WeeklyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(RelativeYearlyRecurrence))
				{
					this.dailyRegenerationWriter = YearlyRecurrencePatternWriter.GetCached("DailyRegeneration", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.dailyRegenerationWriter.WriteXml(writer, (RelativeYearlyRecurrence)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(MonthlyRecurrence))
				{
					this.monthlyRegenerationWriter = WeeklyRecurrencePatternWriter.GetCached("MonthlyRegeneration", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.monthlyRegenerationWriter.WriteXml(writer, (MonthlyRecurrence)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(WeekdayPattern))
				{
					this.relativeMonthlyWriter = RelativeMonthlyRecurrenceWriter.Create("RelativeMonthlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.relativeMonthlyWriter.WriteXml(writer, (WeekdayPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(RelativeDatePattern))
				{
					this.weeklyWriter = WeeklyRecurrenceWriter.Create("WeeklyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.weeklyWriter.WriteXml(writer, (RelativeDatePattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(RelativeMonthlyRecurrence))
				{
					this.weeklyRegenerationWriter = MonthlyRecurrencePatternWriter.GetCached("WeeklyRegeneration", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.weeklyRegenerationWriter.WriteXml(writer, (RelativeMonthlyRecurrence)recurrence.Pattern);
				}
			}
			// The range dispatch works the same way: an instance whose exact type is NoEndRange,
			// EndDateRange or NumberedRange selects one writer, and any other type is skipped; the
			// three types are distinct, so at most one range child is written.
			if (recurrence.Range != null)
			{
				if (recurrence.Range.GetType() == typeof(NoEndRange))
				{
					this.noEndRangeWriter = NoEndRecurrenceRangeWriter.GetCached("NoEndRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.noEndRangeWriter.WriteXml(writer, (NoEndRange)recurrence.Range);
				}
				if (recurrence.Range.GetType() == typeof(EndDateRange))
				{
					this.endDateRangeWriter = EndDateRecurrenceRangeWriter.GetCached("EndDateRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.endDateRangeWriter.WriteXml(writer, (EndDateRange)recurrence.Range);
				}
				if (recurrence.Range.GetType() == typeof(NumberedRange))
				{
					this.numberedRangeWriter = NumberedRecurrenceRangeWriter.GetCached("NumberedRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.numberedRangeWriter.WriteXml(writer, (NumberedRange)recurrence.Range);
				}
			}
			// Closes the element only if one was opened at the top.
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
