using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AlsaVia.Mail;

/// <summary>
/// An inclusive run of sequence numbers or UIDs. Sorting compares only the lower bound, which is
/// what Normalize needs.
/// </summary>
internal class MessageRange : System.IComparable
{
    private uint first;
    private uint last;

    /// <summary>
    /// The bounds are ordered here, so first is never greater than last whatever the argument
    /// order.
    /// </summary>
    public MessageRange(uint value1, uint value2)
	{
		first = System.Math.Min(value1, value2);
		last = System.Math.Max(value1, value2);
	}

	public override string ToString()
	{
		if (first == last)
		{
			return first.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		// Two adjacent numbers are written as a list, "4,5", instead of the range "4:5".
		if (first == last - 1)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", first, last);
		}
		// When last is int.MaxValue it stands for an open end and is written as "n:*". Below that,
		// a "first:last" range is written.
		if (last < int.MaxValue)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", first, last);
		}
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:*", first);
	}

	public bool Contains(uint value)
	{
		return value >= first && value <= last;
	}

	public MessageRange Merge(MessageRange other)
	{
		// This joins ranges that overlap or touch, such as 1:3 with 4:6 giving 1:6. It assumes
		// other starts at or after first, which holds because Normalize sorts the list first. It
		// returns null when there is a gap between the ranges.
		if (Contains(other.first) || last == other.first - 1)
		{
			return new MessageRange(first, System.Math.Max(last, other.last));
		}
		return null;
	}

	public bool IsAll
	{
		get
		{
			return first == 1 && last == int.MaxValue;
		}
	}

	public int CompareTo(object obj)
	{
		MessageRange other = (MessageRange)obj;
		return first.CompareTo(other.first);
	}

	/// <summary>
	/// The range 1 to int.MaxValue is rendered as "1:*", meaning every message.
	/// </summary>
	public static readonly MessageRange All = new MessageRange(1, int.MaxValue);
}


namespace AlsaVia.Net
{
    /// <summary>
	/// <para>Represents a group of messages within a folder by the sequence indexes or unique ids of the messages.</para>
	/// </summary>
	public class ImapMessageSet
	{
		private readonly ArrayList ranges = new ArrayList();
		private CommandPriority kind;
		private uint uidValidity;

		/// <summary>
		/// <para>Gets the message set containing all messages in the target folder.</para>
		/// </summary>
		public static ImapMessageSet All
		{
			get
			{
				ImapMessageSet set = new ImapMessageSet();
				set.AddRange(1, int.MaxValue);
				return set;
			}
		}

		/// <summary>
		/// Only the first range is checked. After Normalize, a set covering everything has a single
		/// range starting at 1.
		/// </summary>
		internal bool IsAll
		{
			get
			{
				if (ranges.Count == 0)
				{
					return false;
				}
				MessageRange r = (MessageRange)ranges[0];
				return r.IsAll;
			}
		}

        /// <summary>
        /// Returns the message set in IMAP syntax.
        /// </summary>
        /// <returns>The message set in IMAP syntax.</returns>
		public override string ToString()
		{
			return BuildString(uidValidity).ToString();
		}

		internal StringBuilder BuildString(uint validity)
		{
			// A set that never received a value has kind 0 and renders as an empty string rather
			// than throwing.
			if (kind == 0)
			{
				return new StringBuilder();
			}
			// A UID set is tied to the folder state it was built for. Sequence sets keep
			// uidValidity at 0, so this check never applies to them.
			if (uidValidity > 0 && validity != uidValidity)
			{
				throw new ArgumentException("Specified message set contains messages that do not belong to the current folder.");
			}
			if (ranges.Count == 0)
			{
				throw new ImapException("Message set is empty.", ImapExceptionStatus.OperationFailure);
			}
			StringBuilder builder = new StringBuilder();
			for (int index = 0; index < ranges.Count; index++)
			{
				if (index > 0)
				{
					builder.Append(',');
				}
				builder.Append(ranges[index].ToString());
			}
			return builder;
		}

		internal CommandPriority Kind
		{
			get
			{
				// An empty set reports itself as sequence numbers, so callers never see kind 0.
				if (kind == 0)
				{
					return CommandPriority.Normal;
				}
				return kind;
			}
		}

		public bool IsUniqueIdSet
		{
			get
			{
				return kind == CommandPriority.High;
			}
		}

