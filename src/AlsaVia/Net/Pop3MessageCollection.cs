using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;

namespace AlsaVia.Net
{
	/// <summary>Represents a collection of POP3 messages.</summary>
	[Serializable]
	public sealed class Pop3MessageCollection : IList<Pop3MessageInfo>, IDeserializationCallback
	{
		#region Parameters
		/// <summary>
		/// The two lookup tables are not serialized. OnDeserialization rebuilds them from the list,
		/// so the list is the only persisted state.
		/// </summary>
		[NonSerialized]
		private Hashtable hashtableByUniqueId;

		[NonSerialized]
		private Hashtable hashtableBySequenceNumber;

		/// <summary>
		/// The list holds the order of the messages and also serves as the lock object for every
		/// mutation. SyncRoot hands out this same object.
		/// </summary>
		private readonly ArrayList list;

		[NonSerialized]
		private Pop3MessageInfoComparer comparer;
		#endregion

		#region Instance Constructor
		/// <overloads>Initialize a new instance of the <see cref="Pop3MessageCollection"/> class.</overloads>
		/// <include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3MessageCollection/class[@name="Pop3MessageCollection"]/example'/>
		public Pop3MessageCollection() : this(new ArrayList(), new Hashtable(), new Hashtable())
		{
		}

		/// <summary>
		/// Takes the three stores as given. Clone passes shallow copies here, so the clone shares
		/// the message objects but not the containers.
		/// </summary>
		private Pop3MessageCollection(ArrayList list, Hashtable hashtableByUniqueId, Hashtable hashtableBySequenceNumber)
		{
			this.hashtableByUniqueId = hashtableByUniqueId;
			this.hashtableBySequenceNumber = hashtableBySequenceNumber;
			this.list = list;
		}
		#endregion

		#region Methods
		/// <summary>Creates a shallow copy of the <see cref="Pop3MessageCollection"/>.</summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Intentional: impossible case.")]
		public Pop3MessageCollection Clone()
		{
			// Shallow: the lists and tables are copied, but the Pop3MessageInfo instances are
			// shared with the original. The comparer is not carried over and is created again on
			// demand.
			return new Pop3MessageCollection((ArrayList)list.Clone(), (Hashtable)hashtableByUniqueId.Clone(), (Hashtable)hashtableBySequenceNumber.Clone());
		}
		#endregion

		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>Returns a <see cref="IEnumerator"/> for this instance of <see cref="Pop3MessageCollection"/>, starting at a specified index and iterating a specified number of elements.</summary>
		/// <param name="index">The zero-based index in the collection at which the enumerator is positioned.</param>
		/// <param name="count">The number of elements the enumerator will iterate over.</param>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> or <i>count</i> is less than 0.</exception>
		/// <exception cref="ArgumentException"><i>index</i> and <i>count</i> do not denote a range in list.</exception>
		public IEnumerator GetEnumerator(int index, int count)
		{
			return list.GetEnumerator(index, count);
		}

		/// <summary>Returns a <see cref="IEnumerator"/> for this instance of <see cref="Pop3MessageCollection"/>.</summary>
		public IEnumerator<Pop3MessageInfo> GetEnumerator()
		{
			// Wraps the untyped ArrayList enumerator with a cast. Changing the collection during
			// enumeration behaves as it does for ArrayList.
			return list.Cast<Pop3MessageInfo>().GetEnumerator();
		}
		#endregion

		#region IList Members
		/// <summary>Gets the object to be used for synchronized access. Usually this will be the collection itself.</summary>
		public object SyncRoot
		{
			get { return list; }
		}

