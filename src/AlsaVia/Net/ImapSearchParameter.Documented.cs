using System;
using System.Collections;
using System.Globalization;
using System.Text;
using AlsaVia;

namespace AlsaVia.Net
{
	/// <summary>
	/// Represents search criteria for Imap.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Represents search criteria for Imap.
	/// </para>
	/// </remarks>
	public class ImapSearchParameter
	{
		#region members

		/// <summary>
		/// _type decides which of the two arrays below is set: Leaf uses _values, while And, Or and
		/// Not use _parameters. The other array stays null.
		/// </summary>
		private readonly ImapSearchParameterType _type;
		private readonly ImapSearchParameter[] _parameters;
		private readonly object[] _values;
		/// <summary>
		/// Month names come from this fixed table rather than from a culture, so the written date
		/// does not depend on the current locale.
		/// </summary>
		private static readonly string[] _months = new string[]
		{
			"Jan",
			"Feb",
			"Mar",
			"Apr",
			"May",
			"Jun",
			"Jul",
			"Aug",
			"Sep",
			"Oct",
			"Nov",
			"Dec"
		};
		/// <summary>
		/// These are the whole-day forms of DateTime.MinValue and MaxValue. They mark an open lower
		/// or upper bound once inputs have been truncated to whole days.
		/// </summary>
		private static readonly DateTime _minDate = System.DateTime.MinValue.Date;
		private static readonly DateTime _maxDate = System.DateTime.MaxValue.Date;

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of object &lt;see cref="ImapSearchParameter">AlsaVia.Net.ImapSearchParameter&lt;/see>.
		/// </summary>
		/// <param name="type">
		/// Specifies type of search parameter. This can be one of the &lt;see cref="ImapSearchParameterType">AlsaVia.Net.ImapSearchParameterType&lt;/see> enumeration values.
		/// </param>
		/// <param name="parameters">
		/// Specifies child search parameters.
		/// </param>
		private ImapSearchParameter(ImapSearchParameterType type, params ImapSearchParameter[] parameters)
		{
			this._type = type;
			this._parameters = parameters;
		}
	
