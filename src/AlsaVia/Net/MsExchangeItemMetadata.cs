/*
 * Holds optional changes to an item's read state, categories, body, flag and importance, where
 * null means "no change". ToItemChanges turns each set value into one grouping. Each grouping
 * pairs a field path with a CalendarItemBase that carries the new value. A flag status of 0
 * instead produces an EmptyGrouping that carries only the path.
 */
using System.Collections.Generic;
using System.Linq;
using AlsaVia.Exchange;
using AlsaVia.Mail;

namespace AlsaVia.Net
{
	/// <summary>
	/// Microsoft Exchange item metadata.
	/// </summary>
	public class MsExchangeItemMetadata
	{
		private bool? isRead;

		private MsExchangeCategoryCollection categories;

		private MsExchangeMessageBody body;

		private MsExchangeFlag flag;

		private MailPriority? importance;

		/// <summary>
		/// True when at least one of the five properties is set. When all five are null this is
		/// false, and ToItemChanges returns an empty list.
		/// </summary>
		internal bool HasAnyChange
		{
			get
			{
				return this.HasIsReadChange || this.HasCategoriesChange || this.HasBodyChange || this.HasFlagChange || this.HasImportanceChange;
			}
		}

		internal bool HasIsReadChange
		{
			get
			{
				return this.IsRead.HasValue;
			}
		}

		internal bool HasCategoriesChange
		{
			get
			{
				// An empty but non-null collection still counts as a change and is sent as an
				// empty array.
				return this.Categories != null;
			}
		}

		internal bool HasBodyChange
		{
			get
			{
				return this.Body != null;
			}
		}

		internal bool HasFlagChange
		{
			get
			{
				return this.Flag != null;
			}
		}