		/// <summary>
		/// Used when filling the collection from a server listing. A repeated unique ID is either
		/// rejected or, when resolveConflicts is true, tolerated. A repeated sequence number is
		/// always rejected.
		/// </summary>
		internal void Add(Pop3MessageInfo item, bool resolveConflicts)
		{
			lock (list)
			{
				// A null unique ID means the ID is unknown. Such items are kept in the list but
				// cannot be looked up by ID.
				if(item.UniqueId != null)
				{
					if(hashtableByUniqueId.Contains(item.UniqueId))
					{
						// With conflicts tolerated, the first message keeps the ID slot. The
						// duplicate is still appended to the list and indexed by its sequence
						// number.
						if (!resolveConflicts)
						{
							Pop3Exception exception = new Pop3Exception(string.Format(CultureInfo.InvariantCulture, "POP3 message list contains more than one message with an identical unique ID '{0}'.", item.UniqueId), Pop3ExceptionStatus.ServerProtocolViolation);
							// Extra Data entries let callers identify this case and the offending
							// message without parsing the text.
							exception.Data.Add("errorCode", 30011);
							exception.Data.Add("uniqueId", item.UniqueId);
							exception.Data.Add("sequenceNumber", item.SequenceNumber);
							throw exception;
						}
					}
					else
						hashtableByUniqueId.Add(item.UniqueId, item);
				}
				// Zero means no sequence number, so any number of such items may coexist.
				if(item.SequenceNumber != 0)
				{
					// When this throws, a unique ID added above for the same item has already been
					// put in the table while the item never reaches the list.
					if(hashtableBySequenceNumber.Contains(item.SequenceNumber))
					{
						Pop3Exception exception = new Pop3Exception(string.Format(CultureInfo.InvariantCulture, "POP3 message list contains more than one message with an identical sequence number '{0}'.", item.SequenceNumber), Pop3ExceptionStatus.ServerProtocolViolation);
						exception.Data.Add("errorCode", 30010);
						exception.Data.Add("uniqueId", item.UniqueId);
						exception.Data.Add("sequenceNumber", item.SequenceNumber);
						throw exception;
					}
					hashtableBySequenceNumber.Add(item.SequenceNumber, item);
				}
				// Appended only after both index checks pass, so a rejected item never appears in
				// the list.
				list.Add(item);
			}
		}

		/// <summary>
		/// Shared by Add and Insert. A negative index means append. Duplicates of either key are
		/// rejected with ArgumentException rather than the protocol-violation exception used by the
		/// internal Add.
		/// </summary>
		private void Internal_Insert(int index, Pop3MessageInfo item)
		{
			lock (list)
			{
				if (item == null)
					throw new ArgumentNullException("item");
				if (item.UniqueId != null)
				{
					// The ID is added only after the sequence number is checked, so a duplicate
					// sequence number leaves no ID indexed for an item that is not in the list.
					if(hashtableByUniqueId.Contains(item.UniqueId))
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pop3MessageCollection already contains message with unique ID '{0}'.", item.UniqueId), "item");

				}
				if(item.SequenceNumber != 0)
				{
					if(hashtableBySequenceNumber.Contains(item.SequenceNumber))
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pop3MessageCollection already contains message with sequence number '{0}'.", item.SequenceNumber), "item");
					hashtableBySequenceNumber.Add(item.SequenceNumber, item);
				}
				if (item.UniqueId != null)
					hashtableByUniqueId.Add(item.UniqueId, item);

				// An index above Count makes ArrayList throw after both tables were already
				// updated for this item.
				if (index >= 0)
					list.Insert(index, item);
				else
					list.Add(item);
			}
		}
		#endregion

		#region IList<T> Members
		/// <summary>Determines the <see cref="Int32">index</see> of a specific item in the <see cref="List{T}"/>.</summary>
		/// <param name="item">The <see cref="Pop3MessageInfo"/> to locate in the <see cref="Pop3MessageCollection"/>.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Internal list is never null.")]
		public int IndexOf(Pop3MessageInfo item)
		{
			lock (list)
			{
				return list.IndexOf(item);
			}
		}

		/// <summary>Inserts an <see cref="Pop3MessageInfo"/> to the <see cref="Pop3MessageCollection"/> at the specified index.</summary>
		/// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
		/// <param name="item">The <see cref="Pop3MessageInfo"/> to insert into the <see cref="Pop3MessageCollection"/>.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="item"/> is less than 0 or is equal to or greater than <see cref="Pop3MessageCollection.Count"/>.</exception>
		/// <exception cref="ArgumentException"><see cref="Pop3MessageCollection"/> already contains message with same unique ID or sequence number.</exception>
		public void Insert(int index, Pop3MessageInfo item)
		{
			Internal_Insert(index, item);
		}