		/// <summary>
		/// Initializes a new instance of object &lt;see cref="ImapSearchParameter">AlsaVia.Net.ImapSearchParameter&lt;/see>.
		/// </summary>
		/// <param name="values">
		/// Values.
		/// </param>
		private ImapSearchParameter(params object[] values)
		{
			// _values[0] is the key name, or the ImapMessageSet itself for a sequence-number set.
			// Any later items are that key's arguments.
			this._type = ImapSearchParameterType.Leaf;
			this._values = values;
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets type of search parameter.
		/// </summary>
		/// <remarks>
		/// Gets type of search parameter.
		/// </remarks>
		public ImapSearchParameterType Type
		{
			get
			{
				return this._type;
			}
		}

		/// <summary>
		/// Gets child parameters count.
		/// </summary>
		/// <remarks>
		/// Gets child parameters count.
		/// </remarks>
		public int ChildCount
		{
			get
			{
				// Leaves have no child array, so they report zero.
				return (this._parameters == null ? 0 : this._parameters.Length);
			}
		}

		/// <summary>
		/// Gets child parameter with speicified index.
		/// </summary>
		/// <param name="index">
		/// Child parameter index.
		/// </param>
		/// <remarks>
		/// Gets child parameter with speicified index.
		/// </remarks>
		public ImapSearchParameter this[int index]
		{
			get
			{
				return this._parameters[index];
			}
		}

		/// <summary>
		/// Gets leaf item name, if this is leaf item. Otherwise null.
		/// </summary>
		/// <remarks>
		/// Gets leaf item name, if this is leaf item. Otherwise null.
		/// </remarks>
		public string Name
		{
			get
			{
				if (this._type != ImapSearchParameterType.Leaf)
				{
					return null;
				}

				// A leaf whose first value is not a string holds a bare sequence-number set. It is
				// reported under the name NUMBER.
				string name = this._values[0] as string;
				if (name == null)
				{
					name = "NUMBER";
				}

				return name;
			}
		}

		/// <summary>
		/// Gets leaf item value, if this is leaf item. Otherwise null.
		/// </summary>
		/// <remarks>
		/// Gets leaf item value, if this is leaf item. Otherwise null.
		/// </remarks>
		public object Value
		{
			get
			{
				if (this._type != ImapSearchParameterType.Leaf)
				{
					return null;
				}

				// A bare set is returned from index 0. A UID set sits at index 1 after the UID key
				// and is returned by the last statement.
				if (this._values[0] is ImapMessageSet)
				{
					return this._values[0];
				}

				// Single-token keys such as SEEN or ALL carry no value.
				if (this._values.Length == 1)
				{
					return null;
				}

				// HEADER stores the header name and the term separately, so both are returned as a
				// two-element array.
				if (this.Name == "HEADER")
				{
					return new string[] { (string) this._values[1], (string) this._values[2] };
				}

				return this._values[1];
			}
		}

		#endregion

		#region internal methods

		/// <summary>
		/// Checks if method search paramenter is valid for specified encoding.
		/// </summary>
		/// <param name="encoding">
		/// Encoding.
		/// </param>
		/// <param name="isAscii">
		/// Flag, indicating if strings contain only characters that are in ASCII range.
		/// </param>
		/// <returns>
		/// True if parameter is valid, false otherwise.
		/// </returns>
		internal bool CanEncode(Encoding encoding, ref bool isAscii)
		{
			// Leaves keep their strings in _values and have no _parameters. And, Or and Not nodes
			// have the reverse, so the type decides which array is read.
			if (this._type != ImapSearchParameterType.And && this._type != ImapSearchParameterType.Or &&
				this._type != ImapSearchParameterType.Not)
			{
				// check strings
				for (int i = 0; i < this._values.Length; i++)
				{
					// Non-string values such as dates, sizes and message sets are not checked.
					string strParam = this._values[i] as string;
					if (strParam != null)
					{
						// isAscii is only ever cleared, never set back to true, so the caller must
						// pass true to learn whether the whole tree is ASCII. Once it is cleared,
						// the character scan is skipped for the remaining strings.
						if (isAscii)
						{
							for (int j = 0; j < strParam.Length; j++)
							{
								char ch = strParam[j];
								// sbyte.MaxValue is 127, the top of the ASCII range.
								if (ch > sbyte.MaxValue)
								{
									isAscii = false;
									break;
								}
							}
						}

						// Round-tripping through the encoding detects characters it cannot
						// represent, because they come back replaced and the strings no longer
						// match.
						byte[] bytes = encoding.GetBytes(strParam);
						string newStrParam = encoding.GetString(bytes, 0, bytes.Length);
						if (strParam != newStrParam)
						{
							return false;
						}
					}
				}
			}
			else
			{
				// check child parameters
				for (int i = 0; i < this._parameters.Length; i++)
				{
					// The walk stops at the first child that fails, so isAscii then reflects only
					// the children visited so far.
					if (!this._parameters[i].CanEncode(encoding, ref isAscii))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Appends this parameters to string list.
		/// </summary>
		/// <param name="list">
		/// String list.
		/// </param>
		/// <param name="onlyAscii">
		/// Flag, indicating if only ASCII characters should be used.
		/// </param>
		internal void WriteTo(IList list, bool onlyAscii)
		{
			switch (this._type)
			{
				case ImapSearchParameterType.And:
					// The And factory returns a lone child unwrapped, so an And node built there
					// always has two or more children.
					if (this._parameters.Length < 2)
					{
						throw new Exception("Invalid count of arguments.");
					}
					
					// The server combines consecutive search keys with AND, so children are
					// written one after another without an operator or parentheses.
					for (int i = 0; i < this._parameters.Length; i++)
					{
						// NOTE! Because we don't have to surround with parenthesis we can pass onlyAscii flag to children
						this._parameters[i].WriteTo(list, onlyAscii);
					}
					break;

				case ImapSearchParameterType.Or:
					if (this._parameters.Length < 2)
					{
						throw new Exception("Invalid count of arguments.");
					}
					
					this.AppendOrToList(list, onlyAscii, 0, this._parameters.Length);
					break;

				case ImapSearchParameterType.Not:
					if (this._parameters.Length != 1)
					{
						throw new Exception("Invalid count of arguments.");
					}
					
					// A leaf with a single token, such as SEEN, can follow NOT directly. Any other
					// child spans several tokens and is enclosed in parentheses so that NOT
					// applies to all of them.
					if (this._parameters[0].Type == ImapSearchParameterType.Leaf && this._parameters[0]._values.Length == 1)
					{
						// Because we don't have to surround with parenthesis we can pass onlyAscii flag to children
						list.Add("NOT");
						this._parameters[0].WriteTo(list, onlyAscii);
					}
					else
					{
						list.Add("NOT");
						list.Add(ListMarker.OpParenthesisStart);
						this._parameters[0].WriteTo(list, onlyAscii);
						list.Add(ListMarker.OpParenthesisEnd);
					}
					break;

				case ImapSearchParameterType.Leaf:
					// use HEADER ... instead of specific header for address conditions, so that encoding is performed properly
					if (onlyAscii)
					{
						// For a sequence-number set, _values[0] is the ImapMessageSet itself, so
						// name is null and that leaf is written normally.
						string name = this._values[0] as string;
						if (name != null)
						{
							switch (name)
							{
								case "FROM":
								case "TO":
								case "CC":
								case "BCC":
									list.Add("HEADER");
									list.Add(name);
									list.Add(this._values[1]);
									// Returning here keeps the loop below from writing the
									// original address key a second time.
									return;
							}
						}
					}
					
					// Dates become the day-month-year form and list markers pass through as
					// objects. Every other value, such as a size or a message set, is written via
					// ToString.
					for (int i = 0; i < this._values.Length; i++)
					{
						object value = this._values[i];
						if (value is DateTime)
						{
							list.Add(ConvertDate((DateTime) value));
						}
						else if (value is ListMarker)
						{
							list.Add(value);
						}
						else
						{
							list.Add(value.ToString());
						}
					}
					break;

				default:
					// Reached only if Type holds a value other than the four handled above.
					throw new Exception("Invalid use of method.");
			}
		}

		/// <summary>
		/// Appends unrolled disjunctive parameter to list.
		/// </summary>
		/// <param name="list">
		/// String list.
		/// </param>
		/// <param name="onlyAscii">
		/// Flag, indicating if only ASCII characters should be used.
		/// </param>
		/// <param name="start">
		/// First item index.
		/// </param>
		/// <param name="end">
		/// Last item index.
		/// </param>
		private void AppendOrToList(IList list, bool onlyAscii, int start, int end)
		{
			int count = (end - start);
			// WriteTo passes at least two children, and splitting three or more always leaves both
			// halves non-empty, so this guard does not trigger on the shown call paths.
			if (count <= 0)
			{
				throw new Exception("Invalid use of method.");
			}
			// A single child is written bare, because the enclosing call has already added the
			// parentheses around it.
			if (count == 1)
			{
				// we are inside tree and must append to parent
				this._parameters[start].WriteTo(list, onlyAscii);
			}
			else if (count == 2)
			{
				list.Add("OR");
				list.Add(ListMarker.OpParenthesisStart);
				this._parameters[start].WriteTo(list, onlyAscii);
				list.Add(ListMarker.OpParenthesisEnd);
				list.Add(ListMarker.OpParenthesisStart);
				this._parameters[start + 1].WriteTo(list, onlyAscii);
				list.Add(ListMarker.OpParenthesisEnd);
			}
			else if (count > 2)
			{
				// The server OR takes exactly two keys, so longer lists are split in half and
				// nested. Five children give OR (OR (p0) (p1)) (OR (p2) (OR (p3) (p4))); nesting
				// depth grows with the log of the count.
				int index = (start + end) / 2;

				list.Add("OR");
				list.Add(ListMarker.OpParenthesisStart);
				this.AppendOrToList(list, onlyAscii, start, index);
				list.Add(ListMarker.OpParenthesisEnd);
				list.Add(ListMarker.OpParenthesisStart);
				this.AppendOrToList(list, onlyAscii, index, end);
				list.Add(ListMarker.OpParenthesisEnd);
			}
		}

		#endregion

		#region overrides

		/// <summary>
		/// Gets string that represents this instance. Note that this is not exactly valid string that must be used in IMAP.
		/// </summary>
		/// <returns>
		/// Returns string that represents this instance.
		/// </returns>
		/// <remarks>
		/// Gets string that represents this instance. Note that this is not exactly valid string that must be used in IMAP.
		/// </remarks>
		public override string ToString()
		{
			// onlyAscii is false here, so address keys appear as FROM, TO, CC or BCC rather than
			// in the HEADER form.
			ArrayList list = new ArrayList();
			this.WriteTo(list, false);

			StringBuilder str = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				// Tokens are separated by one space, except right after an opening parenthesis or
				// right before a closing one. Items are compared by reference against the marker
				// objects.
				if (i > 0 &&
                    list[i - 1] != ListMarker.OpParenthesisStart &&
                    list[i] != ListMarker.OpParenthesisEnd)
				{
					str.Append(' ');
				}

				string strItem = list[i] as string;
				if (strItem != null)
				{
					// Strings are quoted only where ImapHelpers.QuoteIfNeeded decides. Markers and
					// other objects are appended via their ToString.
					str.Append(ImapHelpers.QuoteIfNeeded(strItem));
				}
				else
				{
					str.Append(list[i]);
				}
			}

			return str.ToString();
		}

		#endregion

		#region static methods
		
		/// <summary>
		/// Checks if search parameter array is valid.
		/// </summary>
		/// <param name="parameters">
		/// Search parameters.
		/// </param>
		/// <returns>
		/// Returns checked search parameters array.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// If <i>parameters</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// If <i>parameters</i> have zero length.
		/// </exception>
		private static ImapSearchParameter[] CheckParameters(ImapSearchParameter[] parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			// Nulls are dropped before the length check, so an array holding only nulls throws
			// ArgumentException rather than ArgumentNullException.
			if (Array.IndexOf(parameters, null) >= 0)
			{
				ArrayList list = new ArrayList();
				for (int i = 0; i < parameters.Length; i++)
				{
					if (parameters[i] != null)
					{
						list.Add(parameters[i]);
					}
				}

				parameters = (ImapSearchParameter[]) list.ToArray(typeof (ImapSearchParameter));
			}
			if (parameters.Length == 0)
			{
				throw new ArgumentException("At least one search parameter must be specified.", "parameters");
			}

			// When there were no nulls, this is the caller's own array, and the new node stores it
			// as its child array without a copy.
			return parameters;
		}

		/// <summary>
		/// Gets new conjugative search parameter.
		/// </summary>
		/// <param name="parameters">
		/// Search parameters.
		/// </param>
		/// <returns>
		/// Returns conjugative search parameter.
		/// </returns>
		/// <remarks>
		/// Gets new conjugative search parameter. If only one paramenter is specified, then only that parameter will be returned.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// If <i>parameters</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// If <i>parameters</i> have zero length.
		/// </exception>
		public static ImapSearchParameter And(params ImapSearchParameter[] parameters)
		{
			parameters = CheckParameters(parameters);
			// A single criterion is returned itself rather than wrapped, so this method never
			// builds a node with fewer than two children.
			if (parameters.Length == 1)
			{
				return parameters[0];
			}

			return new ImapSearchParameter(ImapSearchParameterType.And, parameters);
		}

		/// <summary>
		/// Gets new disjunctive search parameter.
		/// </summary>
		/// <param name="parameters">
		/// Search parameters.
		/// </param>
		/// <returns>
		/// Returns disjunctive search parameter.
		/// </returns>
		/// <remarks>
		/// Gets new disjunctive search parameter.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// If <i>parameters</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// If <i>parameters</i> have zero length.
		/// </exception>
		public static ImapSearchParameter Or(params ImapSearchParameter[] parameters)
		{
			parameters = CheckParameters(parameters);
			// As in And, a single criterion is returned unwrapped.
			if (parameters.Length == 1)
			{
				return parameters[0];
			}

			return new ImapSearchParameter(ImapSearchParameterType.Or, parameters);
		}

		/// <summary>
		/// Gets new invertive search parameter.
		/// </summary>
		/// <param name="parameter">
		/// Search parameter.
		/// </param>
		/// <remarks>
		/// Gets new invertive search parameter.
		/// </remarks>
		/// <returns>
		/// Returns disjunctive search parameter.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// If <i>paremeter</i> is null.
		/// </exception>
		public static ImapSearchParameter Not(ImapSearchParameter parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			// A double negation is not collapsed; each call adds another NOT.
			return new ImapSearchParameter(ImapSearchParameterType.Not, parameter);
		}

		#region arrival date

		/// <summary>
		/// Gets search parameter, that specifies arrival date.
		/// </summary>
		/// <param name="on">
		/// Exact date to match.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies arrival date.
		/// </remarks>
		/// <exception cref="System.ArgumentOutOfRangeException"><i>on</i> is less than 1970 year.</exception>
		public static ImapSearchParameter Arrived(DateTime on)
		{
			// Only the year is checked. The time of day stays on the value, but ConvertDate writes
			// only the day, month and year.
			if (on.Year < 1970)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("on", on, "Argument is out of range of valid values.");
			}

			return new ImapSearchParameter("ON", on);
		}

		/// <summary>
		/// Gets search parameter, that specifies arrival date.
		/// </summary>
		/// <param name="since">
		/// Arrived after this date. Specify &lt;see cref="System.DateTime.MinValue"/> if you eant to ignore this parameter.
		/// </param>
		/// <param name="before">
		/// Arrive before this date.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies arrival date.
		/// </remarks>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <para><i>since</i> is less than 1970 year.</para>
		/// <para>-or-</para>
		/// <para><i>before</i> is less than 1970 year.</para>
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>since</i> must be smaller than <i>before</i>.
		/// </exception>
		public static ImapSearchParameter Arrived(DateTime since, DateTime before)
		{
			// Times of day are dropped first so the bounds compare as whole days. A since of
			// DateTime.MinValue becomes _minDate and marks an open lower bound.
			since = since.Date;
			before = before.Date;
			
			if (since > before)
			{
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			}
			// _minDate is exempt from the 1970 limit because it stands for no lower bound.
			if (since.Year < 1970 && since != _minDate)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("since", since, "Argument is out of range of valid values.");
			}
			if (before.Year < 1970)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("before", before, "Argument is out of range of valid values.");
			}
			
			// Equal days collapse to a single ON key.
			if (since == before)
			{
				return Arrived(since);
			}

			// SINCE matches on or after its day and BEFORE matches strictly before its day, so
			// together they cover since up to the day before before. Open bounds are left out, and
			// with both bounds open every message matches.
			if (since > _minDate)
			{
				if (before < _maxDate)
				{
					return And(
						new ImapSearchParameter("SINCE", since),
						new ImapSearchParameter("BEFORE", before)
					);
				}
				else
				{
					return new ImapSearchParameter("SINCE", since);
				}
			}
			else
			{
				if (before < _maxDate)
				{
					return new ImapSearchParameter("BEFORE", before);
				}
				else
				{
					return All;
				}
			}
		}

