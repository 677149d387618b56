/*
 * Serializes a RecurrenceInfo as an optional wrapper holding one pattern element followed by one
 * range element. Each element is chosen by the exact runtime type of the Pattern or Range object,
 * and each type maps to a dedicated writer fetched by element name. A null Pattern or Range, or a
 * type that none of the checks match, adds no child.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RecurrenceWriter : ElementWriter<RecurrenceInfo>
	{
		public RecurrenceWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static RecurrenceWriter Create(string elementName, string xmlNamespace)
		{
			RecurrenceWriter writer = NamespacedObjectRegistry.FindObject<RecurrenceWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new RecurrenceWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, RecurrenceInfo recurrence)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Matching uses GetType() equality, so a subclass of a listed type matches no branch
			// and is skipped. The checks are separate ifs, but exact equality lets at most one of
			// them fire.
			if (recurrence.Pattern != null)
			{
				// These branches fix the mapping: WeekdayPattern to RelativeMonthlyRecurrence,
				// DailyPattern to AbsoluteMonthlyRecurrence, RelativeDatePattern to
				// WeeklyRecurrence, MonthlyPattern to AbsoluteYearlyRecurrence, WeeklyPattern to
				// DailyRecurrence and YearlyRelativePattern to RelativeYearlyRecurrence.
				if (recurrence.Pattern.GetType() == typeof(WeekdayPattern))
				{
					relativeMonthlyRecurrenceElementBase = RelativeMonthlyRecurrenceWriter.Create("RelativeMonthlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					relativeMonthlyRecurrenceElementBase.WriteXml(xmlWriter, (WeekdayPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(DailyPattern))
				{
					absoluteMonthlyRecurrenceElementBase = AbsoluteMonthlyRecurrenceWriter.Create("AbsoluteMonthlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					absoluteMonthlyRecurrenceElementBase.WriteXml(xmlWriter, (DailyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(RelativeDatePattern))
				{
					weeklyRecurrenceElementBase = WeeklyRecurrenceWriter.Create("WeeklyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					weeklyRecurrenceElementBase.WriteXml(xmlWriter, (RelativeDatePattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(MonthlyPattern))
				{
					absoluteYearlyRecurrenceElementBase = AbsoluteYearlyRecurrenceWriter.Create("AbsoluteYearlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					absoluteYearlyRecurrenceElementBase.WriteXml(xmlWriter, (MonthlyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(WeeklyPattern))
				{
					dailyRecurrenceElementBase = DailyRecurrenceWriter.Create("DailyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					dailyRecurrenceElementBase.WriteXml(xmlWriter, (WeeklyPattern)recurrence.Pattern);
				}
				if (recurrence.Pattern.GetType() == typeof(YearlyRelativePattern))
				{
					relativeYearlyRecurrenceElementBase = RelativeYearlyRecurrenceWriter.Create("RelativeYearlyRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					relativeYearlyRecurrenceElementBase.WriteXml(xmlWriter, (YearlyRelativePattern)recurrence.Pattern);
				}
			}
			// The range follows the pattern, so the children come out as pattern then range.
			// NumberedRange, EndDateRange and NoEndRange map to NumberedRecurrence,
			// EndDateRecurrence and NoEndRecurrence under the same exact-type rule.
			if (recurrence.Range != null)
			{
				if (recurrence.Range.GetType() == typeof(NumberedRange))
				{
					numberedRecurrenceElementBase = NumberedRecurrenceRangeWriter.GetCached("NumberedRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					numberedRecurrenceElementBase.WriteXml(xmlWriter, (NumberedRange)recurrence.Range);
				}
				if (recurrence.Range.GetType() == typeof(EndDateRange))
				{
					endDateRecurrenceElementBase = EndDateRecurrenceRangeWriter.GetCached("EndDateRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					endDateRecurrenceElementBase.WriteXml(xmlWriter, (EndDateRange)recurrence.Range);
				}
				if (recurrence.Range.GetType() == typeof(NoEndRange))
				{
					noEndRecurrenceElementBase = NoEndRecurrenceRangeWriter.GetCached("NoEndRecurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					noEndRecurrenceElementBase.WriteXml(xmlWriter, (NoEndRange)recurrence.Range);
				}
			}
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Each field holds only the writer fetched most recently for its branch. It is reassigned
		/// right before use, so nothing depends on its earlier value.
		/// </summary>
		private RelativeMonthlyRecurrenceWriter relativeMonthlyRecurrenceElementBase;

		private AbsoluteMonthlyRecurrenceWriter absoluteMonthlyRecurrenceElementBase;

		private WeeklyRecurrenceWriter weeklyRecurrenceElementBase;

		private AbsoluteYearlyRecurrenceWriter absoluteYearlyRecurrenceElementBase;

		private DailyRecurrenceWriter dailyRecurrenceElementBase;

		private RelativeYearlyRecurrenceWriter relativeYearlyRecurrenceElementBase;

		private NumberedRecurrenceRangeWriter numberedRecurrenceElementBase;

		private EndDateRecurrenceRangeWriter endDateRecurrenceElementBase;

		private NoEndRecurrenceRangeWriter noEndRecurrenceElementBase;
	}
}