		/// <summary>Adds an <see cref="Pop3MessageInfo"/> to the end of the <see cref="Pop3MessageCollection"/>.</summary>
		/// <param name="item">The <see cref="Pop3MessageInfo"/> to add to the <see cref="Pop3MessageCollection"/>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
		/// <exception cref="ArgumentException"><see cref="Pop3MessageCollection"/> already contains message with same unique ID or sequence number.</exception>
		public void Add(Pop3MessageInfo item)
		{
			Internal_Insert(-1, item);
		}

		/// <summary>
		/// Returns false for an item not in the list. Only the list membership is checked, not the
		/// tables.
		/// </summary>
		bool ICollection<Pop3MessageInfo>.Remove(Pop3MessageInfo item)
		{
			lock (list)
			{
				if (item == null)
					throw new ArgumentNullException("item");
				if (!list.Contains(item))
					return false;
				// The key entries are removed by the item's current key values. Keys changed while
				// the item was stored would leave stale table entries.
				list.Remove(item);
				if (item.UniqueId != null)
					hashtableByUniqueId.Remove(item.UniqueId);
				if (item.SequenceNumber != 0)
					hashtableBySequenceNumber.Remove(item.SequenceNumber);
				return true;
			}
		}

		/// <summary>Removes an <see cref="Pop3MessageInfo"/> from the <see cref="Pop3MessageCollection"/>.</summary>
		/// <exception cref="ArgumentException"><paramref name="item"/> is not found in the original <see cref="List{T}"/>.</exception>
		/// <include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3MessageCollection/class[@name="Pop3MessageCollection"]/remove'/>
		public void Remove(Pop3MessageInfo item)
		{
			// The public overload turns a false result into ArgumentException instead of returning
			// it.
			if (!((ICollection<Pop3MessageInfo>)this).Remove(item))
				throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
		}

		/// <summary>Removes an <see cref="Pop3MessageInfo"/> from the <see cref="Pop3MessageCollection"/>.</summary>
		/// <param name="uniqueId">Unique-ID of the message.</param>
		/// <exception cref="ArgumentException"><paramref name="uniqueId"/> is not found in the original <see cref="List{T}"/>.</exception>
		public void Remove(string uniqueId)
		{
			lock (list)
			{
				// A missing ID yields null from Hashtable, and that null is reported as an
				// ArgumentException. A null uniqueId makes Hashtable throw ArgumentNullException.
				Pop3MessageInfo item = (Pop3MessageInfo)hashtableByUniqueId[uniqueId];
				if(item == null)
					throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
				// Remove re-enters the lock already held here, which Monitor allows on the same
				// thread.
				Remove(item);
			}
		}

		/// <summary>Removes an <see cref="Pop3MessageInfo"/> from the <see cref="Pop3MessageCollection"/>.</summary>
		/// <param name="sequenceNumber">Sequence number of the message.</param>
		/// <exception cref="ArgumentException"><paramref name="sequenceNumber"/> is not found in the original <see cref="List{T}"/>.</exception>
		public void Remove(int sequenceNumber)
		{
			lock (list)
			{
				// Zero or any number not indexed is reported as not found.
				Pop3MessageInfo item = (Pop3MessageInfo)hashtableBySequenceNumber[sequenceNumber];
				if(item == null)
					throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
				Remove(item);
			}

		}

		/// <summary>Removes <see cref="Pop3MessageInfo"/> at specified index from the <see cref="Pop3MessageCollection"/>.</summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than 0 or is equal to or greater than <see cref="Pop3MessageCollection.Count"/>.</exception>
		public void RemoveAt(int index)
		{
			lock (list)
			{
				// Checked explicitly so the message matches the other bounds errors and no table
				// is touched on a bad index.
				if (index < 0 || index >= list.Count)
					throw ArgumentErrors.ArgumentOutOfRange("index", index, "Index is out of the bounds of an array.");
				Pop3MessageInfo item = (Pop3MessageInfo)list[index];
				list.RemoveAt(index);
				if (item.UniqueId != null)
					hashtableByUniqueId.Remove(item.UniqueId);
				if (item.SequenceNumber != 0)
					hashtableBySequenceNumber.Remove(item.SequenceNumber);
			}
		}
		#endregion