		#endregion

		#region sent date

		/// <summary>
		/// Gets search paramter, that specifies sent date.
		/// </summary>
		/// <param name="on">
		/// Exact date to match.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search paramter, that specifies sent date.
		/// </remarks>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <i>on</i> is less than 1970 year.
		/// </exception>
		public static ImapSearchParameter Sent(DateTime on)
		{
			if (on.Year < 1970)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("on", on, "Argument is out of range of valid values.");
			}

			return new ImapSearchParameter("SENTON", on);
		}

		/// <summary>
		/// Gets search paramter, that specifies sent date.
		/// </summary>
		/// <param name="since">
		/// Sent after this date.
		/// </param>
		/// <param name="before">
		/// Sent before this date.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search paramter, that specifies sent date.
		/// </remarks>
		/// <exception cref="System.ArgumentException">
		/// <i>since</i> must be smaller than <i>before</i>.
		/// </exception>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <para><i>since</i> is less than 1970 year.</para>
		/// <para>-or-</para>
		/// <para><i>before</i> is less than 1970 year.</para>
		/// </exception>
		public static ImapSearchParameter Sent(DateTime since, DateTime before)
		{
			// As in Arrived, times of day are dropped and _minDate and _maxDate mark open bounds.
			// The keys here compare against the sent date rather than the arrival date.
			since = since.Date;
			before = before.Date;
			
			if (since > before)
			{
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			}
			if (since.Year < 1970 && since != _minDate)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("since", since, "Argument is out of range of valid values.");
			}
			if (before.Year < 1970)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("before", before, "Argument is out of range of valid values.");
			}
			
			if (since == before)
			{
				return Sent(since);
			}

			if (since > _minDate)
			{
				if (before < _maxDate)
				{
					return And(
						new ImapSearchParameter("SENTSINCE", since),
						new ImapSearchParameter("SENTBEFORE", before)
					);
				}
				else
				{
					return new ImapSearchParameter("SENTSINCE", since);
				}
			}
			else
			{
				if (before < _maxDate)
				{
					return new ImapSearchParameter("SENTBEFORE", before);
				}
				else
				{
					return All;
				}
			}
		}

		#endregion

		#region message size

		/// <summary>
		/// Gets search parameter, that specifies message size.
		/// </summary>
		/// <param name="min">
		/// Minumum size of message. Specify zero if you want to not specify minimum size.
		/// </param>
		/// <param name="max">
		/// Maxumim size of message. Specify <see cref="System.Int64.MaxValue">Int64.MaxValue</see> if you want to not specify maximum size.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies message size.
		/// </remarks>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <para><i>min</i> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><i>max</i> is less than zero.</para>
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>min</i> must be smaller or equal to <i>max</i>.
		/// </exception>
		public static ImapSearchParameter Size(long min, long max)
		{
			if (min < 0)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("min", min, "Argument is out of range of valid values.");
			}
			if (max < 0)
			{
				throw ArgumentExceptionFactory.ArgumentOutOfRange("max", max, "Argument is out of range of valid values.");
			}
			if (min > max)
			{
				throw new ArgumentException("Lower bound is greater that upper bound.", "min");
			}

			// LARGER and SMALLER compare strictly, so the inclusive bounds are widened by one.
			// Size(100, 200) becomes LARGER 99 SMALLER 201, which matches sizes 100 through 200.
			min--;
			// The increment is skipped at long.MaxValue so it cannot overflow. A max of
			// long.MaxValue - 1 also reaches long.MaxValue here and is then treated as having no
			// upper bound.
			if (max < long.MaxValue)
			{
				max++;
			}

			// A min of 0 or 1 leaves min at -1 or 0 here, so no LARGER key is emitted for either.
			if (min > 0)
			{
				if (max < long.MaxValue)
				{
					return And(
						new ImapSearchParameter("LARGER", min),
						new ImapSearchParameter("SMALLER", max)
					);
				}
				else
				{
					return new ImapSearchParameter("LARGER", min);
				}
			}
			else
			{
				if (max < long.MaxValue)
				{
					return new ImapSearchParameter("SMALLER", max);
				}
				else
				{
					return All;
				}
			}
		}

		#endregion

		#region text

		/// <summary>
		/// Gets search parameter, that specifies that message subject may contain specified search term.
		/// </summary>
		/// <param name="queryTerm">
		/// Search term.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies that message subject may contain specified search term.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>queryTerm</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>queryTerm</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Subject(string queryTerm)
		{
			CheckSearchTerm("queryTerm", queryTerm);

			return new ImapSearchParameter("SUBJECT", queryTerm);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message header or body may contain specified search term.
		/// </summary>
		/// <param name="queryTerm">
		/// Search term.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies that message header or body may contain specified search term.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>queryTerm</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>queryTerm</i> has zero length.
		/// </exception>
		public static ImapSearchParameter FullText(string queryTerm)
		{
			CheckSearchTerm("queryTerm", queryTerm);

			return new ImapSearchParameter("TEXT", queryTerm);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message body may contain specified search term.
		/// </summary>
		/// <param name="queryTerm">
		/// Search term.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies that message body may contain specified search term.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>queryTerm</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>queryTerm</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Body(string queryTerm)
		{
			CheckSearchTerm("queryTerm", queryTerm);

			return new ImapSearchParameter("BODY", queryTerm);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message header field has specified value.
		/// </summary>
		/// <param name="headerName">
		/// Header name, that must match specified query term.
		/// </param>
		/// <param name="queryTerm">
		/// Search term.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies that message header field may contain specified search term.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>queryTerm</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>queryTerm</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Header(string headerName, string queryTerm)
		{
			if (headerName == null)
			{
				// A null name is treated as empty. An empty name passes the character loop below
				// because it has no characters.
				headerName = "";
			}

			CheckSearchTerm("queryTerm", queryTerm);

			// Header-field         =      1*<any CHAR, excluding CTLs, SPACE, and ":">
			// CHAR = ASCII (0 - 127) characters
			// CTL =  ASCII (0-31, 127) control characters
			// SPACE = 32 (' ')

            for (int i = 0; i < headerName.Length; i++)
			{
				// Only ASCII letters, digits and hyphen are accepted, which is a narrower set than
				// the grammar above allows.
				char ch = headerName[i];
				if (
					!(
						(ch >= 'a' && ch <= 'z') || 
						(ch >= 'A' && ch <= 'Z') || 
						(ch >= '0' && ch <= '9') || 
						(ch == '-')
					)
				   )
				{
					throw new ArgumentException("Header name is invalid.", "headerName");
				}
			}

			return new ImapSearchParameter("HEADER", headerName, queryTerm);
		}

		#endregion

		#region addresses

		/// <summary>
		/// Gets search parameter, that specifies that message addressed from field must contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed from field must contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter From(string address)
		{
			CheckSearchTerm("address", address);

			return new ImapSearchParameter("FROM", address);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed to field must contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed to field must contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter To(string address)
		{
			CheckSearchTerm("address", address);

			return new ImapSearchParameter("TO", address);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed copy field must contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed copy field must contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Cc(string address)
		{
			CheckSearchTerm("address", address);

			return new ImapSearchParameter("CC", address);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed copy hidden field must contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed copy hidden field must contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Bcc(string address)
		{
			CheckSearchTerm("address", address);

			return new ImapSearchParameter("BCC", address);
		}

		#endregion

		#region keyword

		/// <summary>
		/// Gets search parameter, that specifies that message must have specified keyword.
		/// </summary>
		/// <param name="keyword">
		/// Keyword (atom value).
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message must have specified keyword.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>keyword</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>keyword</i> has zero length.
		/// </exception>
		public static ImapSearchParameter Keyword(string keyword)
		{
			if (keyword == null)
			{
				throw new ArgumentNullException("keyword");
			}
			if (keyword.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "keyword");
			}
			// Validate keyword
			ImapHelpers.ValidateKeywords(new string[] { keyword });

			return new ImapSearchParameter("KEYWORD", keyword);
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must not have specified keyword.
		/// </summary>
		/// <param name="keyword">
		/// Keyword (atom).
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message must not have specified keyword.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>keyword</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>keyword</i> has zero length.
		/// </exception>
		public static ImapSearchParameter NotKeyword(string keyword)
		{
			if (keyword == null)
			{
				throw new ArgumentNullException("keyword");
			}
			if (keyword.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "keyword");
			}
			// Validate keyword
			ImapHelpers.ValidateKeywords(new string[] { keyword });
			
			return new ImapSearchParameter("UNKEYWORD", keyword);
		}

		#endregion

		#region message set

		/// <summary>
		/// Gets search parameter, that specifies that message set must have specified.
		/// </summary>
		/// <param name="messageSet">
		/// Message set.
		/// </param>
		/// <returns>
		/// Search parameter.
		/// </returns>
		/// <remarks>
		/// Gets search parameter, that specifies that message set must have specified.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>messageSet</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>messageSet</i> is empty message set.
		/// </exception>
		public static ImapSearchParameter MessageSet(ImapMessageSet messageSet)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			if (messageSet.Count == 0)
			{
				throw new ArgumentException("Message set cannot be empty.", "messageSet");
			}

			// A UID set is written after the UID key. A sequence-number set is written bare, as
			// its own search key.
			return (messageSet.IsUniqueIdSet ? new ImapSearchParameter("UID", messageSet) : new ImapSearchParameter(messageSet));
		}

		#endregion

		#region inverted text

		/// <summary>
		/// Gets search parameter, that specifies that message addressed from field must not contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed from field must not contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter NotFrom(string address)
		{
			CheckSearchTerm("address", address);

			// The term is checked here, before wrapping. Under onlyAscii the inner key is
			// rewritten as HEADER FROM, which Not encloses in parentheses.
			return Not(new ImapSearchParameter("FROM", address));
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed to field must not contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed to field must not contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter NotTo(string address)
		{
			CheckSearchTerm("address", address);

			return Not(new ImapSearchParameter("TO", address));
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed copy field must not contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed copy field must not contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter NotCC(string address)
		{
			CheckSearchTerm("address", address);

			return Not(new ImapSearchParameter("CC", address));
		}

		/// <summary>
		/// Gets search parameter, that specifies that message addressed copy hidden field must not contain specified text.
		/// </summary>
		/// <param name="address">
		/// Search text.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message addressed copy hidden field must not contain specified text.
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">
		/// <i>address</i> is null.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>address</i> has zero length.
		/// </exception>
		public static ImapSearchParameter NotBcc(string address)
		{
			CheckSearchTerm("address", address);

			return Not(new ImapSearchParameter("BCC", address));
		}

		#endregion

		#region flags

		/// <summary>
		/// Gets search parameter, that specifies that message must have all specified flags.
		/// </summary>
		/// <param name="flags">
		/// Flags.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message must have all specified flags.
		/// </remarks>
		/// <returns>
		/// Search parameter.
		/// </returns>
		public static ImapSearchParameter HasFlagsAllOf(ImapMessageFlags flags)
		{
			ArrayList list = new ArrayList();
			if ((flags & ImapMessageFlags.Answered) != 0)
			{
				list.Add(new ImapSearchParameter("ANSWERED"));
			}
			if ((flags & ImapMessageFlags.Deleted) != 0)
			{
				list.Add(new ImapSearchParameter("DELETED"));
			}
			if ((flags & ImapMessageFlags.Draft) != 0)
			{
				list.Add(new ImapSearchParameter("DRAFT"));
			}
			if ((flags & ImapMessageFlags.Flagged) != 0)
			{
				list.Add(new ImapSearchParameter("FLAGGED"));
			}
			if ((flags & ImapMessageFlags.Seen) != 0)
			{
				list.Add(new ImapSearchParameter("SEEN"));
			}
			if ((flags & ImapMessageFlags.Recent) != 0)
			{
				list.Add(new ImapSearchParameter("RECENT"));
			}
			// With none of the six handled flags set, every message matches; any other bits in
			// flags are ignored. When exactly one flag is set, And returns that leaf directly.
			if (list.Count == 0)
			{
				return All;
			}

			return And((ImapSearchParameter[]) list.ToArray(typeof (ImapSearchParameter)));
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must not have any specified flags.
		/// </summary>
		/// <param name="flags">
		/// Flags.
		/// </param>
		/// <remarks>
		/// Gets search parameter, that specifies that message must not have any specified flags.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter HasFlagsNoneOf(ImapMessageFlags flags)
		{
			ArrayList list = new ArrayList();
			if ((flags & ImapMessageFlags.Answered) != 0)
			{
				list.Add(new ImapSearchParameter("UNANSWERED"));
			}
			if ((flags & ImapMessageFlags.Deleted) != 0)
			{
				list.Add(new ImapSearchParameter("UNDELETED"));
			}
			if ((flags & ImapMessageFlags.Draft) != 0)
			{
				list.Add(new ImapSearchParameter("UNDRAFT"));
			}
			if ((flags & ImapMessageFlags.Flagged) != 0)
			{
				list.Add(new ImapSearchParameter("UNFLAGGED"));
			}
			if ((flags & ImapMessageFlags.Seen) != 0)
			{
				list.Add(new ImapSearchParameter("UNSEEN"));
			}
			if ((flags & ImapMessageFlags.Recent) != 0)
			{
				// The absence of Recent is expressed with OLD, which has no UN prefix.
				list.Add(new ImapSearchParameter("OLD"));
			}
			if (list.Count == 0)
			{
				return All;
			}

			return And((ImapSearchParameter[]) list.ToArray(typeof (ImapSearchParameter)));
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must have RECENT flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must have RECENT flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter Recent
		{
			get
			{
				return new ImapSearchParameter("RECENT");
			}
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must have DELETED flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must have DELETED flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter Deleted
		{
			get
			{
				return new ImapSearchParameter("DELETED");
			}
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must have RECENT flag set and doesn't have SEEN flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must have RECENT flag set and doesn't have SEEN flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter New
		{
			get
			{
				return new ImapSearchParameter("NEW");
			}
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must not have RECENT flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must not have RECENT flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter NotRecent
		{
			get
			{
				return new ImapSearchParameter("OLD");
			}
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must not have SEEN flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must not have SEEN flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter NotSeen
		{
			get
			{
				return new ImapSearchParameter("UNSEEN");
			}
		}

		/// <summary>
		/// Gets search parameter, that specifies that message must not have SEEN flag set.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that specifies that message must not have SEEN flag set.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter Unread
		{
			get
			{
				// This is the same key as NotSeen, UNSEEN.
				return NotSeen;
			}
		}

		#endregion

		#region all

		/// <summary>
		/// Gets search parameter, that matches all messages.
		/// </summary>
		/// <remarks>
		/// Gets search parameter, that matches all messages.
		/// </remarks>
		/// <returns>
		/// Returns search parameter.
		/// </returns>
		public static ImapSearchParameter All
		{
			get
			{
			    // Each access builds a new instance, so callers never share a node.
			    return new ImapSearchParameter("ALL");
			}
		}

		#endregion

		#region helpers

		/// <summary>
		/// Checks that search term is not null and not empty.
		/// </summary>
		/// <param name="paramName">
		/// Name of the checked argument.
		/// </param>
		/// <param name="value">
		/// Search term.
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// <i>value</i> is null reference.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// <i>value</i> has zero length.
		/// </exception>
		private static void CheckSearchTerm(string paramName, string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(paramName);
			}
			if (value.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", paramName);
			}
		}

		/// <summary>
		/// Converts datetime to valid IMAP date string.
		/// </summary>
		/// <param name="dateTime">
		/// Datetime to convert.
		/// </param>
		/// <returns>
		/// Returns converted datetime.
		/// </returns>
		private static string ConvertDate(DateTime dateTime)
		{
			// Month runs from 1 to 12, so subtracting one indexes the table. Day is padded to two
			// digits and year to four, so day 5 is written as "05".
			string month = _months[dateTime.Month - 1];

			// format: <day> '-' <month> '-' <year>
			return string.Format(CultureInfo.InvariantCulture, "{0:00}-{1}-{2:0000}", dateTime.Day, month, dateTime.Year);
		}

		#endregion

		#endregion
	}
}