		internal bool HasImportanceChange
		{
			get
			{
				return this.Importance.HasValue;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is read.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is read; otherwise, <c>false</c>.
		/// </value>
		public bool? IsRead
		{
			get
			{
				return this.isRead;
			}
			set
			{
				this.isRead = value;
			}
		}

		/// <summary>
		/// Gets or sets the categories.
		/// </summary>
		/// <value>The categories.</value>
		public MsExchangeCategoryCollection Categories
		{
			get
			{
				return this.categories;
			}
			set
			{
				this.categories = value;
			}
		}

		/// <summary>
		/// Gets or sets the body.
		/// </summary>
		/// <value>The body.</value>
		public MsExchangeMessageBody Body
		{
			get
			{
				return this.body;
			}
			set
			{
				this.body = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag.
		/// </summary>
		/// <value>The flag.</value>
		public MsExchangeFlag Flag
		{
			get
			{
				return this.flag;
			}
			set
			{
				this.flag = value;
			}
		}

		/// <summary>
		/// Gets or sets the importance.
		/// </summary>
		/// <value>The importance.</value>
		public MailPriority? Importance
		{
			get
			{
				return this.importance;
			}
			set
			{
				this.importance = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AlsaVia.Net.MsExchangeItemMetadata" /> class.
		/// </summary>
		public MsExchangeItemMetadata()
		{
		}

		/// <summary>
		/// Each Add method appends at most one grouping, so the list holds zero to five entries in
		/// this fixed order. For example, setting only IsRead and Importance gives two entries:
		/// messageIsRead, then itemImportance.
		/// </summary>
		internal List<GroupingBase> ToItemChanges()
		{
			List<GroupingBase> changes = new List<GroupingBase>();
			this.AddIsReadChange(changes);
			this.AddCategoriesChange(changes);
			this.AddBodyChange(changes);
			this.AddFlagChange(changes);
			this.AddImportanceChange(changes);
			return changes;
		}

		private void AddImportanceChange(List<GroupingBase> changes)
		{
			if (this.HasImportanceChange)
			{
				// HasImportance is set so the value counts as present, matching
				// MsExchangeItemInfo, which reads Importance back only when HasImportance is true.
				CalendarItemBase calendarItemBase = new CalendarItemBase()
				{
					Importance = ExchangeEnumMapper.ToImportanceChoice(this.Importance.Value),
					HasImportance = true
				};
				UnindexedFieldPropertyPath unindexedFieldPropertyPath = new UnindexedFieldPropertyPath()
				{
					FieldUri = UnindexedFieldURIType.itemImportance
				};
				RangeGrouping rangeGrouping = new RangeGrouping()
				{
					Item = unindexedFieldPropertyPath,
					Field = calendarItemBase
				};
				changes.Add(rangeGrouping);
			}
		}

		private void AddFlagChange(List<GroupingBase> changes)
		{
			if (this.HasFlagChange)
			{
				// One definition serves both as the path being changed and as the property on the
				// item, so both carry the same property tag.
				ExtendedPropertyPath extendedPropertyPath = MsExchangeFlag.BuildFlagDefinition();
				CalendarItemBase calendarItemBase = new CalendarItemBase();
				calendarItemBase.Properties = new RuleCondition[1];
				calendarItemBase.Properties[0] = new RuleCondition();
				calendarItemBase.Properties[0].Property = extendedPropertyPath;
				// A status whose integer value is 0 becomes an EmptyGrouping with only the path.
				// Any other status is stored as its integer text, for example 2 becomes "2", which
				// MsExchangeItemInfo parses back with int.Parse.
				if ((int)this.Flag.Status != 0)
				{
					calendarItemBase.Properties[0].Value = ((int)this.Flag.Status).ToString();
					RangeGrouping rangeGrouping = new RangeGrouping()
					{
						Item = extendedPropertyPath,
						Field = calendarItemBase
					};
					changes.Add(rangeGrouping);
				}
				else
				{
					calendarItemBase.Properties[0].Value = null;
					EmptyGrouping emptyGrouping = new EmptyGrouping()
					{
						Item = extendedPropertyPath
					};
					changes.Add(emptyGrouping);
				}
			}
		}

		private void AddBodyChange(List<GroupingBase> changes)
		{
			if (this.HasBodyChange)
			{
				// The body goes into BodyPreview with its format mapped by ExchangeEnumMapper,
				// which is the same field MsExchangeMessageInfo reads Body from.
				CalendarItemBase calendarItemBase = new CalendarItemBase()
				{
					BodyPreview = new TextContent()
					{
						BodyType = ExchangeEnumMapper.ToBodyType(this.Body.Format),
						Content = this.Body.Content
					}
				};
				UnindexedFieldPropertyPath unindexedFieldPropertyPath = new UnindexedFieldPropertyPath()
				{
					FieldUri = UnindexedFieldURIType.itemBody
				};
				RangeGrouping rangeGrouping = new RangeGrouping()
				{
					Item = unindexedFieldPropertyPath,
					Field = calendarItemBase
				};
				changes.Add(rangeGrouping);
			}
		}

		private void AddCategoriesChange(List<GroupingBase> changes)
		{
			if (this.HasCategoriesChange)
			{
				// ToArray copies the categories at call time, so later edits to the collection do
				// not alter this grouping.
				CalendarItemBase calendarItemBase = new CalendarItemBase()
				{
					Categories = this.Categories.ToArray()
				};
				UnindexedFieldPropertyPath unindexedFieldPropertyPath = new UnindexedFieldPropertyPath()
				{
					FieldUri = UnindexedFieldURIType.itemCategories
				};
				RangeGrouping rangeGrouping = new RangeGrouping()
				{
					Item = unindexedFieldPropertyPath,
					Field = calendarItemBase
				};
				changes.Add(rangeGrouping);
			}
		}

		private void AddIsReadChange(List<GroupingBase> changes)
		{
			if (this.HasIsReadChange)
			{
				// The read value is stored in IsResponseRequestedFlag with IsOrganizerFlag true.
				// MsExchangeMessageInfo uses that value only when IsOrganizerFlag is true.
				CalendarItemBase calendarItemBase = new CalendarItemBase()
				{
					IsResponseRequestedFlag = this.IsRead.Value,
					IsOrganizerFlag = true
				};
				UnindexedFieldPropertyPath unindexedFieldPropertyPath = new UnindexedFieldPropertyPath()
				{
					FieldUri = UnindexedFieldURIType.messageIsRead
				};
				RangeGrouping rangeGrouping = new RangeGrouping()
				{
					Item = unindexedFieldPropertyPath,
					Field = calendarItemBase
				};
				changes.Add(rangeGrouping);
			}
		}
	}
}