		#region ICollection<T>
		/// <summary>Gets the number of elements contained in the <see cref="Pop3MessageCollection"/>.</summary>
		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>Gets the <see cref="Pop3MessageInfo"/> at specified index.</summary>
		/// <param name="index">The zero-based index of the item to get or set.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than 0 or is equal to or greater than <see cref="Pop3MessageCollection.Count"/>.</exception>
		/// <exception cref="ArgumentException">Attempting to set <paramref name="value"/> which already exists in one of two internal hash tables at different position.</exception>
		public Pop3MessageInfo this[int index]
		{
			// Not locked, so a read can overlap a concurrent write.
			get { return (Pop3MessageInfo)list[index]; }
			set
			{
				lock (list)
				{
					// Reading the old item first also enforces the index bounds before any table
					// is changed.
					Pop3MessageInfo oldValue = (Pop3MessageInfo)list[index];

					if (value.UniqueId != null)
					{
						Pop3MessageInfo check = (Pop3MessageInfo)hashtableByUniqueId[value.UniqueId];
						// Replacing an item with one that has the same key as the item being
						// replaced is allowed. Only a clash with a different stored item fails.
						if (check != null && check != oldValue)
							throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pop3MessageCollection already contains message with unique ID '{0}'.", value.UniqueId), "item");
					}
					if (value.SequenceNumber != 0)
					{
						Pop3MessageInfo check = (Pop3MessageInfo)hashtableBySequenceNumber[value.SequenceNumber];
						if (check != null && check != oldValue)
							throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Pop3MessageCollection already contains message with sequence number '{0}'.", value.SequenceNumber), "item");
					}

					// Both checks pass before anything is removed. A rejected value therefore
					// leaves the collection unchanged.
					if (oldValue.UniqueId != null)
						hashtableByUniqueId.Remove(oldValue.UniqueId);
					if (oldValue.SequenceNumber != 0)
						hashtableBySequenceNumber.Remove(oldValue.SequenceNumber);

					list[index] = value;

					// A null value passes no check and fails only here with
					// NullReferenceException, after the old item's keys were already removed.
					if (value.UniqueId != null)
						hashtableByUniqueId.Add(value.UniqueId, value);
					if (value.SequenceNumber != 0)
						hashtableBySequenceNumber.Add(value.SequenceNumber, value);
				}
			}
		}

		/// <summary>Gets the <see cref="Pop3MessageInfo"/> at specified unique ID.</summary>
		/// <param name="uniqueId">Unique-ID of the message to get.</param>
		/// <include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3MessageCollection/class[@name="Pop3MessageCollection"]/find'/>
		public Pop3MessageInfo Find(string uniqueId)
		{
			// Unlocked lookup. Returns null for an unknown ID, and a null uniqueId throws
			// ArgumentNullException from Hashtable.
			return (Pop3MessageInfo)hashtableByUniqueId[uniqueId];
		}

		/// <summary>Gets the <see cref="Pop3MessageInfo"/> at specified sequence number.</summary>
		/// <param name="sequenceNumber">Sequence number of the message to get.</param>
		public Pop3MessageInfo Find(int sequenceNumber)
		{
			// Returns null when no message has this sequence number, including zero.
			return (Pop3MessageInfo)hashtableBySequenceNumber[sequenceNumber];
		}

		/// <overloads>Sorts the entire <see cref="Pop3MessageCollection"/>.</overloads>
		/// <summary>Sorts the entire <see cref="Pop3MessageCollection"/> using <see cref="Pop3MessageInfoComparer"/>.</summary>
		/// <remarks>Equivalent to calling <see cref="Pop3MessageCollection.Sort(IComparer)"/> with a <see langword="null"/> <i>comparer</i> parameter.</remarks>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses", Justification="IComparer implementation may throw its own exceptions.")]
		public void Sort()
		{
			lock (list)
			{
				// The default comparer is created lazily and cached. It is not serialized, so
				// after deserialization it is created again on first use.
				if (comparer == null)
					comparer = new Pop3MessageInfoComparer();
				// Sorting reorders only the list. The tables map keys to items, not to positions,
				// so they stay valid.
				list.Sort(comparer);
			}
		}