        /// <summary>
        /// Adds a single sequence number. Throws if the set already holds unique ids.
        /// </summary>
        public void Add(int sequenceNumber)
        {
            if (kind == 0)
            {
                kind = CommandPriority.Normal;
                uidValidity = 0;
            }
            else if (kind != CommandPriority.Normal)
            {
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
            }
            // int.MaxValue is reserved as the "*" marker in MessageRange, so it cannot be added as
            // a real sequence number.
            if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
            {
                throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            ranges.Add(new MessageRange((uint)sequenceNumber, (uint)sequenceNumber));
            Normalize();
        }

		/// <summary>
		/// <para>Adds messages by the unique ids to this message set.</para>
		/// </summary>
		/// <param name="uniqueId">Message unique id. Must contain a not less than zero length unique id.</param>
		/// <exception cref="ArgumentNullException">Some of argument values are null.</exception>
		/// <exception cref="ArgumentException">Some of specified unique ids are incorrect or refer to messages in different folders.</exception>
		/// <exception cref="InvalidOperationException">This message set contains sequence numbers.</exception>
		public void Add(string uniqueId)
		{
			if (uniqueId == null)
			{
				throw new ArgumentNullException("uniqueId");
			}
			uint validity;
			uint id;
			if (!TryParseUniqueId(uniqueId, out validity, out id))
			{
				throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
			}
			// The first value added decides the set's kind and validity. Mixing kinds afterwards
			// throws.
			if (kind == 0)
			{
				kind = CommandPriority.High;
				uidValidity = validity;
			}
			else
			{
				if (kind != CommandPriority.High)
				{
					throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
				}
				if (validity != uidValidity)
				{
					throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "uniqueId");
				}
			}
			ranges.Add(new MessageRange(id, id));
			Normalize();
		}

