using System;
using System.Collections;
using System.Globalization;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace AlsaVia.Net
{
    /// <summary>
    /// Implements a collection of unique/sequence number indexed IMAP message info. This class cannot be inherited.
    /// </summary>
    [Serializable()]
	public sealed class ImapMessageCollection : IList<ImapMessageInfo>, ICollection<ImapMessageInfo>, IEnumerable<ImapMessageInfo>, IEnumerable, IDeserializationCallback
		{
		#region Lookup Tables

		/// <summary>
		/// The lookup table by UID.
		/// </summary>
		[NonSerialized]
		private Hashtable __uidLookupTable;

        /// <summary>
        /// The lookup table by sequence number.
        /// </summary>
        [NonSerialized]
		private Hashtable __sequenceLookupTable;

		#endregion

		#region IList based data

		/// <summary>
		/// The items.
		/// </summary>
		private readonly ArrayList __items;
		/// <summary>
		/// The comparer.
		/// </summary>
		[NonSerialized]
		private ImapMessageInfoComparer __comparer;

		#endregion

        #region ImapMessageCollection()

		/// <summary>
		/// Initializes a new instance of the <see cref="ImapMessageCollection"/> class.
		/// </summary>
		public ImapMessageCollection()
			: this(new ArrayList(), new Hashtable(), new Hashtable())
			{
			}

        #endregion

		#region ImapMessageCollection(ArrayList items, Hashtable uidLookupTable, Hashtable sequenceLookupTable)

		/// <summary>
		/// Initializes a new instance of the <see cref="ImapMessageCollection"/> class.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="uidLookupTable">The UID lookup table.</param>
		/// <param name="sequenceLookupTable">The sequence lookup table.</param>
		private ImapMessageCollection(ArrayList items, Hashtable uidLookupTable, Hashtable sequenceLookupTable)
			{
			this.__uidLookupTable = uidLookupTable;
			this.__sequenceLookupTable = sequenceLookupTable;

			this.__items = items;
			}

		#endregion

		#region Clone()

        /// <summary>
        /// Returns a shallow copy of the current <see cref="ImapMessageCollection"/>.
        /// </summary>
        /// <returns></returns>
		public ImapMessageCollection Clone()
            {
			// The list and both tables are copied but the ImapMessageInfo objects are shared, so a
			// change to a message shows in both collections.
			return new ImapMessageCollection((ArrayList)this.__items.Clone(), (Hashtable)this.__uidLookupTable.Clone(), (Hashtable)this.__sequenceLookupTable.Clone());
			}
			
		#endregion

		#region GetEnumerator()
		
		/// <summary>
		/// Returns an enumerator that can iterate through the message info.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> for the message info.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// The collection was modified after the enumerator was created. 
		/// </exception>
		/// <filterpriority>1</filterpriority>
		IEnumerator IEnumerable.GetEnumerator()
			{
			return this.__items.GetEnumerator();
			}

		/// <summary>
		/// Returns an enumerator that can iterate through the elements of and array in the range
		/// specified by <paramref name="index"/> and <paramref name="count"/>.
		/// </summary>
		/// <param name="index">The index of the first element of the range to enumerate.</param>
		/// <param name="count">The number of consecutive elements to enumerate.</param>
		/// <returns>An <see cref="IEnumerator"/> for the elements in the specified range of the array.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><para><paramref name="index"/> is greater than the index of the last element in the array.</para><para>- or -</para><paramref name="count"/> is greater than the count of elements from <paramref name="index"/> to the last element in the array.</exception>
		/// <exception cref="InvalidOperationException">The collection was modified after the enumerator was created.</exception>
		public IEnumerator GetEnumerator(int index, int count)
			{
			return this.__items.GetEnumerator(index, count);
			}
			
		#region Strongly typed enumerator

		/// <summary>
		/// Returns a strongly typed enumerator that iterates through the message info.
		/// </summary>
		/// <returns>An enumerator for the message info.</returns>
		public IEnumerator<ImapMessageInfo> GetEnumerator()
			{
			// This goes through the ArrayList enumerator, so changing the collection while
			// iterating throws InvalidOperationException.
			return EnumeratorAdapter.AsTypedEnumerator<ImapMessageInfo>(((IEnumerable)this).GetEnumerator());
			}

		#endregion

		#endregion

		#region SyncRoot
		
		/// <summary>
		/// Gets an object that can be used to synchronize access to the message info.
		/// </summary>
		/// <value></value>
		/// <returns>The object used to synchronize access to the collection.</returns>
		public object SyncRoot
			{
			get
				{
				return this.__items;
				}
			}

		#endregion

		#region __Insert(int index, ImapMessageInfo item)

		/// <summary>
		/// Inserts the specified message info.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The message info to add.</param>
		private void __Insert(int index, ImapMessageInfo item)
			{
			// One lock on the item list guards the list and both lookup tables, and SyncRoot hands
			// out that same object, so outside code can take it to line up with these methods.
			lock (this.__items)
				{
				if (item == null)
					{
					throw new ArgumentNullException("item");
					}

				// A null UniqueId or a SequenceNumber of 0 means the message has no such key, so
				// it stays out of that lookup table but still goes into the list.
				if (item.UniqueId != null)
					{
					if (this.__uidLookupTable.Contains(item.UniqueId))
						{
						throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with unique ID '{0}'.", item.UniqueId), "item");
						}
					// The UID entry is added before the sequence-number check, so a duplicate
					// sequence number takes the UID entry out again before it throws.
					this.__uidLookupTable.Add(item.UniqueId, item);
					}

				if (item.SequenceNumber != 0)
					{
					if (this.__sequenceLookupTable.Contains(item.SequenceNumber))
						{
						if (item.UniqueId != null)
							{
							this.__uidLookupTable.Remove(item.UniqueId);
							}
						throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with sequence number '{0}'.", item.SequenceNumber), "item");
						}
					this.__sequenceLookupTable.Add(item.SequenceNumber, item);
					}

				// A negative index appends; Add passes -1 for this.
				if (index >= 0)
					{
					this.__items.Insert(index, item);
					}
				else
					{
					this.__items.Add(item);
					}
				}
			}

		#endregion

		#region Insert(int index, ImapMessageInfo item)

		/// <summary>
		/// Inserts the specified item.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
		public void Insert(int index, ImapMessageInfo item)
			{
			this.__Insert(index, item);
			}

		#endregion

		#region void Add(ImapMessageInfo item)

		/// <summary>
		/// Adds the specified message info.
		/// </summary>
		/// <param name="item">The message info to add.</param>
		public void Add(ImapMessageInfo item)
			{
			this.__Insert(-1, item);
			}

		#endregion

        #region __GetNonSynchronizedMessages(int fields)

		/// <summary>
		/// Gets the non synchronized messages.
		/// </summary>
		/// <param name="fields">The fields.</param>
		/// <returns></returns>
		internal ImapMessageSet __GetNonSynchronizedMessages(int fields)
			{
			// Bit 2 of fields has to be set or nothing is pruned; without it, entries lacking a
			// UID stay in the list.
			if ((fields & 2) != 2)
				{
				return null;
				}

			ImapMessageSet set = new ImapMessageSet();

			for (int i = 0; i < this.__items.Count; i++)
				{
				ImapMessageInfo info = (ImapMessageInfo)this.__items[i];

				// Entries with no UID are taken out of the list and the sequence table, and their
				// sequence numbers are returned so the caller can request them again. For example,
				// with items [seq 1 uid "a", seq 2 no uid, seq 3 no uid], the result holds 2 and 3
				// and one item is left.
				if (info.UniqueId == null)
					{
					this.__items.RemoveAt(i);
					this.__sequenceLookupTable.Remove(info.SequenceNumber);
					// Stepping back keeps the next item, which has shifted into slot i, from being
					// skipped.
					i--;
					set.Add(info.SequenceNumber);
					}
				}

			// The caller gets null, not an empty set, when nothing was pruned.
			if (set.RangeCount > 0)
				{
				return set;
				}

			return null;
			}

		#endregion

		#region __UpdateMessageInfo(int sequenceNumber, string attributeName, object attributeValue, int fields)

		/// <summary>
		/// Updates the message info with the specified sequence number.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeValue">The attribute value.</param>
		/// <param name="fields">The fields.</param>
		internal void __UpdateMessageInfo(int sequenceNumber, string attributeName, object attributeValue, int fields)
			{
			// Values at or above 0x10000000 switch to unique-ID mode, where a new entry gets no
			// list fields and the attribute write is told it is not in sequence-number mode.
			bool isSequenceNumberMode = fields < 0x10000000;

			// An entry is made the first time a sequence number is seen, so repeated updates for
			// the same number gather onto one ImapMessageInfo.
			ImapMessageInfo info = this.Find(sequenceNumber);
			if (info == null)
				{
				if (isSequenceNumberMode)
					{
					info = new ImapMessageInfo(sequenceNumber, (ImapListFields)fields);
					}
				else
					{
					info = new ImapMessageInfo(sequenceNumber, ImapListFields.None);
					}

				this.__items.Add(info);
				this.__sequenceLookupTable.Add(sequenceNumber, info);
				}

			if (attributeName == null)
				{
				return;
				}

			// A UID already in the table keeps its first owner, so a second message reporting the
			// same UID is never indexed by it.
			if (attributeName == "UID")
				{
				string uid = (string)attributeValue;
				// attributeValue has to be a string here or the cast throws.
				if (!this.__uidLookupTable.Contains(uid))
					{
					this.__uidLookupTable.Add(uid, info);
					}
				}

			info.SetField(attributeName, attributeValue, isSequenceNumberMode);
			}

		#endregion

		#region Remove(ImapMessageInfo item)

		/// <summary>
		/// Removes the specified <see cref="ImapMessageInfo"/> from the collection.
		/// </summary>
		/// <param name="item">A <see cref="ImapMessageInfo"/> instance.</param>
		/// <returns><c>true</c> if the item was removed; otherwise, <c>false</c>.</returns>
		bool ICollection<ImapMessageInfo>.Remove(ImapMessageInfo item)
			{
			lock (this.__items)
				{
				if (item == null)
					{
					throw new ArgumentNullException("item");
					}

				// Items are matched with the list's equality, but the lookup tables are cleared by
				// the item's own keys, so those keys must not change while the item is in the
				// collection.
				if (!this.__items.Contains(item))
					{
					return false;
					}

				this.__items.Remove(item);

				if (item.UniqueId != null)
					{
					this.__uidLookupTable.Remove(item.UniqueId);
					}

				if (item.SequenceNumber != 0)
					{
					this.__sequenceLookupTable.Remove(item.SequenceNumber);
					}

				return true;
				}
			}
			
		#endregion

		#region Remove(ImapMessageInfo item)

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Remove(ImapMessageInfo item)
			{
			if (!((ICollection<ImapMessageInfo>)this).Remove(item))
				{
				throw new ArgumentException("ImapFolderCollection does not contain the message.", "item");
				}
			}
			
		#endregion

		#region Remove(string uid)

		/// <summary>
		/// Removes the message info that matches <paramref name="uniqueId"/>.
		/// </summary>
		/// <param name="uniqueId">The UID to match.</param>
		public void Remove(string uniqueId)
			{
			// Lookups by key share the list lock with the remove they call; the lock can be taken
			// again because Monitor locks are reentrant.
			lock (this.__items)
				{
				ImapMessageInfo item = (ImapMessageInfo)this.__uidLookupTable[uniqueId];
				if (item == null)
					{
					throw new ArgumentException("ImapFolderCollection does not contain the message.", "item");
					}
				this.Remove(item);
				}
			}

		#endregion

		#region Remove(int sequenceNumber)

		/// <summary>
		/// Removes the specified sequence number.
		/// </summary>
		/// <param name="sequenceNumber">The sequence number.</param>
		public void Remove(int sequenceNumber)
			{
			lock (this.__items)
				{
				ImapMessageInfo item = (ImapMessageInfo)this.__sequenceLookupTable[sequenceNumber];
				if (item == null)
					{
					throw new ArgumentException("ImapFolderCollection does not contain the message.", "item");
					}
				this.Remove(item);
				}
			}
			
		#endregion

		#region RemoveAt(int index)

		/// <summary>
		/// Removes the specified message info.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
			{
			lock (this.__items)
				{
				// Bounds are checked up front so the error reports the index before anything is
				// changed.
				if ((index < 0) || (index >= this.__items.Count))
					{
					throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
					}

				ImapMessageInfo item = (ImapMessageInfo)this.__items[index];
				this.__items.RemoveAt(index);
				if (item.UniqueId != null)
					{
					this.__uidLookupTable.Remove(item.UniqueId);
					}

				if (item.SequenceNumber != 0)
					{
					this.__sequenceLookupTable.Remove(item.SequenceNumber);
					}
				}
			}
			
		#endregion

		#region Count
		
		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		/// <value></value>
		/// <returns>The number of elements contained in the collection.</returns>
		public int Count
			{
			get
				{
				return this.__items.Count;
				}
			}

		#endregion
		
		#region this[int index]
		
		/// <summary>
		/// Gets or sets message info at the specified index.
		/// </summary>
		/// <value></value>
		public ImapMessageInfo this[int index]
            {
			get
				{
				return (ImapMessageInfo)this.__items[index];
				}
			set
				{
				lock (this.__items)
					{
					// Reusing the old item's own keys is allowed; only a clash with some other
					// item is rejected. Both checks run before any table is touched, so a rejected
					// value leaves the collection as it was.
					ImapMessageInfo old = (ImapMessageInfo)this.__items[index];
					if (value.UniqueId != null)
						{
						ImapMessageInfo item = (ImapMessageInfo)this.__uidLookupTable[value.UniqueId];
						if ((item != null) && (item != old))
							{
							throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with unique ID '{0}'.", value.UniqueId), "item");
							}
						}

					if (value.SequenceNumber != 0)
						{
						ImapMessageInfo item = (ImapMessageInfo)this.__sequenceLookupTable[value.SequenceNumber];
						if ((item != null) && (item != old))
							{
							throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "ImapMessageCollection already contains message with sequence number '{0}'.", value.SequenceNumber), "item");
							}
						}

					//Unassign the old item.
					if (old.UniqueId != null)
						{
						this.__uidLookupTable.Remove(old.UniqueId);
						}
					if (old.SequenceNumber != 0)
						{
						this.__sequenceLookupTable.Remove(old.SequenceNumber);
						}

					//Assign the new item.
					this.__items[index] = value;
					if (value.UniqueId != null)
						{
						this.__uidLookupTable.Add(value.UniqueId, value);
						}
					if (value.SequenceNumber != 0)
						{
						this.__sequenceLookupTable.Add(value.SequenceNumber, value);
						}
					}
				}
			}

		#endregion

        #region Find(string uid)

        /// <summary>
        /// Determines whether collection contains value that matches <paramref name="uniqueId"/>.
        /// </summary>
        /// <param name="uniqueId">The UID to match.</param>
        /// <returns></returns>
		public ImapMessageInfo Find(string uniqueId)
			{
			// Hashtable gives null for a missing key, so a miss returns null and does not throw.
			return (ImapMessageInfo)this.__uidLookupTable[uniqueId];
			}
			
        #endregion

        #region Find(int sequenceNumber)

        /// <summary>
        /// Determines whether collection contains value that matches <paramref name="sequenceNumber"/>.
        /// </summary>
        /// <param name="sequenceNumber">The sequence number to match.</param>
        /// <returns></returns>
        public ImapMessageInfo Find(int sequenceNumber)
			{
			return (ImapMessageInfo)this.__sequenceLookupTable[sequenceNumber];
			}

        #endregion
		
		#region ToUniqueIdMessageSet()
		
		/// <summary>
		/// Converts to unique ID message set. Message info without unique ID is skipped.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="InvalidOperationException">No message info with unique IDs found in the collection.</exception>
		public ImapMessageSet ToUniqueIdMessageSet()
			{
			return this.__ToMessageSet(false);
			}
			
		#endregion

		#region ToSequenceNumberMessageSet()

		/// <summary>
		/// Converts to sequence number message set. Message info without sequence number is skipped.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="InvalidOperationException">No message info with sequence number found in the collection.</exception>
		public ImapMessageSet ToSequenceNumberMessageSet()
			{
			return this.__ToMessageSet(true);
			}
			
		/// <summary>
		/// Converts to message set.
		/// </summary>
		/// <param name="isSequenceNumber">if set to <c>true</c> [is sequence number].</param>
		/// <returns></returns>
		/// <exception cref="InvalidOperationException">No message info with sequence number found in the collection.<para>-or-</para>No message info with unique IDs found in the collection.</exception>
		private ImapMessageSet __ToMessageSet(bool isSequenceNumber)
			{
			// An empty collection gives an empty set; a non-empty one where no item has the wanted
			// key throws.
			if (this.__items.Count == 0)
				{
				return new ImapMessageSet();
				}

			ArrayList items = new ArrayList();
			foreach (ImapMessageInfo item in this.__items)
				{
				if (isSequenceNumber)
					{
					if (item.SequenceNumber != 0)
						{
						items.Add(item.SequenceNumber);
						}
					}
				else
					{
					if (item.UniqueId != null)
						{
						items.Add(item.UniqueId);
						}
					}
				}

			ImapMessageSet set;

			if (isSequenceNumber)
				{
				// ArrayList.ToArray with the element type is needed to get a typed int[] or
				// string[] out of the boxed values.
				set = new ImapMessageSet((int[])items.ToArray(typeof(int)));
				}
			else
				{
				set = new ImapMessageSet((string[])items.ToArray(typeof(string)));
				}

			if (set.RangeCount == 0)
				{
				if (isSequenceNumber)
					{
					throw new InvalidOperationException("No message info with sequence number found in the collection.");
					}
				else
					{
					throw new InvalidOperationException("No message info with unique IDs found in the collection.");
					}
				}

			return set;
			}


		#endregion

		#region __Remove(ImapListFields fields)

		/// <summary>
		/// Removes messages with disabled fields.
		/// </summary>
		/// <param name="fields">The fields.</param>
		internal void __Remove(ImapListFields fields)
			{
			foreach (ImapMessageInfo item in this.__items)
				{
				item.Complete(fields);
				}

			// Once a key field is turned off, every item has dropped it, so the matching lookup
			// table is emptied as a whole rather than entry by entry.
			if ((fields & ImapListFields.UniqueId) != ImapListFields.UniqueId)
				{
				this.__uidLookupTable.Clear();
				}

			if ((fields & ImapListFields.SequenceNumber) != ImapListFields.SequenceNumber)
				{
				this.__sequenceLookupTable.Clear();
				}
			}

		#endregion

		#region Sort()

		/// <summary>
		/// Sorts the elements in the entire collection.
		/// </summary>
		public void Sort()
			{
			lock (this.__items)
				{
				// The default comparer is built on first use; it is marked NonSerialized, so after
				// deserialization it is built again here.
				if (this.__comparer == null)
					{
					this.__comparer = new ImapMessageInfoComparer();
					}

				this.__items.Sort(this.__comparer);
				}
			}
			
		#endregion

		#region Sort(IComparer comparer)

		/// <summary>
		/// Sorts the elements in the entire collection using the specified comparer.
		/// </summary>
		/// <param name="comparer"></param>
		public void Sort(IComparer comparer)
		{
			// A null comparer falls back to the default message comparer.
			if (comparer == null)
			{
				if (this.__comparer == null)
				{
					this.__comparer = new ImapMessageInfoComparer();
				}

				comparer = this.__comparer;
			}

			lock (this.__items)
			{
				this.__items.Sort(comparer);
			}
		}
			
		#endregion

		#region Sort(int index, int count, IComparer comparer)

		/// <summary>
		/// Sorts a range of elements in the collection using the specified comparer.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range to sort.</param>
		/// <param name="count">The length of the range to sort.</param>
		/// <param name="comparer">The <see cref="IComparer"/> implementation to use when comparing elements, or a null reference to use the default message info comparer.</param>
		public void Sort(int index, int count, IComparer comparer)
			{
            if (comparer == null)
            {
                if (this.__comparer == null)
                {
                    this.__comparer = new ImapMessageInfoComparer();
                }

                comparer = this.__comparer;
            }
			
			lock (this.__items)
				{
				this.__items.Sort(index, count, comparer);
				}
			}
			
		#endregion

		#region ICollection<ImapMessageInfo>

		bool ICollection<ImapMessageInfo>.IsReadOnly
			{
			get
				{
            return false;
			    }
			}


		#endregion

		#region Clear()

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
            {
			lock (this.__items)
				{
				this.__items.Clear();
				this.__uidLookupTable.Clear();
				this.__sequenceLookupTable.Clear();
				}
            }
			
			#endregion

		#region void CopyTo(ImapMessageInfo[] array, int arrayIndex)

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional array, 
		/// starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional array of type ImapMessageInfo.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		public void CopyTo(ImapMessageInfo[] array, int arrayIndex)
			{
			lock (this.__items)
				{
				this.__items.CopyTo(array, arrayIndex);
				}
			}
			
		#endregion

		#region IndexOf(ImapMessageInfo item)

		/// <summary>
		/// Determines the index of a specific item in the IList.
		/// </summary>
		/// <param name="item">The object to locate in the IList. </param>
		/// <returns>The index of value if found in the list; otherwise, -1.</returns>
		public int IndexOf(ImapMessageInfo item)
			{
			lock (this.__items)
				{
				return this.__items.IndexOf(item);
				}
			}

		#endregion

		#region Contains(ImapMessageInfo item)

		/// <summary>
		/// Determines whether the collection contains the item <see cref="ImapMessageInfo"/>.
		/// </summary>
		/// <param name="item">The ImapMessageInfo to check.</param>
		/// <returns></returns>
		public bool Contains(ImapMessageInfo item)
			{
			lock (this.__items)
				{
				return this.__items.Contains(item);
				}
			}

		#endregion

		#region IDeserializationCallback

		/// <summary>
		/// Runs when the entire object graph has been deserialized.
		/// </summary>
		/// <param name="sender">The object that initiated the callback. The functionality for this parameter is not currently implemented.</param>
		void IDeserializationCallback.OnDeserialization(object sender)
			{
            // Both tables are NonSerialized and arrive null, so they are rebuilt from the list
            // here; until this callback runs, finds and removes by key cannot work.
            this.__uidLookupTable = new Hashtable();
            this.__sequenceLookupTable = new Hashtable();

			for (int i = 0; i < this.__items.Count; i++)
				{
				ImapMessageInfo info = (ImapMessageInfo)this.__items[i];
				
				if (info.UniqueId != null)
					{
					// Duplicate keys are skipped, not thrown, so the first item in list order
					// keeps the key.
					if (!this.__uidLookupTable.Contains(info.UniqueId))
						{
						this.__uidLookupTable.Add(info.UniqueId, info);
						}
					}

				if (info.SequenceNumber != 0)
					{
					if (!this.__sequenceLookupTable.Contains(info.SequenceNumber))
						{
						this.__sequenceLookupTable.Add(info.SequenceNumber, info);
						}
					}
				}
			}
			
		#endregion
        }
    }