		/// <summary>Sorts the entire <see cref="Pop3MessageCollection"/> using specified <i>comparer</i>.</summary>
		/// <param name="comparer"><see cref="IComparer"/> object that is to be used during sorting.</param>
		/// <exception cref="ArgumentException">The items in the collection do not implement the <see cref="IComparable"/>
		/// interface and the <i>comparer</i> passed in is <see langword="null"/>.</exception>
		/// <include file='..\..\Code.Doc\Pop3.xml' path='Classes/Pop3MessageCollection/class[@name="Pop3MessageCollection"]/sort'/>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses", Justification="IComparer implementation may throw its own exceptions.")]
		public void Sort(IComparer comparer)
		{
			// A null comparer selects the cached default comparer, so the ArgumentException for
			// non-comparable items is never raised through this path.
			if (comparer == null)
			{
				if (this.comparer == null)
					this.comparer = new Pop3MessageInfoComparer();
				comparer = this.comparer;
			}
			lock (list)
			{
				list.Sort(comparer);
			}
		}

		/// <summary>Sorts elements in the specified range of the <see cref="Pop3MessageCollection"/> using specified <i>comparer</i>.</summary>
		/// <param name="index">The zero-based index specifying high range of the sorting.</param>
		/// <param name="count">The length of the range to sort.</param>
		/// <param name="comparer"><see cref="IComparer"/> object that is to be used during sorting.</param>
		/// <exception cref="ArgumentOutOfRangeException"><i>index</i> or <i>count</i> is less than 0.</exception>
		/// <exception cref="ArgumentException"><i>index</i> and <i>count</i> do not denote a range in list. 
		/// The items in the collection do not implement the <see cref="IComparable"/> interface and the <i>comparer</i> passed in is <see langword="null"/>.</exception>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses", Justification="IComparer implementation may throw its own exceptions.")]
		public void Sort(int index, int count, IComparer comparer)
		{
			if (comparer == null)
			{
				if (this.comparer == null)
					this.comparer = new Pop3MessageInfoComparer();
				comparer = this.comparer;
			}
			lock (list)
			{
				// The index and count bounds are checked by ArrayList.Sort, which throws before
				// anything is reordered.
				list.Sort(index, count, comparer);
			}
		}
		#endregion

		#region ICollection<T> Members

		bool ICollection<Pop3MessageInfo>.IsReadOnly { get { return false; } }

		/// <summary>Clears the collection.</summary>
		public void Clear()
		{
			lock (list)
			{
				// All three stores are cleared under one lock, so no reader holding the lock sees
				// them out of step.
				list.Clear();
				hashtableByUniqueId.Clear();
				hashtableBySequenceNumber.Clear();
			}
		}

		/// <summary>Copies all elements from the <see cref="Pop3MessageCollection"/> to an array of <see cref="Pop3MessageInfo"/>.</summary>
		/// <param name="array">Destination array.</param>
		/// <param name="arrayIndex">The index in the destination array at which copying begins.</param>
		/// <exception cref="ArgumentException">Could not copy items from the list to destination <i>array</i>.</exception>
		/// <exception cref="ArgumentNullException"><i>array</i> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><i>arrayIndex</i> is less than 0.</exception>
		public void CopyTo(Pop3MessageInfo[] array, int arrayIndex)
		{
			lock (list)
			{
				list.CopyTo(array, arrayIndex);
			}
		}

		/// <summary>Determines whether an item exists in the <see cref="Pop3MessageCollection"/>.</summary>
		/// <param name="item">The <see cref="Pop3MessageInfo"/> to locate in the <see cref="Pop3MessageCollection"/>.</param>
		public bool Contains(Pop3MessageInfo item)
		{
			lock (list)
			{
				return list.Contains(item);
			}
		}
		#endregion

		#region IDeserializationCallback implementation
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// Rebuilds the lookup tables from the list, since only the list was serialized. Runs
			// without the lock, because the object is not shared yet.
			hashtableByUniqueId = new Hashtable();
			hashtableBySequenceNumber = new Hashtable();
			for (int i = 0; i < list.Count; i++)
			{
				Pop3MessageInfo item = (Pop3MessageInfo)list[i];
				// The first occurrence of a key wins, matching how Add with resolveConflicts
				// indexes a duplicate ID, and duplicates do not throw here.
				if (item.UniqueId != null && !hashtableByUniqueId.Contains(item.UniqueId)) 
					hashtableByUniqueId.Add(item.UniqueId, item);
				if (item.SequenceNumber != 0 && !hashtableBySequenceNumber.Contains(item.SequenceNumber)) 
					hashtableBySequenceNumber.Add(item.SequenceNumber, item);
			}
		}
		#endregion
	}
}