        /// <summary>
        /// <para>Adds range of sequence numbers to this message set.</para>
        /// </summary>
        /// <param name="from">Sequence number describing the lower bound of the range.</param>
        /// <param name="to">Sequence number describing the upper bound of the range.</param>
        /// <exception cref="ArgumentOutOfRangeException">One of specified sequence numbers is less than or equal to zero or greater than or equal to Int32.MaxValue.</exception>
        /// <exception cref="ArgumentException">Lower bound is greater that upper bound.</exception>
        /// <exception cref="InvalidOperationException">This message set already contains unique ids.</exception>
        public void AddRange(int from, int to)
        {
            if (kind == 0)
            {
                kind = CommandPriority.Normal;
                uidValidity = 0;
            }
            else if (kind != CommandPriority.Normal)
            {
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
            }
            if (from <= 0 || from == int.MaxValue)
            {
                throw new ArgumentOutOfRangeException("from", from, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            // Unlike from, to may be int.MaxValue. This is how an open-ended "from:*" range is
            // added.
            if (to <= 0)
            {
                throw new ArgumentOutOfRangeException("to", to, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }
            if (to < from)
            {
                throw new ArgumentException("Lower bound is greater that upper bound.", "to");
            }
            ranges.Add(new MessageRange((uint)from, (uint)to));
            Normalize();
        }

		/// <summary>
		/// <para>Adds range of unique ids to this message set.</para>
		/// </summary>
		/// <param name="first">Message unique id describing the lower bound of the range.</param>
		/// <param name="last">Message unique id describing the upper bound of the range.</param>
		/// <exception cref="ArgumentNullException">Some of argument values are null.</exception>
		/// <exception cref="ArgumentException">Some of specified unique ids are incorrect or refer to messages in different folders.</exception>
		/// <exception cref="InvalidOperationException">This message set contains sequence numbers.</exception>
		public void AddRange(string first, string last)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			if (last == null)
			{
				throw new ArgumentNullException("last");
			}
			uint firstId;
			uint lastId;
			uint firstValidity;
			if (!TryParseUniqueId(first, out firstValidity, out firstId))
			{
				throw new ArgumentException("Specified unique ID is invalid.", "first");
			}
			uint lastValidity;
			if (!TryParseUniqueId(last, out lastValidity, out lastId))
			{
				throw new ArgumentException("Specified unique ID is invalid.", "last");
			}
			// Both ends must come from the same folder state, or the UIDs between them would be
			// meaningless.
			if (firstValidity != lastValidity)
			{
				throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
			}
			if (kind == 0)
			{
				kind = CommandPriority.High;
				uidValidity = firstValidity;
			}
			else
			{
				if (kind != CommandPriority.High)
				{
					throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");
				}
				// The set's validity is fixed by the first id added. Later ids from another
				// validity are rejected.
				if (firstValidity != uidValidity)
				{
					throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
				}
			}
			ranges.Add(new MessageRange(firstId, lastId));
			Normalize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ImapMessageSet"/> class.
		/// </summary>
		public ImapMessageSet()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ImapMessageSet"/> class to include messages by the specified sequence numbers.
		/// </summary>
		/// <param name="sequenceNumbers">Array of sequence numbers to include in the new message set.</param>
		/// <exception cref="ArgumentNullException">Argument is null.</exception>
		/// <exception cref="ArgumentException">Some of provided sequence numbers are incorrect.</exception>
		public ImapMessageSet(params int[] sequenceNumbers)
		{
			if (sequenceNumbers == null)
			{
				throw new ArgumentNullException("sequenceNumbers");
			}
			kind = CommandPriority.Normal;
			for (int index = 0; index < sequenceNumbers.Length; index++)
			{
				// Every number is checked before any range is added, so an invalid argument leaves
				// the set empty rather than partly filled.
				if (sequenceNumbers[index] < 1)
				{
				    throw new ArgumentOutOfRangeException("sequenceNumbers[" + index + "]", sequenceNumbers[index], "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
				}
			}
			for (int index = 0; index < sequenceNumbers.Length; index++)
			{
				uint number = (uint)sequenceNumbers[index];
				ranges.Add(new MessageRange(number, number));
			}
			Normalize();
		}

		internal static bool TryParseUniqueId(string uniqueId, out uint validity, out uint id)
		{
			validity = 0;
			id = 0;
			if (uniqueId.Length == 0)
			{
				return false;
			}
			// More than 12 characters would decode to more than 9 bytes, so the id is rejected
			// before decoding.
			if (uniqueId.Length > 12)
			{
				return false;
			}
			try
			{
				// Twelve Base64 characters decode to exactly 9 bytes. 'A' is the Base64 digit for
				// zero, so left padding puts back the leading zero characters that ComposeUniqueId
				// trims off. For example, an 8-character id becomes 4 'A's plus the 8 characters.
				uniqueId = uniqueId.PadLeft(12, 'A');
				byte[] bytes = Convert.FromBase64String(uniqueId);
				if (bytes.Length != 9)
				{
					return false;
				}
				// A nonzero first byte cannot come from ComposeUniqueId, so it marks a foreign or
				// corrupted id.
				if (bytes[0] != 0)
				{
					return false;
				}
				// Bytes 5 to 8 hold the message id in big-endian order, and id 0 is rejected. So a
				// string that decodes cleanly but carries id 0 still fails.
				id = (uint)(bytes[5] << 24) | (uint)(bytes[6] << 16) | (uint)(bytes[7] << 8) | (uint)bytes[8];
				if (id == 0)
				{
					return false;
				}
				// Bytes 1 to 4 hold the UID validity in big-endian order. It ties the id to one
				// folder state, and every id in a set must share it.
				validity = (uint)(bytes[1] << 24) | (uint)(bytes[2] << 16) | (uint)(bytes[3] << 8) | (uint)bytes[4];
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		internal static string ComposeUniqueId(uint validity, uint id)
		{
			byte[] bytes = new byte[9];
			bytes[0] = 0;
			bytes[1] = (byte)((validity >> 24) & 0xFF);
			bytes[2] = (byte)((validity >> 16) & 0xFF);
			bytes[3] = (byte)((validity >> 8) & 0xFF);
			bytes[4] = (byte)(validity & 0xFF);
			bytes[5] = (byte)((id >> 24) & 0xFF);
			bytes[6] = (byte)((id >> 16) & 0xFF);
			bytes[7] = (byte)((id >> 8) & 0xFF);
			bytes[8] = (byte)(id & 0xFF);
			// The first byte is always 0, so the encoded text always starts with zero digits
			// ('A'). Trimming them gives a shorter id, and TryParseUniqueId restores them by
			// padding to 12. Trimming stops at the first non-'A' character, so any 'A' digits that
			// belong to the value stay in place.
			return Convert.ToBase64String(bytes, 0, bytes.Length).TrimStart('A');
		}

		/// <summary>
		/// <para>Parses provided unique identifier.</para>
		/// </summary>
		/// <param name="uniqueId">Unique message identifier to parse.</param>
		/// <param name="validity">Extracted UID validity value.</param>
		/// <param name="id">Extracted message unique ID.</param>
		/// <returns><b>true</b> if specified unique identifier is valid.</returns>
		/// <exception cref="ArgumentNullException">Unique ID is null.</exception>
		public static bool ParseUniqueId(string uniqueId, out long validity, out long id)
		{
			if (uniqueId == null)
			{
				throw new ArgumentNullException("uniqueId");
			}
			validity = 0L;
			id = 0L;
			uint parsedValidity;
			uint parsedId;
			if (!TryParseUniqueId(uniqueId, out parsedValidity, out parsedId))
			{
				return false;
			}
			validity = parsedValidity;
			id = parsedId;
			return true;
		}

		/// <summary>
		/// <para>Composes unique message id from parts.</para>
		/// </summary>
		/// <param name="validity">UID validity value to use for identifier composing.</param>
		/// <param name="id">Message unique ID to use for identifier composing.</param>
		/// <returns>Unique message identifier that could be used to construct <see cref="ImapMessageSet"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Value of validity or id is not in range of 0-4,294,967,295.</exception>
		public static string BuildUniqueId(long validity, long id)
		{
			// The values are kept as long in the public API so that the full unsigned 32-bit range
			// fits. Anything outside 0 to 4,294,967,295 is rejected before the cast.
			if (validity < 0L || validity > 0xFFFFFFFFL)
			{
				throw new ArgumentOutOfRangeException("validity", validity, "Argument is out of range of valid values.");
			}
			if (id < 0L || id > 0xFFFFFFFFL)
			{
				throw new ArgumentOutOfRangeException("id", id, "Argument is out of range of valid values.");
			}
			return ComposeUniqueId((uint)validity, (uint)id);
		}

		/// <summary>
		/// <para>Initializes a new instance of <see cref="ImapMessageSet"/> class to include messages described by the specified unique ids.</para>
		/// </summary>
		/// <param name="uniqueIds">Array of message unique ids.</param>
		/// <exception cref="ArgumentNullException">Argument is null.</exception>
		/// <exception cref="ArgumentException">Some of provided unique ids are incorrect.</exception>
		public ImapMessageSet(params string[] uniqueIds)
		{
			if (uniqueIds == null)
			{
				throw new ArgumentNullException("uniqueIds");
			}
			// An empty array leaves uidValidity at 0, and BuildString then skips the folder check.
			kind = CommandPriority.High;
			uint[] ids = new uint[uniqueIds.Length];
			for (int index = 0; index < uniqueIds.Length; index++)
			{
				uint validity;
				uint id;
				if (!TryParseUniqueId(uniqueIds[index], out validity, out id))
				{
					throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
				}
				if (id == 0)
				{
					throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
				}
				// The first id sets the validity, and every later id must match it.
				if (index == 0)
				{
					uidValidity = validity;
				}
				else if (validity != uidValidity)
				{
					throw new ArgumentException("Specified unique IDs do not describe messages in a single folder.", "uniqueIds");
				}
				ids[index] = id;
			}
			for (int index = 0; index < ids.Length; index++)
			{
				ranges.Add(new MessageRange(ids[index], ids[index]));
			}
			Normalize();
		}

		internal ImapMessageSet(CommandPriority setKind, uint validity)
		{
			kind = setKind;
			uidValidity = validity;
		}

		/// <summary>
		/// This adds a range without calling Normalize. It is only used for single-id sets, where
		/// no merge is possible.
		/// </summary>
		internal void AddId(uint id)
		{
			ranges.Add(new MessageRange(id, id));
		}

		internal int RangeCount
		{
			get
			{
				return ranges.Count;
			}
		}

		internal void Normalize()
		{
			ranges.Sort();
			// After sorting by start, each merge replaces a pair with one range. The index is then
			// stepped back so the merged range is compared with the next one as well. For example,
			// 1:2, 3, 5 becomes 1:3, 5.
			for (int index = 0; index < ranges.Count - 1; index++)
			{
				MessageRange current = (MessageRange)ranges[index];
				MessageRange next = (MessageRange)ranges[index + 1];
				current = current.Merge(next);
				if (current != null)
				{
					ranges.RemoveAt(index);
					ranges[index] = current;
					index--;
				}
			}
		}

		internal static void Validate(string uniqueId)
		{
			if (uniqueId == null)
			{
				throw new ArgumentNullException("uniqueId");
			}
			uint validity;
			uint id;
			if (!TryParseUniqueId(uniqueId, out validity, out id))
			{
				throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
			}
		}

		internal static void Validate(int sequenceNumber)
		{
			if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
			{
				throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
			}
		}

		internal static ImapMessageSet FromSingle(string uniqueId)
		{
			if (uniqueId == null)
			{
				throw new ArgumentNullException("uniqueId");
			}
			uint validity;
			uint id;
			if (!TryParseUniqueId(uniqueId, out validity, out id))
			{
				throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
			}
			ImapMessageSet set = new ImapMessageSet(CommandPriority.High, validity);
			set.AddId(id);
			return set;
		}

		internal static ImapMessageSet FromSingle(int sequenceNumber)
		{
			if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
			{
				throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
			}
			ImapMessageSet set = new ImapMessageSet(CommandPriority.Normal, 0);
			set.AddId((uint)sequenceNumber);
			return set;
		}

		/// <summary>
		/// All builds a new set on each call, and this field keeps one shared instance.
		/// </summary>
		internal static readonly ImapMessageSet AllMessages = All;
	}
}
