/*
 * Builds a RecurrenceInfo2 from a recurrence element by choosing a child reader from each child's
 * local name. The ten pattern names set Pattern, and the three range names (NoEndRecurrence,
 * EndDateRecurrence, NumberedRecurrence) set Range. Each child reader is fetched with GetOrCreate
 * under the element's own name and given a subtree reader, so it sees only that child. Unknown
 * names fall through the switch and are skipped. TaskReader obtains this reader with
 * GetInstance("Recurrence") and calls CreateAndRead on the subtree of its Recurrence element.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class RecurrenceReader2:ElementReader<RecurrenceInfo2>
	{
		/// <summary>
		/// These thirteen fields hold the reader last fetched for each case and are overwritten
		/// each time that case runs. None is set in the constructor, so all start null.
		/// </summary>
		private AbsoluteYearlyReader _ay_AbsoluteYearlyReader;
		private RelativeYearlyReader _ry_RelativeYearlyReader;
		private PatternVariantAReader _yr_YearlyRegenerationReader;
		private AbsoluteMonthlyReader _am_AbsoluteMonthlyReader;
		private DailyReader _dr_DailyReader;
		private PatternVariantDReader _dr_DailyRegenerationReader;
		private PatternVariantBReader _mr_MonthlyRegenerationReader;
		private RelativeMonthlyReader _rm_RelativeMonthlyReader;
		private WeeklyReader _wr_WeeklyReader;
		private PatternVariantCReader _wr_WeeklyRegenerationReader;
		private NoEndReader _ne_NoEndReader;
		private EndDateReader _ed_EndDateReader;
		private NumberedReader _nr_NumberedReader;

		/// <summary>
		/// Nothing is resolved here; every child reader is fetched in ReadContent when its element
		/// appears.
		/// </summary>
		public RecurrenceReader2(string xmlName):base(xmlName)
		{
			
		}
		
		public static RecurrenceReader2 GetInstance(string xmlName)
		{
			RecurrenceReader2 _ret = ElementObjectRegistry.FindElement<RecurrenceReader2>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new RecurrenceReader2(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}

		/// <summary>
		/// Worked example: a WeeklyRecurrence child followed by an EndDateRecurrence child sets
		/// Pattern from WeeklyReader and Range from EndDateReader. Each of the two properties is
		/// written only by its own group of cases.
		/// </summary>
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, RecurrenceInfo2 _RecurrenceInfoData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					// A second pattern child replaces the first. For example, DailyRecurrence
					// followed by WeeklyRecurrence leaves the WeeklyReader result in Pattern.
					switch (XmlReaderData.LocalName)
					{
						case "AbsoluteYearlyRecurrence":
							{
								_ay_AbsoluteYearlyReader = AbsoluteYearlyReader.GetOrCreate("AbsoluteYearlyRecurrence");
								// ReadSubtree returns a reader scoped to this element and its
								// descendants, so the child reader cannot consume siblings.
								// SkipAttributesOfElement then gets the outer reader with the same
								// name before the loop advances.
								_RecurrenceInfoData.Pattern = _ay_AbsoluteYearlyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"AbsoluteYearlyRecurrence");
								break;
							}
						case "RelativeYearlyRecurrence":
							{
								_ry_RelativeYearlyReader = RelativeYearlyReader.GetOrCreate("RelativeYearlyRecurrence");
								_RecurrenceInfoData.Pattern = _ry_RelativeYearlyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"RelativeYearlyRecurrence");
								break;
							}
						case "YearlyRegeneration":
							{
								// The regeneration names map to lettered variants: A for yearly, B
								// for monthly, C for weekly and D for daily.
								_yr_YearlyRegenerationReader = PatternVariantAReader.GetOrCreate("YearlyRegeneration");
								_RecurrenceInfoData.Pattern = _yr_YearlyRegenerationReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"YearlyRegeneration");
								break;
							}
						case "AbsoluteMonthlyRecurrence":
							{
								_am_AbsoluteMonthlyReader =  AbsoluteMonthlyReader.GetOrCreate("AbsoluteMonthlyRecurrence");
								_RecurrenceInfoData.Pattern = _am_AbsoluteMonthlyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"AbsoluteMonthlyRecurrence");
								break;
							}
						case "DailyRecurrence":
							{
								_dr_DailyReader = DailyReader.GetOrCreate("DailyRecurrence");
								_RecurrenceInfoData.Pattern = _dr_DailyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"DailyRecurrence");
								break;
							}
						case "DailyRegeneration":
							{
								_dr_DailyRegenerationReader = PatternVariantDReader.GetOrCreate("DailyRegeneration");
								_RecurrenceInfoData.Pattern = _dr_DailyRegenerationReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"DailyRegeneration");
								break;
							}
						case "MonthlyRegeneration":
							{
								_mr_MonthlyRegenerationReader = PatternVariantBReader.GetOrCreate("MonthlyRegeneration");
								_RecurrenceInfoData.Pattern = _mr_MonthlyRegenerationReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"MonthlyRegeneration");
								break;
							}
						case "RelativeMonthlyRecurrence":
							{
								_rm_RelativeMonthlyReader = RelativeMonthlyReader.GetOrCreate("RelativeMonthlyRecurrence");
								_RecurrenceInfoData.Pattern = _rm_RelativeMonthlyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"RelativeMonthlyRecurrence");
								break;
							}
						case "WeeklyRecurrence":
							{
								_wr_WeeklyReader = WeeklyReader.GetOrCreate("WeeklyRecurrence");
								_RecurrenceInfoData.Pattern = _wr_WeeklyReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"WeeklyRecurrence");
								break;
							}
						case "WeeklyRegeneration":
							{
								_wr_WeeklyRegenerationReader =  PatternVariantCReader.GetOrCreate("WeeklyRegeneration");
								_RecurrenceInfoData.Pattern = _wr_WeeklyRegenerationReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"WeeklyRegeneration");
								break;
							}
						case "NoEndRecurrence":
							{
								_ne_NoEndReader = NoEndReader.GetOrCreate("NoEndRecurrence");
								// From this case on, results go to Range instead of Pattern.
								_RecurrenceInfoData.Range = _ne_NoEndReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"NoEndRecurrence");
								break;
							}
						case "EndDateRecurrence":
							{
								_ed_EndDateReader = EndDateReader.GetOrCreate("EndDateRecurrence");
								_RecurrenceInfoData.Range = _ed_EndDateReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"EndDateRecurrence");
								break;
							}
						case "NumberedRecurrence":
							{
								_nr_NumberedReader = NumberedReader.GetOrCreate("NumberedRecurrence");
								_RecurrenceInfoData.Range = _nr_NumberedReader.CreateAndRead( XmlReaderData.ReadSubtree() ); 
								SkipAttributesOfElement(XmlReaderData,"NumberedRecurrence");
								break;
							}
					}
				}
				// With no default case, an unrecognised child is left untouched, and the loop
				// still advances past it when HasElementName is true.
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
